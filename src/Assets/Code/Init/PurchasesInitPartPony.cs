/*
 * Adds the Pony screen's buy-everything entry points to the shared purchase setup once billing is
 * supported. Its Buy All button and clicks on locked items both start the whole-game purchase; a
 * locked-item click also reports an analytics event first.
 */
using Assets.Code.Screens;
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Init {
  public class PurchasesInitPartPony : PurchasesInitPart {
    /// <summary>
    /// Kept so the billing hook can reach `ponyScreen`.
    /// </summary>
    readonly ScreensInitPartPony screenInitPart;

    public PurchasesInitPartPony(ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, IRxVal<bool> anythingEverPurchased, Future<LORVARELAds> adsF, ScreensBinding screens, GameIAPs iaps, ITLPIAB iab, ScreensInitPartPony screenInitPart, UIClickForwarder noAds, IRxVal<bool> unlockedAll, ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, LORVARELAnalytics analytics, DialogFactory dialogFactory, Future<Unit> noAdsDisabled) : base(cModels, wModels, anythingEverPurchased, adsF, screens, iaps, iab, screenInitPart,
                                   noAds, unlockedAll, unlockScreens, buyWholeGameScreens, analytics, dialogFactory, noAdsDisabled
    ) {
      this.screenInitPart = screenInitPart;
    }

    /// <summary>
    /// The base setup runs first; the Pony screen's buttons are bound only within this
    /// billing-supported path.
    /// </summary>
    protected override void onBillingSupported(ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels,  ImmutableArray<WorldModel> wModels, ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, UIClickForwarder noAds, LORVARELAnalytics analytics) {
      base.onBillingSupported(iab, cModels, wModels, unlockScreens, buyWholeGameScreens, noAds, analytics);

      var ponyScreen = screenInitPart.ponyScreen;
      ponyScreen.buyAll.onClick.subscribe(_ => buyAllClicked(iab));
      ponyScreen.onLockedItemClick.subscribe(_ => {
        // Reported with a null screen name, unlike the Lottery button event in the car-unlock
        // flow, which passes the active screen's name.
        analytics.report(new AE_UIButtonClick("Pony Locked Item", null));
        buyAllClicked(iab);
      });
    }
  }
}
