/*
 * The messages screens push onto their event stream: going back some number of screens, changing
 * to a screen, refilling in one of three modes, and single clicks on restart, home, next level,
 * car select, buy box and need more coins. Events with no payload are shared through one static
 * instance each. Each type's ToString gives its class name, plus the payload in brackets where
 * there is one, e.g. "ScreenEventBackClicked[1]".
 */
namespace Assets.Code.Screens.Events {
  public abstract class ScreenEvent {
    /// <summary>
    /// Uses the runtime type's name, so every subclass prints its own name without overriding this.
    /// </summary>
    public override string ToString() => GetType().Name;
  }

  public sealed class ScreenEventBackClicked : ScreenEvent {
    /// <summary>
    /// The shared event for a single step back; any other count needs a new instance.
    /// </summary>
    public static readonly ScreenEventBackClicked once = new ScreenEventBackClicked(1);
    /// <summary>How many screens to go back.</summary>
    public readonly int times;
    public ScreenEventBackClicked(int times) { this.times = times; }
    public override string ToString() => $"{base.ToString()}[{times}]";
  }

  public sealed class ScreenEventChangeToScreen : ScreenEvent {
    public readonly ScreenChangeData data;
    public ScreenEventChangeToScreen(ScreenChangeData data) { this.data = data; }
    public override string ToString() => $"{base.ToString()}[{data}]";
  }

  public sealed class ScreenEventRefillClicked : ScreenEvent {
    public enum Mode { Free, Buy, WatchAd }
    public readonly Mode mode;
    public ScreenEventRefillClicked(Mode mode) { this.mode = mode; }
    public override string ToString() => $"{base.ToString()}[{mode}]";
  }

  public sealed class ScreenEventRestartClicked : ScreenEvent { public static readonly ScreenEventRestartClicked instance = new ScreenEventRestartClicked(); }
  public sealed class ScreenEventHomeClicked : ScreenEvent { public static readonly ScreenEventHomeClicked instance = new ScreenEventHomeClicked(); }
  public sealed class ScreenEventNextLevelClicked : ScreenEvent { public static readonly ScreenEventNextLevelClicked instance = new ScreenEventNextLevelClicked(); }
  public sealed class ScreenEventCarSelectClicked : ScreenEvent { public static readonly ScreenEventCarSelectClicked instance = new ScreenEventCarSelectClicked(); }
  public sealed class ScreenEventBuyBoxClicked : ScreenEvent { public static readonly ScreenEventBuyBoxClicked instance = new ScreenEventBuyBoxClicked(); }
  public sealed class ScreenEventNeedMoreCoins : ScreenEvent { public static readonly ScreenEventNeedMoreCoins instance = new ScreenEventNeedMoreCoins(); }
}
