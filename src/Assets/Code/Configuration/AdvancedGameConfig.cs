/*
 * Holds one AdvancedSettings value as a config object that implements both the game-specific and
 * the immediate config interfaces, and supplies a parser for it.
 */
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Configuration;

namespace Assets.Code.Configuration {
    public class AdvancedGameConfig : IGameSpecificConfig, IImmediateConfig {
        public const uint version = 2;
        public readonly AdvancedSettings advancedSettings;

        public AdvancedGameConfig(AdvancedSettings advancedSettings) {
            this.advancedSettings = advancedSettings;
        }

        public override string ToString() =>
            $"{nameof(AdvancedGameConfig)}[{nameof(advancedSettings)}: {advancedSettings}]";

        /// <summary>
        /// Reuses the AdvancedSettings parser and wraps its result; the first lambda argument is
        /// ignored.
        /// </summary>
        public static readonly Config.Parser<AdvancedGameConfig> parser =
            AdvancedSettings.parser.map(
                (a, s) => new AdvancedGameConfig(s)
            );
    }
}
