/*
 * Defines the config records, each with a parser built by CfgReader.obj that reads the record's
 * fields from one JSON object. A required field that is missing or has the wrong type throws
 * inside the reader, and the parser returns that as a parse error. InitGameSettings instead falls
 * back to a default for its two level-load counts. TiltControlSettings reads its object from the
 * "tilt" field. GeneralGameSettings parses its offerwall map by hand, matching enum names exactly.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json.Nodes;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Configuration {
  /// <summary>interval: the least time between two rate-us prompts.</summary>
  public record RateUsData(Duration interval) {
    /// <summary>
    /// The interval is required, and it is read with the duration parser.
    /// </summary>
    public static readonly Config.Parser<RateUsData> parser =
      CfgReader.obj(r => new RateUsData(r.get("interval", Config.durationParser)));
  }

  /// <summary>The play button's position as fractions of the screen, and its scale.</summary>
  public record PlayButtonPosNew(float x, float y, float scale) {
    /// <summary>
    /// All three numbers are required, and none has a default.
    /// </summary>
    public static readonly Config.Parser<PlayButtonPosNew> parser = CfgReader.obj(r => new PlayButtonPosNew(
      r.get("x", Config.floatParser), r.get("y", Config.floatParser), r.get("scale", Config.floatParser)
    ));
  }

  public record GeneralGameSettings(
    bool useProductionURLs, ImmutableArray<ScreensEnum> showBannerScreens,
    Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens, bool useTapMode,
    bool useVideoFirstModeForOfferwall
  ) {
    /// <summary>{"Screen": {"Network": "BanMode", ...}, ...}</summary>
    static readonly Config.Parser<Dictionary<ScreensEnum, ShowOfferwallScreenOpts>> offerwallScreensParser =
      Config.configParser.flatMapTry((path, o) => o.ToDictionary(
        kv => System.Enum.Parse<ScreensEnum>(kv.Key),
        kv => new ShowOfferwallScreenOpts(((JsonObject) kv.Value).ToDictionary(
          ban => System.Enum.Parse<AdNetwork>(ban.Key),
          ban => System.Enum.Parse<ShowOfferwallScreenOpts.BanMode>((string) ban.Value)
        ))
      ));

    /// <summary>
    /// All five fields are required. In showOfferwallScreens, a key that names no ScreensEnum or
    /// AdNetwork, a value that names no BanMode, or a screen value that is not a JSON object throws
    /// inside flatMapTry and fails the whole parse.
    /// </summary>
    public static readonly Config.Parser<GeneralGameSettings> parser = CfgReader.obj(r => new GeneralGameSettings(
      r.get("useProductionURLs", Config.boolParser), r.get("showBannerScreens", CfgReader.enumsParser<ScreensEnum>()),
      r.get("showOfferwallScreens", offerwallScreensParser), r.get("useTapMode", Config.boolParser),
      r.get("useVideoFirstModeForOfferwall", Config.boolParser)
    ));
  }

  /// <summary>
  /// The app versions the config supports and the level loads (1 = the first) at which the
  /// LORVAREL config and the ads are first initialised.
  /// </summary>
  public record InitGameSettings(
    int minimumSupportedAppVersion, int maximumSupportedAppVersion,
    uint initLORVARELConfigAtNthLevelLoad = 1, uint initLORVARELAdsAtNthLevelLoad = 1
  ) {
    /// <summary>
    /// Only the two counts may be left out, and each then becomes 1, meaning the first level load.
    /// A count that is present but isn't an unsigned integer still fails the parse.
    /// </summary>
    public static readonly Config.Parser<InitGameSettings> parser = CfgReader.obj(r => new InitGameSettings(
      r.get("minimumSupportedAppVersion", Config.intParser), r.get("maximumSupportedAppVersion", Config.intParser),
      r.get("initLORVARELConfigAtNthLevelLoad", Config.uintParser, 1u),
      r.get("initLORVARELAdsAtNthLevelLoad", Config.uintParser, 1u)
    ));
  }

  public record AdvancedSettings(int numberOfRetries, Duration timeoutInSeconds, bool forceSsl) {
    /// <summary>
    /// All three fields are required. timeoutInSeconds is stored as a Duration read by the duration
    /// parser, not as a plain number of seconds.
    /// </summary>
    public static readonly Config.Parser<AdvancedSettings> parser = CfgReader.obj(r => new AdvancedSettings(
      r.get("numberOfRetries", Config.intParser), r.get("timeoutInSeconds", Config.durationParser),
      r.get("forceSsl", Config.boolParser)
    ));
  }

  /// <summary>Whether the tilt (accelerometer) controls are offered.</summary>
  public record TiltControlSettings(bool enabled) {
    /// <summary>Reads the `tilt` field of the edition's config.</summary>
    public static readonly Config.Parser<TiltControlSettings> parser = Config.configPathedParser(
      "tilt", CfgReader.obj(r => new TiltControlSettings(r.get("enabled", Config.boolParser)))
    );
  }
}
