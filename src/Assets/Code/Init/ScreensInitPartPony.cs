/*
 * Sets up screens for the pony flavour: a customize screen, cloned from a prefab in the game data,
 * is added to the base's extra screens. The constructor is private and create() clones the prefab
 * first, so the screen exists before it is handed to the base. Start leads to the pony screen,
 * whose play button opens world select. World select then goes straight to level select. No car
 * sprites are supplied for this flavour.
 */
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using System.Collections.Immutable;
using UnityEngine;

namespace Assets.Code.Init {
  public class ScreensInitPartPony : ScreensInitPart {
    public readonly PonyCustomizeScreen ponyScreen;
    /// <summary>
    /// This is a reactive flag for whether everything is unlocked, passed on to the pony screen in
    /// init.
    /// </summary>
    private readonly IRxVal<bool> unlockedAll;

    private ScreensInitPartPony(
      DataForGameTypePony gameData, PonyCustomizeScreen ponyScreen, IRxVal<bool> unlockedAll, ImmutableArray<WorldModel> wModels, 
      ScreensBinding screens, RateUs rateUs, RectTransform additionalButtonsPanel, IRxRef<WorldModel> selectedWorld, 
      bool isLevelTestMode, AdsInitPart adsPart, Ferr2DT_PathTerrain menuTerrain, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, 
      LORVARELAnalytics analytics, ITLPIAB iab, Option<BatchOps> batchOpt, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      GameConfigCommon gameConfigCommon, PonyGameConfig gameConfig, DialogFactory dialogFactory,
      Future<Texture2D> mainLogoTextureReplacement
    ) : base(
        gameData, GameFlavor.PONY, wModels, screens, rateUs, additionalButtonsPanel, selectedWorld, isLevelTestMode, 
        adsPart, menuTerrain, buyWholeGameScreens, analytics, iab, batchOpt, lorvarelConfig, gameConfigCommon, gameConfig, 
        dialogFactory, mainLogoTextureReplacement, ponyScreen.Yield<Screen>(), true) {
      this.ponyScreen = ponyScreen;
      this.unlockedAll = unlockedAll;
    }

    public override void init() {
      base.init();
      // The pony screen needs the ads holder and billing to offer its own unlock options, so it is
      // initialized after the base setup.
      ponyScreen.init(unlockedAll, adsPart.ads, iab);
      ponyScreen.play.onClick.subscribe(_ => sc.changeScreen(screens.worldSelect));
    }

    /// <summary>
    /// This is the only way to build the class: it clones the prefab and forwards every other
    /// argument unchanged.
    /// </summary>
    public static ScreensInitPartPony create(
      DataForGameTypePony gameData, IRxVal<bool> unlockedAll, ImmutableArray<WorldModel> wModels, ScreensBinding screens, 
      RateUs rateUs, RectTransform additionalButtonsPanel, IRxRef<WorldModel> selectedWorld, bool isLevelTestMode, AdsInitPart adsPart, 
      Ferr2DT_PathTerrain menuTerrain, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, LORVARELAnalytics analytics, 
      ITLPIAB iab, Option<BatchOps> batchOpt, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon, 
      PonyGameConfig gameConfig, DialogFactory dialogFactory, Future<Texture2D> mainLogoTextureReplacement
    ) {
      // Each call makes a new copy of the prefab, so calling create() twice gives two screens.
      var ponyScreen = gameData.ponyScreenPrefab.clone();

      return new ScreensInitPartPony(
        gameData, ponyScreen, unlockedAll, wModels, screens, rateUs, additionalButtonsPanel, selectedWorld,
        isLevelTestMode, adsPart, menuTerrain, buyWholeGameScreens, analytics, iab, batchOpt, lorvarelConfig, 
        gameConfigCommon, gameConfig, dialogFactory, mainLogoTextureReplacement
      );
    }
    /// <summary>
    /// Start always opens the pony customize screen instead of the base target.
    /// </summary>
    protected override ScreenChangeData onStartClickChangeScreen => ScreenChangeData.simple(ponyScreen);
    /// <summary>
    /// Picking a world leads directly to level select.
    /// </summary>
    protected override Screen onWorldSelectClickChangeScreen => screens.levelSelect;
    /// <summary>
    /// Returns none because this flavour has no car sprites to supply.
    /// </summary>
    protected override Option<CarSprites> selectedCarSprites => F.none<CarSprites>();
  }
}
