/*
 * Reads the pony edition's config, which holds only tilt settings; the tilt parser's result is
 * wrapped and its path ignored.
 */
using Assets.Code.Controls;
using com.beltelor.LORVARELLib.Configuration;

namespace Assets.Code.Configuration {
  public record PonyGameConfig(TiltControlSettings tiltControlSettings) : IGameSpecificConfig, IImmediateConfig, IConfigWithTilt {
    /// <summary>
    /// Main sends this as the config version when it fetches the pony config.
    /// </summary>
    public const uint version = 1;

    public static readonly Config.Parser<PonyGameConfig> parser =
      TiltControlSettings.parser.map((path, tilt) => new PonyGameConfig(tilt));
  }
}
