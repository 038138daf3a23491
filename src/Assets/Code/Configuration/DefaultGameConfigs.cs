/*
 * Builds fixed in-code defaults for four public configs: the shared common config, the FKRs
 * config, the pony config and the advanced config. The private static fields are composed
 * bottom-up. Static readonly initializers run in textual order, so each field must stay declared
 * above any field that uses it, or that field would read null.
 */
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.AdNetworks;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Configuration {
    public static class DefaultGameConfigs {
        static readonly ImmutableArray<ScreensEnum> showBannerScreens =
            ImmutableArray.Create(
                ScreensEnum.Play,
                ScreensEnum.LevelFinished,
                ScreensEnum.CarSelect
            );

        /// <summary>
        /// One shared options instance with an empty ban map, reused for three of the four screens
        /// below; only LevelSelect gets its own instance.
        /// </summary>
        static readonly ShowOfferwallScreenOpts defaultShowOfferwallScreenOpts =
            new ShowOfferwallScreenOpts(new Dictionary<AdNetwork, ShowOfferwallScreenOpts.BanMode>());

        /// <summary>
        /// LevelSelect maps GreedyGame to BanMode.SDKHandled; Start, CarSelect and LevelFinished
        /// all use the empty-map default.
        /// </summary>
        static readonly Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens =
            new Dictionary<ScreensEnum, ShowOfferwallScreenOpts> {
                { ScreensEnum.Start, defaultShowOfferwallScreenOpts },
                { ScreensEnum.CarSelect, defaultShowOfferwallScreenOpts },
                { ScreensEnum.LevelSelect, new ShowOfferwallScreenOpts(new Dictionary<AdNetwork, ShowOfferwallScreenOpts.BanMode> {{AdNetwork.GreedyGame, ShowOfferwallScreenOpts.BanMode.SDKHandled}}) },
                { ScreensEnum.LevelFinished, defaultShowOfferwallScreenOpts }
            };

        /// <summary>
        /// Built from 120 seconds, which is two minutes.
        /// </summary>
        static readonly RateUsData rateUs = new RateUsData(Duration.fromSeconds(120));

        static readonly PlayButtonPosNew playButtonPos =
            new PlayButtonPosNew(0.17f, 0.75f, 1f);

        static readonly GeneralGameSettings generalGameSettings =
            new GeneralGameSettings(
                useProductionURLs: true,
                showBannerScreens: showBannerScreens,
                showOfferwallScreens: showOfferwallScreens,
                useTapMode: false,
                useVideoFirstModeForOfferwall: false
            );

        /// <summary>
        /// App versions 1 through 2, handed to the common config as minimumBuildVersions.
        /// </summary>
        static readonly InitGameSettings initGameSettings =
            new InitGameSettings(
                minimumSupportedAppVersion: 1,
                maximumSupportedAppVersion: 2
            );

        public static readonly GameConfigCommon common = new GameConfigCommon(
            rateUs,
            playButtonPos,
            generalGameSettings,
            minimumBuildVersions: initGameSettings,
            disable3DCarModels: false,
            greedyGameConfig: new GameConfigCommon.GreedyGameConfig(new OfferwallMoreExpensiveThanBanner(useAdvancedMaximum: false))
        );

        /// <summary>
        /// One enabled TiltControlSettings instance, shared by both the fkrs and pony configs.
        /// </summary>
        static readonly TiltControlSettings tilt = new TiltControlSettings(enabled: true);

        /// <summary>
        /// Arguments mix positional and named forms: the leading true in CarSelectCfg binds to its
        /// first parameter, so it must stay first. levelCoins is a Lottery spanning 500 to 1000.
        /// progressLevels lists 3, 10, 20 and 35 in ascending order.
        /// </summary>
        public static readonly FKRsGameConfig fkrs = new FKRsGameConfig(data: new FKRsGameCfgData(
            carSelectCfg: new CarSelectCfg(
                true,
                carOffsetFromTopOfBox: 1.05f, carSizeAt1080x1920: 0.7f, carSizeCarSelect: 0.7f, boxSizeX: 860,
                boxSizeY: 660, columns: 4
            ), generalKids: new GeneralGameSettingsKids(
                consequentialCarSelect: 90,
                useVideoAds: false
            ), coins: new CoinsSettings(
                levelCoins: new CoinsSettings.Lottery(minValue: 500, maxValue: 1000),
                lastLevelWonCoin: 5000,
                doubleCoinsScreens: ImmutableArray.Create(ScreensEnum.CarSelect)
            ), levelFinishSettings: new LevelFinishRewards(
                gearChance: 0.01f,
                progressLevels: ImmutableArray.Create<uint>(3, 10, 20, 35),
                progressLevelReward: 0.1f,
                colorOverlayRange: new FRange(-0.15f, 0.1f)
            )
        ), tiltControlSettings: tilt);

        public static readonly PonyGameConfig pony = new PonyGameConfig(tiltControlSettings: tilt);

        /// <summary>
        /// Five retries with SSL not forced; the timeout value comes from the 5.minutes() extension
        /// call.
        /// </summary>
        public static readonly AdvancedGameConfig advanced = new AdvancedGameConfig(
            new AdvancedSettings(
                numberOfRetries: 5,
                timeoutInSeconds: 5.minutes(),
                forceSsl: false
            )
        );
    }
}
