using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>What a source of ads asks of the game: block UI input, mute game sound.</summary>
  public class AdNetworkSignals {
    public static readonly AdNetworkSignals empty = new AdNetworkSignals(RxRef.a(false), RxRef.a(false));

    public readonly IRxVal<bool> disableUiInput, disableGameSound;

    public AdNetworkSignals(IRxVal<bool> disableUiInput, IRxVal<bool> disableGameSound) {
      this.disableUiInput = disableUiInput;
      this.disableGameSound = disableGameSound;
    }

    public override string ToString() =>
      $"{nameof(AdNetworkSignals)}[{nameof(disableUiInput)}: {disableUiInput.value}, " +
      $"{nameof(disableGameSound)}: {disableGameSound.value}]";
  }

  public static class AdNetworkSignalsExts {
    /// <summary>Merged: a signal is on while any of the sources has it on.</summary>
    public static AdNetworkSignals fold(this ImmutableArray<AdNetworkSignals> signals) =>
      new AdNetworkSignals(
        RxVal.anyOf(signals.Select(_ => _.disableUiInput).ToImmutableArray(), true),
        RxVal.anyOf(signals.Select(_ => _.disableGameSound).ToImmutableArray(), true)
      );
  }
}
