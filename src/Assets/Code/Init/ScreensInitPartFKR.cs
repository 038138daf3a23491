/*
 * Extends the shared screen setup with coins, a box lottery, buy-coins and buy-box screens, daily
 * rewards and optional voice-over clips. The constructor passes the four extra screens to the
 * base. It also completes the inBuyScreenPromise with a value that follows whether the buy-coins
 * screen is active. init wires the lottery button, the voice-over triggers and incentivized ads on
 * the level-finished screen. Events go to the base handler first, and only unhandled ones get the
 * box and coin logic here. Every screen change sets which overlay buttons are visible and may play
 * a screen's voice-over; each new clip stops the previous one.
 */
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.Unlock;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.IosUtils;
using com.beltelor.LORVARELGame.ServerNotifier;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Init;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Server;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.BIApi;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Init {
  public class ScreensInitPartFKR : ScreensInitPart {
    private readonly GameCoinsModel gameCoins;
    private readonly GameCoinsView gameCoinsView;
    private readonly DataForGameTypeFKR gameData;
    private readonly BuyBoxButton lotteryButton;
    private readonly LotteryScreen lotteryScreen;
    private readonly FKRsGameConfig gameConfig;
    public readonly BuyCoinsScreen buyCoinsScreen;
    public readonly BuyBoxScreen buyBoxScreen;
    /// <summary>
    /// These are the screens on which the lottery (buy box) button may appear, taken from the coins
    /// config.
    /// </summary>
    private readonly ImmutableArray<ScreensEnum> screensToShowBuyBoxButton;
    private readonly GameFreeBoxesModel gameFreeBoxesModel;
    private readonly DailyRewards dailyRewards;
    private readonly DailyRewardsModel dailyRewardsModel;
    private readonly Audio coinCollectSound;
    /// <summary>
    /// This is the last voice-over source started; stopAndPlaySound replaces it.
    /// </summary>
    private AudioSource voiceOver;

    public ScreensInitPartFKR(
      DataForGameTypeFKR gameData, ImmutableArray<WorldModel> wModels, ScreensBinding screens, RateUs rateUs, RectTransform additionalButtonsPanel,
      IRxRef<WorldModel> selectedWorld, bool isLevelTestMode, AdsInitPart adsPart, Ferr2DT_PathTerrain menuTerrain,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, Audio coinCollectSound,
      LORVARELAnalytics analytics, ITLPIAB iab, Option<BatchOps> batchOpt, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfigOpt,
      GameConfigCommon gameConfigCommon, FKRsGameConfig gameConfig, DialogFactory dialogFactory,
      GameCoinsModel gameCoins, GameCoinsView gameCoinsView, LotteryScreen lotteryScreen, BuyCoinsScreen buyCoinsScreen, BuyBoxScreen buyBoxScreen,
      Promise<IRxVal<bool>> inBuyScreenPromise, Future<Texture2D> mainLogoTextureReplacement, DailyRewards dailyRewards, DailyRewardsModel dailyRewardsModel,
      BuyBoxButton buyBoxButton, GameFreeBoxesModel gameFreeBoxesModel
    ) : base(
        gameData, GameFlavor.FKR, wModels, screens, rateUs, additionalButtonsPanel, selectedWorld, isLevelTestMode, adsPart, 
        menuTerrain, buyWholeGameScreens, analytics, iab, batchOpt, lorvarelConfigOpt, gameConfigCommon, gameConfig, 
        dialogFactory, mainLogoTextureReplacement, 
        new Screen[] { lotteryScreen, buyCoinsScreen, buyBoxScreen, dailyRewards }, true
      ) {
      this.gameData = gameData;
      this.gameCoins = gameCoins;
      this.gameCoinsView = gameCoinsView;
      this.lotteryScreen = lotteryScreen;
      this.buyCoinsScreen = buyCoinsScreen;
      this.buyBoxScreen = buyBoxScreen;
      this.gameConfig = gameConfig;
      this.gameFreeBoxesModel = gameFreeBoxesModel;
      this.coinCollectSound = coinCollectSound;
      this.dailyRewards = dailyRewards;
      this.dailyRewardsModel = dailyRewardsModel;
      lotteryButton = buyBoxButton;
      screensToShowBuyBoxButton = gameConfig.coins.screensToShowBuyBox;
      // The promise is completed right away with a mapped reactive value, so whoever holds it can
      // track whether the buy-coins screen is showing.
      inBuyScreenPromise.complete(sc.active.map(s => s == buyCoinsScreen));
      // The daily-rewards console commands are registered each time the debug console is shown.
      DConsole.instance.onShow += dc => {
        var dConsoleRegistrar = dc.registrarFor("DailyRewards");
        dailyRewardsModel.registerDConsole(dConsoleRegistrar, dailyRewards, sc);
      };
    }

    public override void init() {
      base.init();

      lotteryScreen.init(gameCoins, gameCoinsView, gameConfig.coins.lottery, gameFreeBoxesModel);
      lotteryButton.gameObject.uiClick().subscribe(_ => {
        // Clicks are ignored while the currency module's lottery screen is already active.
        if (sc.active.value == gameData.currencyModule.lotteryScreen) return;
        analytics.report(new AE_UIButtonClick("Lottery button clicked", selectedWorld.value.name));
        // The settings and lottery buttons are hidden before the switch. The buy-box screen
        // animates out from the lottery button's position and is told whether a free box is
        // available.
        settingsButton.gameObject.SetActive(false);
        lotteryButton.gameObject.SetActive(false);
        sc.changeScreen(buyBoxScreen);
        buyBoxScreen.showAnimated(lotteryButton.transform, gameFreeBoxesModel.isFreeBoxAvailable);
      });
      // voiceOver is an option, so this loop runs only when voice-over sounds are configured. The
      // level-finished hooks also apply only when that screen is the coin variant.
      foreach (var sounds in gameData.voiceOver) {
        foreach (var finished in F.opt(screens.levelFinished.currentScreen as LevelFinishedScreenWithCoins)) {
          finished.init(coinCollectSound);
          // The box-shown clip is not kept across scene loads. The level-selected clip is kept, so
          // it keeps playing while the level loads.
          finished.onBoxShown.subscribe(_ => stopAndPlaySound(sounds.boxShownSound, dontDestroyOnLoad: false));
          finished.onCoinsCounted.subscribe(_ => stopAndPlaySound(sounds.coinsCountedSound));
          // The box result is folded into a clip: the first case plays the won-car sound and the
          // second the won-coins sound.
          finished.onBoxOpened.subscribe(e => stopAndPlaySound(e.fold(
            _ => sounds.wonCarSound,
            _ => sounds.wonCoinsSound
          )));
        }
        screens.levelSelect.levelClick.subscribe(_ => stopAndPlaySound(sounds.levelSelectedSound, dontDestroyOnLoad: true));
      }
      // The promise gets the ad's future when ads are present; the return skips the fallback.
      // Otherwise it gets none, so the level-finished screen learns no video can be shown.
      screens.levelFinished.showIncentivized.subscribe(promise => {
        foreach (var ads in adsPart.ads.value) {
          promise.complete(ads.showIncentivized());
          return;
        }
        promise.complete(F.none<Future<bool>>());
      });
    }

    protected override bool handleScreenEvent(ScreenEvent evt) {
      // Events the base handles are never seen here.
      if (base.handleScreenEvent(evt)) return true;
      if (evt is ScreenEventBuyBoxClicked) {
        // A box opens the lottery if the player can pay for it or has a free box. Otherwise the
        // event is rewritten to need-more-coins, so the check below handles it.
        if (gameCoins.coins >= gameConfig.coins.lottery.boxPrice || gameFreeBoxesModel.isFreeBoxAvailable) {
          sc.changeScreen(lotteryScreen);
          lotteryScreen.play();
          return true;
        }
        evt = ScreenEventNeedMoreCoins.instance;
      }
      if (evt is ScreenEventNeedMoreCoins) {
        // ReSharper disable once ConvertIfStatementToConditionalTernaryExpression - it's easier to read this way
        if (iab.billingSupported.value.flatMap(F.identity).isSome) {
          BuyBoxScreen.notEnoughCoinsDialog(dialogFactory)
            .onComplete(result => {
              if (result) {
                sc.changeScreen(buyCoinsScreen);
              }
            });
        }
        else {
          BuyBoxScreen.notEnoughCoinsInfo(dialogFactory);
        }
        return true;
      }
      // All other events are reported as unhandled.
      return false;
    }
    
    protected override void screenChanged(IScreen screen) {  
      base.screenChanged(screen);
      // The coin counter is visible only on these screen kinds and hidden everywhere else.
      gameCoinsView.gameObject.SetActive(screen is LotteryScreen ||
        screen is IHasBuyWithCoinsButton || screen is BuyCoinsScreen ||
        screen is BuyBoxScreen || screen is StartScreen || screen is CarUnlockScreen);
      foreach (var sounds in gameData.voiceOver) {
        // screenType is optional, so screens without one play no voice-over.
        foreach (var screenType in screen.screenType) {
          switch (screenType) {
            case ScreensEnum.Start:
              stopAndPlaySound(sounds.startScreenSound, dontDestroyOnLoad: true);
              break;
            case ScreensEnum.CarSelect:
              stopAndPlaySound(sounds.carScreenSound);
              break;
            case ScreensEnum.LevelSelect:
              stopAndPlaySound(sounds.levelScreenSound);
              break;
          }
        }
      }
      // Example: if the current screen is in the list but every car skin in the selected world is
      // unlocked, the lottery button stays hidden.
      var hasCarsToUnlockInCurrentWorld = selectedWorld.value.carsSkinModels.Any(c => !c.isUnlocked.value);
      var windowStatus = screen.isScreenNameInList(screensToShowBuyBoxButton) && hasCarsToUnlockInCurrentWorld;
      lotteryButton.gameObject.SetActive(windowStatus);
      backButton.gameObject.SetActive(screen.backButtonEnabled(gameFlavor));
    }

    /// <summary>
    /// When a daily reward is available, Start first opens the DailyRewards screen, built with the
    /// base's usual target; otherwise it goes straight to the base target.
    /// </summary>
    protected override ScreenChangeData onStartClickChangeScreen => 
      dailyRewardsModel.isDailyRewardAvailable 
        ? ScreenChangeData.simple(
            new DailyRewards.Init(dailyRewards, base.onStartClickChangeScreen)
          )
        : base.onStartClickChangeScreen;

    /// <summary>
    /// playIfSet yields a source only when the sound is set. An unset sound leaves the current clip
    /// playing. The Unity bool check on voiceOver is false for both null and destroyed objects.
    /// </summary>
    private void stopAndPlaySound(SoundInfo sound, bool dontDestroyOnLoad = false) {
      foreach (var newVoiceOver in sound.playIfSet()) {
        if (voiceOver) voiceOver.Stop();
        voiceOver = newVoiceOver;
        if (dontDestroyOnLoad) GameObject.DontDestroyOnLoad(voiceOver.gameObject);
      }
    }

    /// <summary>
    /// Unlike the other flavours, this does not call the base. It records the result in the
    /// selected world and refreshes the finished screen with no advanced result and with the coin
    /// model and view, so coin counting can be shown.
    /// </summary>
    protected override void onLevelCompleted(LevelCompletedData data) {
      selectedWorld.value.levelCompleted(selectedLevelNumber, data);
      screens.levelFinished.refresh(
        selectedLevelNumber, data, F.none<AdvancedLevelResult>(), F.t(gameCoins, gameCoinsView).some()
      );
    }
  }
}
