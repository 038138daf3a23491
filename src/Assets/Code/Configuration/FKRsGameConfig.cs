/*
 * Pairs the FKRs data block with tilt-control settings as one config object, and exposes the four
 * parts of the data through forwarding properties.
 */
using Assets.Code.Controls;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Configuration {
    public class FKRsGameConfig : IGameSpecificConfig, IImmediateConfig, IConfigWithTilt {
        public const uint version = 4;
        public readonly FKRsGameCfgData data;

        public CarSelectCfg carSelectCfg => data.carSelectCfg;
        public GeneralGameSettingsKids generalKids => data.generalKids;
        public CoinsSettings coins => data.coins;
        public LevelFinishRewards levelFinishSettings => data.levelFinishSettings;
        /// <summary>
        /// Held beside data rather than inside it, so the constructor and the parser each supply it
        /// separately from data.
        /// </summary>
        public TiltControlSettings tiltControlSettings { get; }

        public FKRsGameConfig(
            FKRsGameCfgData data,
            TiltControlSettings tiltControlSettings
        ) {
            this.data = data;
            this.tiltControlSettings = tiltControlSettings;
        }

        public override string ToString() =>
            $"{nameof(FKRsGameConfig)}[{nameof(data)}: {data}, {nameof(tiltControlSettings)}: {tiltControlSettings}]";

        /// <summary>
        /// and() combines both parsers into a tuple. _1 is the data and _2 the tilt settings, and
        /// the path argument is unused.
        /// </summary>
        public static readonly Config.Parser<FKRsGameConfig> parser =
            FKRsGameCfgData.parser.and(
                TiltControlSettings.parser
            ).map((path, t) => new FKRsGameConfig(data: t._1, tiltControlSettings: t._2));
    }
}
