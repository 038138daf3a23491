/*
 * Adds a fuel economy on top of the shared screen setup: loading a level uses fuel, a win can
 * grant fuel, and refill requests are met for free, by a purchase or by an incentivized ad. The
 * constructor builds an AdvancedGameModel from the advanced settings and game data. init then
 * gives that model to every advanced screen element. Loading is refused while fuel is zero, and
 * the player is sent back to level select with the refill panel open. Screen events other than
 * refill clicks fall through to the base handler.
 */
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.IosUtils;
using com.beltelor.LORVARELGame.ServerNotifier;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using FKRCars;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Server;
using UnityEngine;

namespace Assets.Code.Init {
  public class ScreensInitPartAdvanced : ScreensInitPart {
    public readonly DataForGameTypeAdvanced gameData;
    public readonly AdvancedGameModel model;
    public readonly LevelSelectScreenAdvanced levelSelect;
    public readonly bool isLevelTestMode;

    public ScreensInitPartAdvanced(
      DataForGameTypeAdvanced gameData, ImmutableArray<WorldModel> wModels, ScreensBinding screens, RateUs rateUs, RectTransform additionalButtonsPanel,
      IRxRef<WorldModel> selectedWorld, bool isLevelTestMode, AdsInitPart adsPart, Ferr2DT_PathTerrain menuTerrain,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      LORVARELAnalytics analytics, ITLPIAB iab, Option<BatchOps> batchOpt, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, 
      GameConfigCommon gameConfigCommon, AdvancedGameConfig gameConfig, DialogFactory dialogFactory, 
      Future<Texture2D> mainLogoTextureReplacement
    ) : base(
        gameData, GameFlavor.ADVANCED, wModels, screens, rateUs, additionalButtonsPanel, selectedWorld, isLevelTestMode, 
        adsPart, menuTerrain, buyWholeGameScreens, analytics, iab, batchOpt, lorvarelConfig, 
        gameConfigCommon, gameConfig, dialogFactory, mainLogoTextureReplacement, null, false
      ) {
      this.gameData = gameData;
      this.isLevelTestMode = isLevelTestMode;
      // The cast throws if the level-select binding's current screen is not the advanced variant.
      levelSelect = (LevelSelectScreenAdvanced) screens.levelSelect.currentScreen;
      model = new AdvancedGameModel(gameConfig.advancedSettings, gameData);
    }

    public override void init() {
      base.init();
      // Passing true includes inactive children, so hidden panels also receive the model; this
      // runs after base.init has finished the shared setup.
      var screenElements = screens.allScreens.SelectMany(screen => screen.GetComponentsInChildren<IAdvancedScreenElement>(true));
      foreach (var screenElement in screenElements) screenElement.initAdvanced(model);
    }

    protected override void onLevelCompleted(LevelCompletedData data) {
      // Fuel is granted before the base handler runs, and only when the model's config enables
      // rewards on a win.
      if (data.won && model.rewardFuelOnWin) model.gotFuel();
      base.onLevelCompleted(data);
    }

    protected override bool handleScreenEvent(ScreenEvent evt) {
      // The as-cast gives null for other event types, so F.opt is empty and the loop body runs at
      // most once.
      foreach (var refillClicked in F.opt(evt as ScreenEventRefillClicked)) {
        if (refillClicked.mode == ScreenEventRefillClicked.Mode.Free) model.fullRefill();
        else if (refillClicked.mode == ScreenEventRefillClicked.Mode.Buy) {
          // billingSupported holds a nested option that flatMap(F.identity) flattens. If billing
          // is unknown or unsupported, a connection dialog is shown. Otherwise the refill order is
          // purchased, and the tank is filled only if the purchase succeeds.
          iab
            .billingSupported.value.flatMap(F.identity)
            .voidFold(
              () => dialogFactory.createShortInfo("Connection problem.\nTry again later.", "Close", ModalDialog.ButtonColor.ORANGE),
              _iab => PurchasesInitPart.purchaseItem(
                sc, false, analytics, _iab, gameData.refillFuel.toPurchaseOrder, screens, dialogFactory
              ).onComplete(success => { if (success) model.fullRefill(); })
            );
        }
        else if (refillClicked.mode == ScreenEventRefillClicked.Mode.WatchAd) {
          // This is empty when there is no ad network or it has no incentivized video, and then an
          // info dialog is shown. A watched ad grants one fuel reward rather than a full refill,
          // then closes the refill panel.
          adsPart.ads.value
            .flatMap(ads => ads.showIncentivized())
            .voidFold(
              () => dialogFactory.createShortInfo("No videos available.\nTry again later.", "Close", ModalDialog.ButtonColor.ORANGE),
              f => f.onComplete(success => { 
                if (success) {
                  model.gotFuel();
                  levelSelect.hideRefillPanel();
                }
              })
            );
        }
        else {
          // Returns false without calling the base handler, so an unrecognised mode is reported as
          // unhandled.
          Log.error($"Unknown mode '{refillClicked.mode}' for {refillClicked}!");
          return false;
        }
        // Reports the event as handled at once, even though a purchase or ad may still fail later.
        return true;
      }
      return base.handleScreenEvent(evt);
    }

    protected override void nextLevel() {
      // Returns to level select and opens the next level's info panel instead of loading that
      // level directly, so fuel is checked again when the player starts it.
      sc.back();
      levelSelect.showLevelInfoPanel(selectedLevelNumber.next);
    }

    protected override bool loadSelectedLevel() {
      // Only an exact zero blocks loading.
      var fuelEmpty = model.currentFuel.value == 0;
      if (fuelEmpty) {
        sc.backTo(screens.levelSelect);
        levelSelect.showRefillPanel();
        return false;
      } else {
        var didLoad = base.loadSelectedLevel();
        // Fuel is spent only when the base actually loaded the level.
        if (didLoad) model.useFuel();
        return didLoad;
      }
    }
  }
}
