/*
 * Runs the menu flow from the start screen through world, car and level selection to a loaded
 * level and back, and sets up the ad, offerwall and config subsystems along the way. The
 * constructor sets up the screens and builds the ScreenController. init() must then be called to
 * create the back and settings buttons and to subscribe to clicks and screen events. Every
 * active-screen change goes through screenChanged, which toggles banners, the offerwall, the
 * background terrain and the camera culling mask. Level loads go through loadLevel, which is
 * guarded by a MENU/LOADING/PLAYING state, and finish in afterLevelLoad once the scene raises
 * Level.onLevelStart.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Unlock;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code.Init {
  public class ScreensInitPart {
    protected readonly LORVARELAnalytics analytics;
    protected readonly ITLPIAB iab;
    readonly Option<BatchOps> batchOpt;

    /// <summary>
    /// Level-load counts at which tryInit is first called for the config and ads subsystems; they
    /// are compared against levelsLoaded + 1 in the load handler.
    /// </summary>
    private readonly uint loadLORVARELConfigAt, loadLORVARELAdsAt;
    protected readonly DialogFactory dialogFactory;
    public readonly ScreenController sc;
    public readonly bool useParentalGate;
    string testLevelName;
    protected readonly ScreensBinding screens;
    readonly RateUs rateUs;
    protected readonly RectTransform additionalButtonsPanel;
    readonly bool isLevelTestMode;
    readonly DataForGameType gameData;
    public readonly GameFlavor gameFlavor;
    readonly ImmutableArray<WorldModel> wModels;
    private readonly bool singleLevelPack;
    protected readonly AdsInitPart adsPart;
    private readonly Ferr2DT_PathTerrain menuTerrain;
    private readonly ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens;
    private readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    /// <summary>
    /// Number of finished level loads, incremented only in afterLevelLoad.
    /// </summary>
    private uint levelsLoaded;
    /// <summary>
    /// Whether the last showBanner call succeeded, so screenChanged does not re-show the banner on
    /// every banner screen unless alwaysRefreshBanner is set.
    /// </summary>
    private bool bannerIsShowing;
    /// <summary>
    /// The play camera's own mask, restored on screens without a menu background.
    /// </summary>
    private readonly Int32 defaultCullingMask;

    protected RectTransform settingsButton;
    protected RectTransform backButton;

    public Option<CarsSkinModel> selectedCar { get; private set; }

    public IRxRef<WorldModel> selectedWorld { get; }

    protected LevelNumber selectedLevelNumber;

    readonly Int32 menuCullingMask = SRLayers.Menu.mask;
    /// <summary>
    /// Starts as MENU so that the first loadLevel call is accepted.
    /// </summary>
    LoadState loadState = LoadState.MENU;

    public ScreensInitPart(
      DataForGameType gameData, GameFlavor gameFlavor,
      ImmutableArray<WorldModel> wModels, ScreensBinding screens, RateUs rateUs,
      RectTransform additionalButtonsPanel, IRxRef<WorldModel> selectedWorld,
      bool isLevelTestMode, AdsInitPart adsPart,
      Ferr2DT_PathTerrain menuTerrain,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      LORVARELAnalytics analytics,
      ITLPIAB iab,
      Option<BatchOps> batchOpt,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      GameConfigCommon gameConfigCommon,
      IGameSpecificConfig gameConfig,
      DialogFactory dialogFactory, Future<Texture2D> mainLogoTextureReplacement,
      IEnumerable<Screen> additionalScreens = null,
      bool useParentalGate = true
    ) {
      this.screens = screens;
      this.rateUs = rateUs;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.isLevelTestMode = isLevelTestMode;
      this.gameData = gameData;
      this.gameFlavor = gameFlavor;
      this.wModels = wModels;
      this.adsPart = adsPart;
      this.menuTerrain = menuTerrain;
      this.buyWholeGameScreens = buyWholeGameScreens;
      this.lorvarelConfig = lorvarelConfig;
      this.dialogFactory = dialogFactory;
      this.analytics = analytics;
      this.iab = iab;
      this.batchOpt = batchOpt;
      this.selectedWorld = selectedWorld;
      this.useParentalGate = useParentalGate;
      loadLORVARELConfigAt = gameConfigCommon.init.initLORVARELConfigAtNthLevelLoad;
      loadLORVARELAdsAt = gameConfigCommon.init.initLORVARELAdsAtNthLevelLoad;

      // With exactly one world the start button skips world select and goes straight to car
      // select.
      singleLevelPack = wModels.Length == 1;

      screens.init(additionalScreens = additionalScreens ?? ImmutableArray<Screen>.Empty);

      sc = new ScreenController(screens, selectedWorld, analytics, gameConfigCommon, gameConfig);
      // Mirrors every active-screen change into LORVARELSettings.currentScreen.
      sc.activeWithChangeData.subscribe(data => LORVARELSettings.currentScreen = data.some());

      // wModels[0] supplies the play icon, so an empty wModels fails here.
      screens.start.init(rateUs, lorvarelConfig.future, gameData.logoUiPrefab, wModels[0].binding.playIcon, mainLogoTextureReplacement);
      screens.settings.init(batchOpt, iab);
      rateUs.init(lorvarelConfig.future, gameConfigCommon, dialogFactory.pool);

      // Captured before init subscribes screenChanged, which overwrites cullingMask on menu
      // screens.
      defaultCullingMask = screens.play.camera.cullingMask;
    }

    public virtual void init() {
      screens.worldSelect.init(wModels);
      screens.parentalGate.firstInit(sc, dialogFactory);
      backButton = gameData.gamePrefabs.backButton.clone(
        parent: additionalButtonsPanel
      );
      backButton.gameObject.uiClick().subscribe(_ => {
        analytics.report(new AE_UIButtonClick("Back"));
        sc.back();
      });

      screens.start.start.onClick.subscribe(_ => {
        analytics.report(new AE_UIButtonClick("Start"));
        sc.changeScreen(onStartClickChangeScreen);
      });

      // The car becomes selectedCar even when locked. A locked car opens the unlock screen with
      // its price only if that screen has active buttons; otherwise the screen does not change.
      // Analytics is reported in both cases.
      screens.carSelect.carClick.subscribe(car => {
        selectedCar = car.some();

        var carUnlocked = car.isUnlocked.value;
        if (carUnlocked) {
          car.prefab.carSelectSound.playIfSet();
          sc.changeScreen(screens.levelSelect);

        } else if (screens.carUnlock.hasActiveButtons) {
          sc.changeScreen(screens.carUnlock.tap(_ => _.setItemPrice(car.purchaseInfo)));
        }

        analytics.report(new AE_CarSelected(car.iapData.analyticsId, !carUnlocked));
      });

      screens.worldSelect.worldClick.subscribe(w => {
        // Clicks are ignored unless world select is the active screen.
        if (sc.active.value != screens.worldSelect) return;

        // The world is selected before the lock check, so a locked world still becomes
        // selectedWorld.
        selectedWorld.value = w;
        var worldUnlocked = w.isUnlocked || w.isUnlockedTimed;
        analytics.report(new AE_WorldSelected(selectedWorld.value.name, !worldUnlocked));

        if (worldUnlocked) {
          sc.changeScreen(onWorldSelectClickChangeScreen);
        } else {
          // Without unlock buttons, a no-connection dialog is shown and the screen stays.
          if (screens.worldUnlock.hasActiveButtons) sc.changeScreen(screens.worldUnlock);
          else dialogFactory.createShortInfo("No connection to the Internet", "Close", ModalDialog.ButtonColor.ORANGE);
        }
      });

      // Both buy-all controls start hidden.
      buyAllSetActive(false, false, buyWholeGameScreens, screens);

      screens.levelSelect.levelClick.subscribe(level => {
        // Clicks on levels the world cannot play leave selectedLevelNumber unchanged.
        if (!selectedWorld.value.canPlayLevel(level)) return;
        selectedLevelNumber = level;
        loadSelectedLevel();
      });

      // Only the first ScreenController event in a frame is handled; later events in the same
      // frame are dropped without being logged as unhandled.
      int lastScreenEventFrame = Int32.MinValue;
      sc.eventStream.subscribe(e => {
        if (lastScreenEventFrame == Time.frameCount) return;
        lastScreenEventFrame = Time.frameCount;

        if (Log.isDebug) Log.rdebug($"Screen Controller event: {e}");

        var handled = handleScreenEvent(e);
        if (!handled) Log.error("Unhandled screen event: " + e);
      });

      screens.play.finished.subscribe(data => {
        onLevelCompleted(data);
        // A world that is neither unlocked nor time-unlocked after play means its timed unlock ran
        // out. Going back to world select first makes back from the unlock screen return there.
        if (!selectedWorld.value.isUnlocked && !selectedWorld.value.isUnlockedTimed) {
          sc.backTo(screens.worldSelect);
          sc.changeScreen(screens.worldUnlock);
          dialogFactory.createShortInfo("Time over", "Close", ModalDialog.ButtonColor.ORANGE);
        } else {
          sc.changeScreen(screens.levelFinished);
        }
      });

      bannerIsShowing = false;

      settingsButton = gameData.gamePrefabs.settingsButton.clone(
        parent: additionalButtonsPanel
      );

      settingsButton.gameObject.uiClick().subscribe(_ => sc.changeScreen(screens.settings));
      screens.settings.close.onClick.subscribe(_ => {
        analytics.report(new AE_UIButtonClick("Close Settings"));
        sc.back();
      });

      screens.levelFinished.showInterstitial.subscribe(_ => {
        // The ads option holds zero or one instance, so this shows at most one interstitial.
        foreach (var ads in adsPart.ads.value) {
          ads.showInterstitial();
        }
      });
      screens.levelFinished.showRateUs.subscribe(_ => rateUs.show());
      screens.settings.redeemCode.onClick.subscribe(_ => {
        analytics.report(new AE_UIButtonClick("Batch redeem"));
        // Logs an error when Batch is absent; otherwise redeems the typed code.
        batchOpt.voidFold(() => Log.error("Batch not initialized"),
          batch => batch.redeemCode(screens.settings.redeemField.text));
      });

      // Subscribed only after both buttons exist, since screenChanged toggles them.
      sc.active.subscribe(screenChanged);
    }

    protected virtual void screenChanged(IScreen screen) {
      // Returning to the start screen resets the selection to the first world.
      if (screen is StartScreen) selectedWorld.value = wModels[0];

      var showBanner = screen.isScreenNameInList(adsPart.showBannerScreens);
      // The offerwall button is wanted if an offerwall exists and the options allow it. Without
      // options it counts as allowed.
      var showOfferwallButton =
             adsPart.offerwallF.value
             .filter(ow => adsPart.lorvarelOfferwallOpts.value
                           .fold(true, opts => opts.shouldShowOfferwall(ow)));

      // Needs a banner screen, a loaded banner, and no offerwall that is more expensive than the
      // banner. Example: on a banner screen with a loaded banner and an offerwall flagged
      // moreExpensiveThanBanner, this is false and the banner is hidden.
      var showOfferwall = showBanner
                          && adsPart.ads.value.fold(false, _ => _.bannerLoaded)
                          && showOfferwallButton.fold(true, _ => !_.moreExpensiveThanBanner);

      foreach (var ads in adsPart.ads.value) {
        // A hidden banner clears bannerIsShowing. A visible one is shown again only when not
        // already showing or when refresh is forced.
        if (!showOfferwall) {
          ads.hideBanner();
          bannerIsShowing = false;
        }
        else if (!bannerIsShowing || adsPart.alwaysRefreshBanner) {
          bannerIsShowing = ads.showBanner();
        }
      }
      // The offerwall is adjusted only when showOfferwall is false. The button variant is
      // repositioned for the play screen and shown when wanted. The SDK variant is enabled or
      // disabled, and its button is always hidden.
      foreach (var ow in adsPart.offerwallF.value) {
        if (!showOfferwall) {
          ow.fns.voidFold(a => {
            if (showOfferwallButton.isDefined) {
              var onPlayScreen = screen.screenType.exists(ScreensEnum.Play);
              adsPart.offerwall.setPosition(onPlayScreen);
            }
            adsPart.offerwall.gameObject.SetActive(showOfferwallButton.isDefined);
          }, sdk => {
            sdk.setEnabled(showOfferwallButton.isDefined);
            adsPart.offerwall.gameObject.SetActive(false);
          });
        }
      }

      // The rate-us popup survives only on the level finished screen.
      if (!(screen is LevelFinishedScreenForwarder)) rateUs.hide();

      // With no ads instance this yields false, so the no-ads offer stays allowed.
      var suicided = adsPart.ads.value.map(ads => ads.suicided).getOrElse(false);
      adsPart.canShowNoAds.value = !suicided;

      settingsButton.gameObject.SetActive(screen is StartScreen);
      menuTerrain.gameObject.SetActive(screen.useBackground);

      // Screens with a background move the camera to the menu position and use the menu layer
      // mask.
      if (screen.useBackground) {
        screens.play.camera.transform.position = gameData.gamePrefabs.menuCameraPosition;
      }

      screens.play.camera.cullingMask = screen.useBackground
        ? menuCullingMask
        : defaultCullingMask;

      // Leaving the play screen for any other screen resets the state to MENU, which lets
      // loadLevel run again.
      if (!(screen is PlayScreen)) loadState = LoadState.MENU;

      backButton.gameObject.SetActive(screen.backButtonEnabled(gameFlavor));
    }

    protected virtual void onLevelCompleted(LevelCompletedData data) {
      // Records the result in the world model; no coin model is passed to the finished screen.
      var advancedLevelResult = selectedWorld.value.levelCompleted(
        selectedLevelNumber, data
      );

      screens.levelFinished.refresh(
        selectedLevelNumber,
        data,
        advancedLevelResult,
        Option<Tpl<GameCoinsModel, GameCoinsView>>.None
      );
    }

    protected virtual bool handleScreenEvent(ScreenEvent evt) {
      // Returns true when handled; false makes the caller log the event as unhandled.
      foreach (var eventChangeScreen in F.opt(evt as ScreenEventChangeToScreen)) {
        sc.changeScreen(eventChangeScreen.data);
        return true;
      } 
      
      if (evt is ScreenEventRestartClicked) {
        sc.backTo(screens.levelSelect);
        loadSelectedLevel();
        return true;
      }
      else if (evt is ScreenEventHomeClicked) {
        sc.backTo(screens.levelSelect);
        return true;
      } else if (evt is ScreenEventCarSelectClicked) {
        sc.backTo(screens.carSelect);
        return true;
      }
      else if (evt is ScreenEventNextLevelClicked) {
        // Example: with numberOfLevels 10, value 10 goes back while value 9 advances to level 10.
        if (selectedLevelNumber.value >= selectedWorld.value.binding.numberOfLevels) {
          sc.back();
        }
        else {
          nextLevel();
        }
        return true;
      }
      
      // Goes back `times` times; zero times still counts as handled.
      foreach (var eventBackClicked in F.opt(evt as ScreenEventBackClicked)) {
        for (var i = 0; i < eventBackClicked.times; i++)
          sc.back();
        return true;
      }
      return false;
    }

    protected virtual ScreenChangeData onStartClickChangeScreen =>
      ScreenChangeData.simple(singleLevelPack
        ? (IScreen) screens.carSelect
        : screens.worldSelect
      );

    protected virtual Screen onWorldSelectClickChangeScreen => screens.carSelect;

    protected virtual Option<CarSprites> selectedCarSprites => selectedCar.map(_ => _.prefab);

    protected virtual void nextLevel() {
      selectedLevelNumber = selectedLevelNumber.next;
      loadSelectedLevel();
    }

    /// <summary>
    /// Analytics reports the start only when the load was accepted.
    /// </summary>
    protected virtual bool loadSelectedLevel() {
      var result = loadLevel(selectedLevelNumber, selectedWorld.value,
                             carPhysics, selectedCarSprites, screens);
      if (result) analytics.report(new AE_LevelStarted(selectedLevelLabel));
      return result;
    }

    string selectedLevelLabel => selectedWorld.value.getLevelLabel(selectedLevelNumber);

    /// <summary>
    /// The parameters shadow the fields of the same names.
    /// </summary>
    public void buyAllSetActive(
      bool active, bool worldSelectActive,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, ScreensBinding screens
    ) {
      foreach (var screen in buyWholeGameScreens)
        screen.buyAllContent.gameObject.SetActive(active);

      screens.worldSelect.buyAll.gameObject.SetActive(worldSelectActive);
    }

    bool loadLevel(LevelNumber level, WorldModel world, BaseCar car,
      Option<CarSprites> carSprites, ScreensBinding screens) {
      // Rejects a load while one is loading or playing, for example a second restart click.
      if (loadState != LoadState.MENU) {
        if (Log.isInfo) Log.info("Load level called in wrong state: " + loadState);

        return false;
      }

      loadState = LoadState.LOADING;

      world.levelStarted(level);
      // World gravity is set before the scene loads.
      Physics2D.gravity = new Vector2(0, world.binding.gravity);

      screens.loading.gameObject.SetActive(true);

      var sceneName = world.getLevelLabel(level);

      // Declared null first so the lambda can unsubscribe itself, making it run only on the first
      // level start after this load.
      System.Action<Level> loadHandler = null;
      loadHandler = _ => {
        Level.onLevelStart -= loadHandler;

        // Counts the load now in progress; levelsLoaded is only incremented later in
        // afterLevelLoad. With loadLORVARELConfigAt = 3, the third level load is the first to try
        // init. Comparison is >=, so tryInit is called again on every later load too.
        var currentLevelsLoaded = levelsLoaded + 1;

        if (currentLevelsLoaded >= loadLORVARELConfigAt) {
          if (Log.isDebug) Log.rdebug($"Trying to init LORVAREL Config at level load {currentLevelsLoaded}");
          lorvarelConfig.tryInit();
        }

        if (currentLevelsLoaded >= loadLORVARELAdsAt) {
          if (Log.isDebug) Log.rdebug($"Trying to init LORVAREL Ads at level load {currentLevelsLoaded}");
          adsPart.subsystem.tryInit();
        }

        // Set before afterLevelLoad changes to the play screen, so the state does not reset to
        // MENU.
        loadState = LoadState.PLAYING;

        // moveGUIUp comes from the ads part's banner flag, not from this class's bannerIsShowing.
        afterLevelLoad(sceneName, world, car, carSprites, level, screens,
                       adsPart.bannerIsShowing);
      };
      Level.onLevelStart += loadHandler;

      // The scene is named by the level label; its Level.onLevelStart triggers the handler above.
      SceneManager.LoadScene(sceneName);

      return true;
    }

    enum LoadState {
      MENU,
      LOADING,
      PLAYING
    }

    void afterLevelLoad(
      string label, WorldModel world, BaseCar car,
      Option<CarSprites> carSprites,
      LevelId levelId,
      ScreensBinding screens,
      IRxVal<bool> moveGUIUp
    ) {
      // Counted here, after the thresholds were checked with levelsLoaded + 1.
      levelsLoaded++;

      screens.loading.gameObject.SetActive(false);
      screens.play.gameObject.SetActive(true);

      // Forces a collection right after the scene switch, before play starts.
      GC.Collect();

      // play.init returns the change data, and the controller then switches to the play screen.
      sc.changeScreen(screens.play.init(
        car, carSprites, world.binding, label, levelId: levelId,
        moveGUIUp: moveGUIUp
      ));

      // World callbacks run after the play screen is active.
      foreach (var onLoadCallback in world.onLoadCallbacks) {
        onLoadCallback.run();
      }
    }

    /// <summary>
    /// Physics comes from the world binding; the selected car only supplies sprites.
    /// </summary>
    BaseCar carPhysics => selectedWorld.value.binding.carPhysics;
  }
}
