/*
 * Extends the shared purchase setup with a coin economy for worlds and cars. In `init`, a world
 * can be unlocked for a limited time by watching a rewarded video, or bought permanently with
 * coins after a confirmation dialog. If coins run short and billing is available, the player is
 * sent to the coin shop with a `BuyWorldIntent`, and the `onCoinsPurchased` subject hands that
 * intent back once a coin pack is bought so the world purchase can resume. The billing hook wires
 * each coin-pack button to an in-app purchase that credits `gameCoins` and plays an animation.
 * `gameCoins` and `onCoinsPurchased` are the state shared between these flows.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using static Assets.Code.Screens.Dialog.ModalDialog;

namespace Assets.Code.Init {
  public class PurchasesInitPartFKRs : PurchasesInitPart {
    readonly ScreensBinding screens;
    readonly ScreensInitPartFKR screenInitPartFkr;

    readonly FKRsGameConfig gameConfig;
    readonly GameCoinsModel gameCoins;
    readonly GameCoinsView gameCoinsView;
    /// <summary>
    /// Matched by index to `buyCoinsScreen.buttons`; the setup loop runs over the button count, so
    /// this list needs at least as many entries as there are buttons.
    /// </summary>
    readonly System.Collections.Generic.List<IAPWithAmountAndExtraAmount> iapCoins;
    readonly BuyCoinsScreen buyCoinsScreen;
    readonly BuyBoxScreen buyBoxScreen;
    readonly GameFreeBoxesModel gameFreeBoxesModel;

    /// <summary>
    /// Carries the intent that the coin shop yields after a purchase animation; the buy-world flow
    /// listens to it for exactly one event.
    /// </summary>
    readonly Subject<IScreenChangeIntent> onCoinsPurchased = new Subject<IScreenChangeIntent>();

    public PurchasesInitPartFKRs(ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, 
                              IRxVal<bool> anythingEverPurchased, Future<LORVARELAds> adsF,
                              ScreensBinding screens, GameIAPs iaps, ITLPIAB iab, 
                              ScreensInitPartFKR screenInitPartFkr, UIClickForwarder noAds,
                              IRxVal<bool> unlockedAll, ImmutableArray<ItemUnlockScreen> unlockScreens,
                              ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, LORVARELAnalytics analytics,
                              FKRsGameConfig gameConfig, DialogFactory dialogFactory, GameCoinsModel gameCoins,
                              GameCoinsView gameCoinsView, System.Collections.Generic.List<IAPWithAmountAndExtraAmount> iapCoins,
                              BuyBoxScreen buyBoxScreen, BuyCoinsScreen buyCoinsScreen, GameFreeBoxesModel gameFreeBoxesModel,
                              Future<Unit> noAdsDisabled)
      : base(cModels, wModels, anythingEverPurchased, adsF, screens, iaps, iab, screenInitPartFkr,
             noAds, unlockedAll, unlockScreens, buyWholeGameScreens, analytics, dialogFactory, noAdsDisabled) {
      this.screens = screens;
      this.screenInitPartFkr = screenInitPartFkr;
      this.gameConfig = gameConfig;
      this.gameCoins = gameCoins;
      this.gameCoinsView = gameCoinsView;
      this.iapCoins = iapCoins;
      this.buyCoinsScreen = buyCoinsScreen;
      this.buyBoxScreen = buyBoxScreen;
      this.gameFreeBoxesModel = gameFreeBoxesModel;
    }

    public override void init() {
      base.init();

      // With testing shortcuts enabled, a fixed 600 replaces the configured world unlock duration.
      var unlockTime = TestingShortcuts.enabled ? 600 : gameConfig.generalKids.worldUnlockDuration;
      screens.worldUnlock.watchedIncentivized.subscribe(_ => {
        analytics.report(new AE_RVWatchedForWorld(selectedWorld.value.name));
        selectedWorld.value.unlockTimed(unlockTime);
        // Going back to world select before opening car select means car select is opened from
        // world select, not from the unlock screen.
        sc.backTo(screens.worldSelect);
        sc.changeScreen(screens.carSelect);
      });

      var unlockWorldScreen = screens.worldUnlock;
      // The coin button on the world unlock screen is switched on here, because this setup offers
      // coin purchases.
      unlockWorldScreen.buyWithCoins.gameObject.SetActive(true);
      var price = gameConfig.coins.worldCoinPrice;
      unlockWorldScreen.coinPrice.text = price.ToString();
      unlockWorldScreen.buyWithCoins.onClick.subscribe(__ => {
        var world = selectedWorld.value;
        // Example: with a price of 100, a balance of 150 opens the confirmation dialog, while a
        // balance of 80 falls through to the not-enough-coins branch.
        if (gameCoins.coins >= price) buyWorld(world, price);
        else if (lorvarelIab.billingSupported.value.flatten().isSome) {
          analytics.report(new AE_NotEnoughCoins("buying_world", selectedWorld.value.name));
          BuyBoxScreen.notEnoughCoinsDialog(dialogFactory).onComplete(result => {
            if (!result) return;
            // Subscribes before switching screens so the intent pushed after a purchase is caught.
            // Only a `BuyWorldIntent` resumes the purchase, and the balance is checked again
            // because the pack bought may still not cover the price.
            onCoinsPurchased.subscribeForOneEvent(intent => {
              foreach (var intentVal in F.opt(intent as BuyWorldIntent)) {
                // Uses the world stored in the intent rather than `selectedWorld`, which could
                // have changed while the coin shop was open.
                if (gameCoins.coins >= price) buyWorld(intentVal.world, price);
              }
            });
            sc.changeScreen(buyCoinsScreen, new BuyWorldIntent(world));
          });
        }
        else {
          BuyBoxScreen.notEnoughCoinsInfo(dialogFactory);
        }
      });

      var carUnlockScreen = screens.carUnlock;
      carUnlockScreen.buyWithCoins.onClick.subscribe(_ => {
        // Ignores the click if the buy box screen is already active, so it is not entered or
        // animated twice.
        if (sc.active.value == screenInitPartFkr.buyBoxScreen) return;
        analytics.report(new AE_UIButtonClick("Lottery button", sc.active.value.analyticsScreenName()));
        sc.changeScreen(buyBoxScreen);
        // The box animation starts from the unlock screen's chest image and is given the model's
        // free-box availability.
        buyBoxScreen.showAnimated(carUnlockScreen.ChestImage.transform, gameFreeBoxesModel.isFreeBoxAvailable);
      });
    }

    /// <summary>
    /// Shows a Yes/No confirmation; coins are deducted and the world unlocked only when Yes is
    /// chosen, and the outcome is reported either way.
    /// </summary>
    void buyWorld(WorldModel world, int price) {
      Action<bool> reportAnalytics = success =>
          analytics.report(new AE_WorldUnlockConfirmation(world.name, AE_WorldUnlockConfirmation.Method.Coins, success,
              price));

      var yes = new ButtonData(new ButtonCommonData("Yes", ButtonColor.GREEN), new BA_Code(() => {
        gameCoins.coins -= price;
        world.unlockPermanently();
        reportAnalytics(true);
        sc.backTo(screens.worldSelect);
        sc.changeScreen(screens.carSelect);
      }));
      // This action serves as both the No button and the dialog's dismiss action, so closing the
      // dialog also reports a declined purchase.
      var declineAction = new BA_Code(() => { reportAnalytics(false); });
      var no = new ButtonData(new ButtonCommonData("No", ButtonColor.ORANGE), declineAction);

      ModalDialog.run($"Are you sure you want to spend {price} coins to buy this world?",
        new These<ButtonData, ButtonData>(yes, no), dialogFactory.pool, declineAction);
    }

    protected override void onBillingSupported(ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, UIClickForwarder noAds, LORVARELAnalytics analytics) {
      base.onBillingSupported(iab, cModels, wModels, unlockScreens, buyWholeGameScreens, noAds, analytics);

      // Opens the coin shop from the coin counter unless it is already the active screen.
      gameCoinsView.onBuyCoinsClicked.subscribe(_ => {
        if (sc.active.value != buyCoinsScreen) sc.changeScreen(buyCoinsScreen);
      });
      for (var i = 0; i < buyCoinsScreen.buttons.Count; i++) {
        var currentIap = iapCoins[i];
        var currentButton = buyCoinsScreen.buttons[i];
        var itemPurchase = iab.getPurchase(currentIap.skuForCurrentPlatform);

        // Placeholder price taken from euro cents, e.g. 199 becomes 1.99, formatted with the
        // current culture's currency format. The store's price replaces it once SKU details
        // arrive, and empty details clear it to an empty string.
        currentButton.price.text = (currentIap.priceEuroCents / 100.0).ToString("C");
        itemPurchase.details.subscribe(skuOpt => {
          currentButton.price.text = skuOpt.fold("", sku => sku.price);
        });
        currentButton.amount.text = currentIap.amount.ToString();
        // A pack with no extra amount shows no bonus label.
        currentButton.freeAmount.text = currentIap.extraAmount > 0 ? $"+ {currentIap.extraAmount} free!" : "";

        currentButton.button.onClick.subscribe(_ => {
          var future = purchaseItem(sc, useParentalGate, analytics, iab, currentIap.toPurchaseOrder, screens, dialogFactory);
          future.onComplete(success => {
            if (success) {
              // Saved coins are credited as soon as the purchase succeeds. The displayed count
              // catches up only after the acquisition animation finishes.
              gameCoins.savedCoins += currentIap.totalAmount;
              buyCoinsScreen.coinsAcquired(currentIap.totalAmount, gameCoinsView.iconPosition).onComplete(f => {
                gameCoins.viewCoins = gameCoins.savedCoins;
                // The inner future yields the intent carried into the coin shop. Going back first
                // returns to the screen that opened the shop before any pending purchase resumes.
                f.onComplete(intent => {
                  sc.back();
                  onCoinsPurchased.push(intent);
                });
              });
            }
          });
        });
      }
    }
  }
}
