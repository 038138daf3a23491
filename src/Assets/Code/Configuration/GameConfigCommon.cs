/*
 * Parses the shared `game` config into one immutable record, reading each field from a named key
 * through CfgReader. The nested greedyGame object becomes a GreedyGameConfig that wraps a single
 * flag. The key read for minimumBuildVersions is "init", which the init property returns under
 * that name.
 */
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Configuration;

namespace Assets.Code.Configuration {
  /// <summary>Settings shared by every edition (the `game` config).</summary>
  public record GameConfigCommon(
    RateUsData rateUs, PlayButtonPosNew playButtonPos, GeneralGameSettings general,
    InitGameSettings minimumBuildVersions, bool disable3DCarModels, GameConfigCommon.GreedyGameConfig greedyGameConfig
  ) {
    /// <summary>Supported app versions, and the level loads at which the LORVAREL config and ads start.</summary>
    public InitGameSettings init => minimumBuildVersions;

    /// <summary>
    /// The constructor arguments are positional, so the reads must stay in the record's parameter
    /// order.
    /// </summary>
    public static readonly Config.Parser<GameConfigCommon> parser = CfgReader.obj(r => new GameConfigCommon(
      r.get("rateUs", RateUsData.parser), r.get("playButtonPos", PlayButtonPosNew.parser),
      r.get("general", GeneralGameSettings.parser), r.get("init", InitGameSettings.parser),
      r.get("disable3DCarModels", Config.boolParser), r.get("greedyGame", GreedyGameConfig.parser)
    ));

    public record GreedyGameConfig(OfferwallMoreExpensiveThanBanner offerwallMoreExpensiveThanBanner) {
      /// <summary>
      /// The greedyGame object has one key, useAdvancedMaximum, and it goes straight into
      /// OfferwallMoreExpensiveThanBanner.
      /// </summary>
      public static readonly Config.Parser<GreedyGameConfig> parser = CfgReader.obj(r => new GreedyGameConfig(
        new OfferwallMoreExpensiveThanBanner(r.get("useAdvancedMaximum", Config.boolParser))
      ));
    }
  }
}
