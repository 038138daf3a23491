/*
 * Wires up purchases once billing is known to work. init hides the unlock screens' buy buttons,
 * hides no-ads when the LORVAREL config disables ads, and keeps the buy-all offers in step with
 * unlockedAll. On the first supported billing signal, onBillingSupported shows the buttons, fills
 * in prices and subscribes to clicks. Every click goes through buy, which reports analytics, runs
 * purchaseItem (parental gate, store, failure dialog) and sets the ever-purchased flag. Subclasses
 * can extend init and onBillingSupported and use the protected services.
 */
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Init {
  /// <summary>
  /// Purchase wiring shared by the editions: the buy buttons of the unlock screens, buying the
  /// whole game and no-ads. Buttons that need billing stay hidden until the store supports it.
  /// What was bought is kept in the models (cars) and in unlockedAll / anythingEverPurchased.
  /// </summary>
  public class PurchasesInitPart {
    readonly ImmutableArray<CarsSkinModel> cModels;
    readonly ImmutableArray<WorldModel> wModels;
    /// <summary>
    /// These are read-only views; setBought writes through them only when they are in fact IRxRef.
    /// </summary>
    readonly IRxVal<bool> anythingEverPurchased, unlockedAll;
    readonly Future<LORVARELAds> adsF;
    readonly ScreensBinding screens;
    readonly GameIAPs iaps;
    readonly ScreensInitPart screensPart;
    readonly UIClickForwarder noAds;
    readonly ImmutableArray<ItemUnlockScreen> unlockScreens;
    readonly ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens;
    /// <summary>
    /// Completes when the LORVAREL config never runs ads. From then on the no-ads button is hidden
    /// and its clicks are ignored.
    /// </summary>
    readonly Future<Unit> noAdsDisabled;
    protected readonly ITLPIAB lorvarelIab;
    protected readonly LORVARELAnalytics analytics;
    protected readonly DialogFactory dialogFactory;
    protected readonly ScreenController sc;
    protected readonly IRxRef<WorldModel> selectedWorld;
    /// <summary>
    /// When true, every purchase must pass the parental gate first.
    /// </summary>
    protected readonly bool useParentalGate;
    /// <summary>
    /// Set on the first supported billing signal and never cleared, so the billing wiring runs only
    /// once.
    /// </summary>
    bool billingSupported;

    public PurchasesInitPart(
      ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, IRxVal<bool> anythingEverPurchased,
      Future<LORVARELAds> adsF, ScreensBinding screens, GameIAPs iaps, ITLPIAB iab, ScreensInitPart screensPart,
      UIClickForwarder noAds, IRxVal<bool> unlockedAll, ImmutableArray<ItemUnlockScreen> unlockScreens,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, LORVARELAnalytics analytics,
      DialogFactory dialogFactory, Future<Unit> noAdsDisabled
    ) {
      this.cModels = cModels;
      this.wModels = wModels;
      this.anythingEverPurchased = anythingEverPurchased;
      this.adsF = adsF;
      this.screens = screens;
      this.iaps = iaps;
      lorvarelIab = iab;
      this.screensPart = screensPart;
      this.noAds = noAds;
      this.unlockedAll = unlockedAll;
      this.unlockScreens = unlockScreens;
      this.buyWholeGameScreens = buyWholeGameScreens;
      this.analytics = analytics;
      this.dialogFactory = dialogFactory;
      this.noAdsDisabled = noAdsDisabled;
      // These three come from the screens part, so that part must be built first, as
      // MainController does.
      sc = screensPart.sc;
      selectedWorld = screensPart.selectedWorld;
      useParentalGate = screensPart.useParentalGate;
    }

    public virtual void init() {
      // The buttons stay hidden until billing works; onBillingSupported shows them again.
      foreach (var screen in unlockScreens) screen.buy.gameObject.SetActive(false);
      noAdsDisabled.onComplete(_ => noAds.gameObject.SetActive(false));
      // Buying the whole game updates the buy-all offers through refreshBuyAll.
      unlockedAll.subscribe(_ => refreshBuyAll());
      // Runs once, when the store first says billing works.
      lorvarelIab.billingSupported.subscribe(supported => {
        // flatten yields the supported store only when the signal carries one. The flag stops a
        // later signal from subscribing the click handlers a second time.
        foreach (var iab in supported.flatten()) {
          if (billingSupported) return;
          billingSupported = true;
          onBillingSupported(iab, cModels, wModels, unlockScreens, buyWholeGameScreens, noAds, analytics);
          // This runs after the flag is set, so the buy-all offers can now appear.
          refreshBuyAll();
        }
      });
    }

    /// <summary>The buy-whole-game offers show while billing works and the game is not yet bought.</summary>
    void refreshBuyAll() {
      // Example: with billing supported and unlockedAll false, show is true and the offers appear;
      // once the game is bought, show is false and hides them.
      var show = billingSupported && !unlockedAll.value;
      screensPart.buyAllSetActive(show, show, buyWholeGameScreens, screens);
    }

    protected virtual void onBillingSupported(
      ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels,
      ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      UIClickForwarder noAds, LORVARELAnalytics analytics
    ) {
      foreach (var car in cModels) {
        var c = car;
        // Each car's price text follows the store's details for its SKU once they arrive.
        iab.getPurchase(c.iapData.skuForCurrentPlatform).details.subscribe(d => {
          foreach (var sku in d) c.purchaseInfo.value = sku.price;
        });
      }

      foreach (var screen in unlockScreens) {
        var s = screen;
        s.buy.gameObject.SetActive(true);
        // A car screen sells the chosen car; the other unlock screens sell the whole game.
        if (s is CarUnlockScreen) s.buy.onClick.subscribe(_ => {
          // selectedCar is an option: when no car is selected nothing happens, and an already
          // unlocked car is skipped.
          foreach (var car in screensPart.selectedCar) {
            if (car.isUnlocked.value) continue;
            // After a paid purchase the car unlocks and the controller goes back from the unlock
            // screen.
            buy(iab, car.iapData, "Buy car").onComplete(ok => {
              if (!ok) return;
              car.unlock();
              sc.back();
            });
          }
        });
        else {
          // These screens show the whole-game price.
          iab.getPurchase(iaps.unlockAll.skuForCurrentPlatform).details.subscribe(d => {
            foreach (var sku in d) s.price.text = sku.price;
          });
          s.buy.onClick.subscribe(_ => buyAllClicked(iab));
        }
      }

      // The buy-all content on each whole-game screen and the world select's buy-all button all
      // lead into the same buy-all flow.
      foreach (var screen in buyWholeGameScreens) screen.buyAllContent.uiClick().subscribe(_ => buyAllClicked(iab));
      screens.worldSelect.buyAll.onClick.subscribe(_ => buyAllClicked(iab));

      noAds.onClick.subscribe(_ => {
        // Once the config disables no-ads, clicks do nothing even if the button is still visible.
        if (noAdsDisabled.isCompleted) return;
        buy(iab, iaps.noAds, "No ads").onComplete(ok => {
          if (!ok) return;
          // Bought: the ads stop for good and the button goes.
          adsF.onComplete(ads => ads.suicide());
          noAds.gameObject.SetActive(false);
        });
      });
    }

    protected void buyAllClicked(ITLPSupportedIAB iab) {
      // Once unlockedAll is set, the whole game is not bought a second time.
      if (unlockedAll.value) return;
      buy(iab, iaps.unlockAll, "Buy all").onComplete(ok => {
        if (!ok) return;
        setBought(unlockedAll);
        // Goes back only when an unlock screen is the one showing.
        if (sc.active.value is ItemUnlockScreen) sc.back();
      });
    }

    Future<bool> buy(ITLPSupportedIAB iab, IAP iap, string button) {
      // Analytics is reported at the click, before the gate or the store is asked.
      analytics.report(new AE_UIButtonClick(button, sc.active.value.analyticsScreenName()));
      var f = purchaseItem(sc, useParentalGate, analytics, iab, iap.toPurchaseOrder, screens, dialogFactory);
      // Every paid purchase sets the ever-purchased flag, whatever the item.
      f.onComplete(ok => { if (ok) setBought(anythingEverPurchased); });
      return f;
    }

    /// <summary>The flags are handed in read-only; the models part makes them as persisted refs.</summary>
    static void setBought(IRxVal<bool> flag) {
      // For a value that is not an IRxRef the cast gives None, and nothing is written.
      foreach (var r in F.opt(flag as IRxRef<bool>)) r.value = true;
    }

    /// <summary>
    /// Asks the parental gate first when useParentalGate, then buys through the store. Completes
    /// with true once the order is paid; a refused or failed purchase shows a dialog.
    /// </summary>
    public static Future<bool> purchaseItem(
      ScreenController sc, bool useParentalGate, LORVARELAnalytics analytics, ITLPSupportedIAB iab,
      PurchaseOrder order, ScreensBinding screens, DialogFactory dialogFactory
    ) {
      // Without the gate, an already completed true future lets the purchase go straight on.
      var gate = useParentalGate ? screens.parentalGate.ask() : Future.successful(true);
      return gate.flatMap(passed => {
        // A failed gate completes with false, with no store call and no dialog.
        if (!passed) return Future.successful(false);
        // The screen name is read before the store call, so analytics names the screen the order
        // started from.
        var screenName = sc.active.value.analyticsScreenName();
        return iab.purchase(order).map(result => {
          // The error text is the left value, or empty when the purchase succeeds.
          analytics.report(new AE_Purchase(order.analyticsId, screenName, result.isRight, result.leftValue.getOrElse("")));
          // result is an Either: left holds the error and right a paid order, so this loop runs
          // only on failure.
          foreach (var error in result.leftValue) {
            if (Log.isInfo) Log.info($"Purchase of {order.sku} failed: {error}");
            dialogFactory.createShortInfo("Purchase failed.\nTry again later.", "Close", ModalDialog.ButtonColor.ORANGE);
          }
          return result.isRight;
        });
      });
    }
  }
}
