namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>When the LORVAREL config lets ads run.</summary>
  public abstract class AdsEnabledWhen {
    AdsEnabledWhen() { }

    /// <summary>Ads run until no-ads is bought (then they suicide).</summary>
    public sealed class IfNotPurchased : AdsEnabledWhen {
      public static readonly IfNotPurchased instance = new IfNotPurchased();
      IfNotPurchased() { }
      public override string ToString() => nameof(IfNotPurchased);
    }

    public sealed class Never : AdsEnabledWhen {
      public static readonly Never instance = new Never();
      Never() { }
      public override string ToString() => nameof(Never);
    }
  }

  /// <summary>UI input is blocked; showSpinner says whether a spinner shows meanwhile.</summary>
  public class BlockUI {
    public readonly bool showSpinner;
    public BlockUI(bool showSpinner) { this.showSpinner = showSpinner; }
    public override string ToString() => $"{nameof(BlockUI)}[{nameof(showSpinner)}: {showSpinner}]";
  }
}
