/*
 * Three forwarders, each hosting one prefab screen and passing on what it reports: car clicks,
 * level clicks, and for the level result its rewarded video requests. initScreen subscribes the
 * forwarder's own subject to the current screen's subject, so listeners subscribe to the forwarder
 * rather than to the screen, and the subscription goes back to the base class. The level finished
 * forwarder keeps its screen out of the back history. Its refresh fills the screen, then asks for
 * an interstitial and, after a win, the rate-us prompt.
 */
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens {
  public class CarSelectScreenForwarder : ScreenForwarder<CarSelectScreen> {
    public CarSelectScreen prefab;
    public readonly Subject<CarsSkinModel> carClick = new Subject<CarsSkinModel>();

    protected override string screenName => "Car Select";
    /// <summary>
    /// The world is ignored: every world gets the same prefab.
    /// </summary>
    protected override CarSelectScreen getScreen(WorldModel world) => prefab;
    protected override ISubscription initScreen() => currentScreen.carClick.subscribe(carClick.push);
  }

  public class LevelSelectScreenForwarder : ScreenForwarder<LevelSelectScreen> {
    public LevelSelectScreen prefab;
    public readonly Subject<LevelNumber> levelClick = new Subject<LevelNumber>();

    protected override string screenName => "Level Select";
    protected override LevelSelectScreen getScreen(WorldModel world) => prefab;
    protected override ISubscription initScreen() => currentScreen.levelClick.subscribe(levelClick.push);
  }

  /// <summary>Kept out of the back history, like the level it shows the result of.</summary>
  public class LevelFinishedScreenForwarder : ScreenForwarder<LevelFinishedScreen> {
    public LevelFinishedScreen prefab;
    public readonly Subject<Unit> showInterstitial = new Subject<Unit>(), showRateUs = new Subject<Unit>();
    /// <summary>Asks for a rewarded video: the promise gets it, or None without ads.</summary>
    public readonly Subject<Promise<Option<Future<bool>>>> showIncentivized = new Subject<Promise<Option<Future<bool>>>>();

    public override bool recordInHistory => false;
    protected override string screenName => "Level Finished";
    protected override LevelFinishedScreen getScreen(WorldModel world) => prefab;
    protected override ISubscription initScreen() => currentScreen.showIncentivized.subscribe(showIncentivized.push);

    /// <summary>Shows the result, then asks for an interstitial and, after a win, the rate-us prompt.</summary>
    public void refresh(
      LevelNumber level, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult,
      Option<Tpl<GameCoinsModel, GameCoinsView>> coins
    ) {
      currentScreen.refresh(level, data, advancedResult, coins);
      showInterstitial.push(F.unit);
      if (data.won) showRateUs.push(F.unit);
    }
  }
}
