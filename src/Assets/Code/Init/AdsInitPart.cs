using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Analytics.helpers;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Init {
  /// <summary>
  /// The ads as the screens see them: the delayed ads subsystem, banner screens, the no-ads button,
  /// videos on unlock screens and the offerwall (a network's, else GreedyGame's where the LORVAREL
  /// config lists it).
  /// </summary>
  public class AdsInitPart {
    public readonly IDelayedInitSubsystem<LORVARELAds> subsystem;
    readonly IRxRef<Option<LORVARELAds>> _ads = RxRef.a(F.none<LORVARELAds>());
    /// <summary>None until the ads subsystem has initialised.</summary>
    public IRxVal<Option<LORVARELAds>> ads => _ads;
    public readonly ImmutableArray<ScreensEnum> showBannerScreens;
    /// <summary>False: a banner already up stays as it is when the screen changes.</summary>
    public readonly bool alwaysRefreshBanner = false;
    readonly IRxRef<bool> _bannerIsShowing = RxRef.a(false);
    public IRxVal<bool> bannerIsShowing => _bannerIsShowing;
    public readonly IRxRef<bool> canShowNoAds = RxRef.a(true);
    public readonly OfferwallButtonPositions offerwall;
    public readonly Future<LorvarelOfferwall> offerwallF;
    public readonly Future<LorvarelOfferwallOpts> lorvarelOfferwallOpts;

    public AdsInitPart(
      OfferwallButtonPositions offerwall, UIClickForwarder noAds,
      IDelayedInitSubsystem<LORVARELAds> subsystem, LORVARELAnalytics analytics,
      ImmutableArray<ItemUnlockScreenWithAds> unlockScreensWithAds, ITLPIAB iab,
      Future<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon,
      Option<GreedyGameLORVARELManager> greedyGameManager
    ) {
      this.subsystem = subsystem;
      this.offerwall = offerwall;
      showBannerScreens = gameConfigCommon.general.showBannerScreens;
      var adsF = subsystem.future;
      adsF.onComplete(a => {
        _ads.value = F.some(a);
        a.bannerShowing.subscribe(b => _bannerIsShowing.value = b.isDefined);
      });
      canShowNoAds.subscribe(show => noAds.gameObject.SetActive(show));

      // The video button shows while a video is ready; a watched one unlocks the item.
      foreach (var screen in unlockScreensWithAds) {
        var s = screen;
        s.watchVideo.gameObject.SetActive(false);
        adsF.onComplete(a => a.incentivizedAdAvailable.subscribe(v => s.watchVideo.gameObject.SetActive(v)));
        s.watchVideo.onClick.subscribe(_ => {
          analytics.report(new AE_UIButtonClick("Watch video", s.analyticsScreenName()));
          foreach (var a in ads.value)
            foreach (var watchedF in a.showIncentivized())
              watchedF.onComplete(watched => { if (watched) s.watchedIncentivized.push(F.unit); });
        });
      }

      lorvarelOfferwallOpts = lorvarelConfig.map(cfg => new LorvarelOfferwallOpts(cfg.networkOrder));
      Future<LorvarelOfferwall> greedyGameOfferwall() => lorvarelOfferwallOpts.flatMap(opts => {
        if (opts.networks.Contains(AdNetwork.GreedyGame))
          foreach (var manager in greedyGameManager)
            return manager.init(gameConfigCommon.greedyGameConfig.offerwallMoreExpensiveThanBanner.useAdvancedMaximum);
        return Future<LorvarelOfferwall>.unfulfilled;
      });
      // None once no-ads is bought; a network's own offerwall goes before GreedyGame's, which
      // starts only then.
      offerwallF = adsF.flatMap(a => a.suicided
        ? Future<LorvarelOfferwall>.unfulfilled
        : a.offerwall.flatMap(owOpt => owOpt.fold(greedyGameOfferwall, Future.successful)));

      offerwall.gameObject.SetActive(false);
      offerwallF.onComplete(ow => ow.fns.voidFold(
        button => offerwall.gameObject.uiClick().subscribe(_ => {
          analytics.report(new AE_UIButtonClick("Offerwall"));
          button.show();
        }),
        // The SDK draws and opens its own button.
        sdk => { }
      ));
    }
  }
}
