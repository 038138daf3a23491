/*
 * Boots the game as a coroutine. It keeps the listed scene objects across scene loads and makes
 * analytics, the billing store and the game services. It fetches the shared and edition configs
 * and waits for them, then picks the edition from gameData's runtime type. Each edition branch
 * parses its config, falling back to a default, and hands everything to its controller's init
 * coroutine; Start ends when that finishes. The catalogue property supplies every sellable item to
 * the billing store.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using Batch;
using Billing;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using static com.beltelor.LORVARELGame.Init.LORVARELGameLoader;

namespace Assets.Code.Init {
  /// <summary>
  /// The game's start, on the main scene: makes the services, loads the configs, then runs the
  /// start sequence of the edition that gameData is for.
  /// </summary>
  public class Main : MonoBehaviour {
    public DataForGameType gameData;
    public ScreensBinding screens;
    public RateUs rateUs;
    public RectTransform additionalButtonsPanel;
    public SpriteRenderer background;
    public Ferr2DT_PathTerrain menuTerrain;
    public AudioSource backgroundAudio;
    public UIClickForwarder noAds;
    public OfferwallButtonPositions offerwall;
    public GreedyGameLORVARELManager greedyGameManager;
    public ModalDialog dialogPrefab;
    public Transform dialogParent;
    public bool isLevelTestMode;
    /// <summary>Where the configs are fetched from; empty means the production servers.</summary>
    public string[] configUrls = new string[0];

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the config wait and the controller stages
    /// span frames instead of blocking.
    /// </summary>
    IEnumerator Start() {
      // The Unity bool check skips references left unset; every other listed object survives later
      // scene loads.
      foreach (var o in new Component[] {
        this, gameData, screens, rateUs, additionalButtonsPanel, background, menuTerrain, backgroundAudio, noAds,
        offerwall, dialogParent
      }) if (o) DontDestroyOnLoad(o);

      var log = Log.defaultLogger;
      // This is passed to the config wait below as its starting point.
      var startTime = TimeContext.orDefault(null).passedSinceStartup;
      var analytics = new LORVARELAnalytics();
      // The store gets the list that the catalogue getter builds from gameData at this moment.
      var iab = new BillingStore(catalogue);
      var tlpgame = new LORVARELGame(analytics, iab);
      RocqAnalytics.instance.initialize();

      // An empty configUrls array selects the production servers; otherwise the given URLs are
      // used.
      var urls = configUrls.Length == 0 ? ConfigUrls.PRODUCTION_URLS : new ConfigUrls(configUrls.ToImmutableArray());
      // Picks the edition from gameData's runtime type: Advanced is tested first, then Pony.
      // Anything else, FKR included, gets the "fkrs" name and FKRsGameConfig.version.
      var (edition, version) = gameData is DataForGameTypeAdvanced ? ("advanced", AdvancedGameConfig.version)
        : gameData is DataForGameTypePony ? ("pony", PonyGameConfig.version) : ("fkrs", FKRsGameConfig.version);
      // Two immediate configs are fetched: the shared game config at version 1, and the edition's
      // own under its name and version. The LORVAREL config has its own URL.
      var fetched = startFetchConfigs(new ImmediateConfigsData<ImmediateConfigData>(
        new ImmediateConfigData(CONFIG_NAME_GAME, urls.gameCommon, new CfgVer(1)),
        new ImmediateConfigData(edition, urls.game, new CfgVer(version))
      ), urls.lorvarelGame, analytics, log);
      // The wait length depends on whether the config was cached, because the cached and
      // not-cached cases use different default waits.
      yield return fetched.waitForGameCfgEnumerator(
        startTime, cached => cached ? DEFAULT_WAIT_FOR_CONFIGS_CACHED : DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED,
        analytics, log
      );

      // This SKU is handed to every config parse below.
      var noAdsSku = gameData.gameIAPs.noAds.skuForCurrentPlatform;
      // The edition's config: fetched, else cached, else the default.
      IParseConfigsStageResult<C> parse<C>(Config.Parser<C> parser, C defaultCfg) =>
        fetched.parseConfigs(noAdsSku, Config.configPathedParser(edition, parser), defaultCfg, analytics, log);
      // Builds the delayed ads subsystem from a parse result, with no timing and no earlier ads
      // instance.
      IDelayedInitSubsystem<LORVARELAds> ads<C>(IParseConfigsStageResult<C> parsed) =>
        parsed.initLORVARELAds(tlpgame, F.none<ITiming>(), F.none<LORVARELAds>(), log);
      // No-ads is off when the LORVAREL config never runs ads.
      Future<Unit> noAdsDisabled<C>(IParseConfigsStageResult<C> parsed) => parsed.lorvarelCfgSubsystem.future.flatMap(c =>
        c.adsEnabledWhen is AdsEnabledWhen.Never ? Future.successful(F.unit) : Future<Unit>.unfulfilled);

      // Builds the world and car models and the persisted unlockedAll and ever-purchased flags,
      // which the parts below share.
      var models = new ModelsInitPart(gameData);
      var dialogFactory = new DialogFactory(dialogPrefab, dialogParent);
      // Logs the start and the finish of each init stage.
      var stages = new StageReporting<InitStageName>(
        stage => Log.info($"Init stage {stage} started"), stage => Log.info($"Init stage {stage} finished")
      );
      var batchOpt = new BatchOps(new RedeemService()).some();
      // This future is never completed, so parts that wait for a logo texture receive none.
      var logo = Future<Texture2D>.unfulfilled;
      // None when greedyGameManager is not set in the scene.
      var greedyGame = F.opt(greedyGameManager);
      // The purchases part gives both of these unlock screens buy buttons.
      var unlockScreens = ImmutableArray.Create<ItemUnlockScreen>(screens.worldUnlock, screens.carUnlock);
      // A video unlocks a world for a while in FKR only.
      var unlockScreensWithAds = gameData is DataForGameTypeFKR
        ? ImmutableArray.Create<ItemUnlockScreenWithAds>(screens.worldUnlock) : ImmutableArray<ItemUnlockScreenWithAds>.Empty;
      var buyWholeGameScreens = ImmutableArray.Create<IHasBuyWholeGameButton>(screens.worldUnlock, screens.carUnlock);

      // Advanced and Pony run their own controllers. Only the FKR branch runs the generic
      // MainController, building its three parts through lambdas.
      if (gameData is DataForGameTypeAdvanced advanced) {
        var parsed = parse(AdvancedGameConfig.parser, DefaultGameConfigs.advanced);
        yield return MainControllerAdvanced.init(
          stages, advanced, screens, iab, rateUs, additionalButtonsPanel, background, noAds, isLevelTestMode, offerwall,
          menuTerrain, backgroundAudio, unlockScreens, unlockScreensWithAds, buyWholeGameScreens, models.unlockedAll,
          models, analytics, ads(parsed), batchOpt, parsed.lorvarelCfgSubsystem, parsed.immediateConfigs.gameCommon,
          parsed.immediateConfigs.game, dialogFactory, noAdsDisabled(parsed), logo, greedyGame
        );
      }
      else if (gameData is DataForGameTypePony pony) {
        var parsed = parse(PonyGameConfig.parser, DefaultGameConfigs.pony);
        yield return MainControllerPony.init(
          stages, pony, screens, iab, rateUs, additionalButtonsPanel, background, noAds, isLevelTestMode, offerwall,
          menuTerrain, backgroundAudio, unlockScreens, unlockScreensWithAds, buyWholeGameScreens, models.unlockedAll,
          models, analytics, ads(parsed), batchOpt, parsed.lorvarelCfgSubsystem, parsed.immediateConfigs.gameCommon,
          parsed.immediateConfigs.game, dialogFactory, noAdsDisabled(parsed), logo, greedyGame
        );
      }
      else if (gameData is DataForGameTypeFKR fkr) {
        // Uses the fkrs parser and falls back to DefaultGameConfigs.fkrs.
        var parsed = parse(FKRsGameConfig.parser, DefaultGameConfigs.fkrs);
        var cfg = parsed.lorvarelCfgSubsystem;
        var common = parsed.immediateConfigs.gameCommon;
        var gameConfig = parsed.immediateConfigs.game;
        var adsSubsystem = ads(parsed);
        var c = fkr.currencyModule;
        // Coins, free boxes and daily rewards are made once here and shared by the screens and
        // purchases parts. Daily rewards add their boxes to this same freeBoxes model.
        var coins = new GameCoinsModel();
        var freeBoxes = new GameFreeBoxesModel();
        var daily = new DailyRewardsModel(freeBoxes);
        // The inBuyScreen value from this call is handed to the screens part below.
        Future<IRxVal<bool>>.async(out var inBuyScreen);
        // MainController calls these factories in the order ads, screens, purchases, so each
        // lambda gets the part built before it. The gameCoinsView, buyCoinsScreen and dailyRewards
        // objects are initialised inline as arguments.
        yield return MainController<AdsInitPart, ScreensInitPartFKR, PurchasesInitPartFKRs>.init(
          stages, fkr, screens, background, menuTerrain, backgroundAudio, models,
          () => new AdsInitPart(offerwall, noAds, adsSubsystem, analytics, unlockScreensWithAds, iab, cfg.future, common, greedyGame),
          (selectedWorld, adsPart) => new ScreensInitPartFKR(
            fkr, models.wModels, screens, rateUs, additionalButtonsPanel, selectedWorld, isLevelTestMode, adsPart,
            menuTerrain, buyWholeGameScreens, c.coinCollectSound, analytics, iab, batchOpt, cfg, common, gameConfig,
            dialogFactory, coins, c.gameCoinsView.init(coins), c.lotteryScreen, c.buyCoinsScreen.init(c.coinCollectSound), c.buyBoxScreen, inBuyScreen, logo,
            c.dailyRewards.init(daily), daily, c.buyBoxButton, freeBoxes
          ),
          screensPart => new PurchasesInitPartFKRs(
            models.cModels, models.wModels, models.somethingEverPurchased, adsSubsystem.future, screens, fkr.gameIAPs,
            iab, screensPart, noAds, models.unlockedAll, unlockScreens, buyWholeGameScreens, analytics, gameConfig,
            dialogFactory, coins, c.gameCoinsView, c.iapCoins, c.buyBoxScreen, c.buyCoinsScreen, freeBoxes,
            noAdsDisabled(parsed)
          )
        );
      }
    }

    /// <summary>Every item the game sells, for the store.</summary>
    IEnumerable<IAP> catalogue {
      get {
        // The whole-game and no-ads items of every edition come first.
        var all = new List<IAP> { gameData.gameIAPs.unlockAll, gameData.gameIAPs.noAds };
        // Adds the IAP of each car in each world.
        all.AddRange(gameData.worlds.SelectMany(w => w.cars).Select(c => c.iap));
        // Edition extras: the fuel refill for Advanced and the coin packs for FKR.
        if (gameData is DataForGameTypeAdvanced advanced) all.Add(advanced.refillFuel);
        if (gameData is DataForGameTypeFKR fkr) all.AddRange(fkr.currencyModule.iapCoins);
        return all;
      }
    }
  }
}
