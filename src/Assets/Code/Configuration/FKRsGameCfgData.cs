/*
 * Declares the FKR edition's settings as records, each with a static parser built by CfgReader.obj
 * that reads named JSON fields and passes them to the constructor. FKRsGameCfgData's parser reads
 * four nested objects, each through its own record's parser, so a missing or malformed required
 * field anywhere fails the whole parse. Fields read with a fallback get it when absent, and
 * CoinsSettings then swaps null or default values for built-in ones in its properties.
 */
using System.Collections.Immutable;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Configuration {
  /// <summary>The FKR edition's settings, apart from tilt.</summary>
  public record FKRsGameCfgData(
    CarSelectCfg carSelectCfg, GeneralGameSettingsKids generalKids, CoinsSettings coins,
    LevelFinishRewards levelFinishSettings
  ) {
    /// <summary>
    /// Each nested parser runs on its key's object, and two keys differ from the parameter names:
    /// generalKids and levelFinish.
    /// </summary>
    public static readonly Config.Parser<FKRsGameCfgData> parser = CfgReader.obj(r => new FKRsGameCfgData(
      r.get("carSelect", CarSelectCfg.parser), r.get("generalKids", GeneralGameSettingsKids.parser),
      r.get("coins", CoinsSettings.parser), r.get("levelFinish", LevelFinishRewards.parser)
    ));
  }

  /// <summary>The car select grid: car boxes, car sizes and columns.</summary>
  public record CarSelectCfg(
    bool useBoxes, float carOffsetFromTopOfBox, float carSizeAt1080x1920, float carSizeCarSelect,
    int boxSizeX, int boxSizeY, int columns
  ) {
    /// <summary>
    /// All seven fields are required, since none is read with a fallback.
    /// </summary>
    public static readonly Config.Parser<CarSelectCfg> parser = CfgReader.obj(r => new CarSelectCfg(
      r.get("useBoxes", Config.boolParser), r.get("carOffsetFromTopOfBox", Config.floatParser),
      r.get("carSizeAt1080x1920", Config.floatParser), r.get("carSizeCarSelect", Config.floatParser),
      r.get("boxSizeX", Config.intParser), r.get("boxSizeY", Config.intParser), r.get("columns", Config.intParser)
    ));
  }

  /// <summary>worldUnlockDuration: seconds a world stays open after a watched video.</summary>
  public record GeneralGameSettingsKids(int consequentialCarSelect, bool useVideoAds, int worldUnlockDuration = 3600) {
    /// <summary>
    /// Only worldUnlockDuration is optional; when it is absent it becomes 3600, the same as the
    /// constructor default.
    /// </summary>
    public static readonly Config.Parser<GeneralGameSettingsKids> parser = CfgReader.obj(r => new GeneralGameSettingsKids(
      r.get("consequentialCarSelect", Config.intParser), r.get("useVideoAds", Config.boolParser),
      r.get("worldUnlockDuration", Config.intParser, 3600)
    ));
  }

  /// <summary>
  /// levelCoins: coins won per level; lastLevelWonCoin: for winning a world's last level;
  /// doubleCoinsScreens: where coins are doubled; lottery: the loot box.
  /// </summary>
  public record CoinsSettings(
    CoinsSettings.Lottery levelCoins, int lastLevelWonCoin, ImmutableArray<ScreensEnum> doubleCoinsScreens,
    CoinsSettings.Lottery lottery = null, int worldCoinPrice = 3000, ImmutableArray<ScreensEnum> screensToShowBuyBox = default
  ) {
    /// <summary>
    /// This property shadows the positional one, so a null lottery, as read when the field is
    /// absent, becomes a draw of 100 to 1000 coins with boxPrice 1000 and carChance 0.3.
    /// </summary>
    public Lottery lottery { get; } = lottery ?? new Lottery(minValue: 100, maxValue: 1000);
    /// <summary>
    /// An absent list arrives as default (IsDefault true) and becomes Start, CarSelect and
    /// LevelSelect; an empty array from config is not default and stays empty.
    /// </summary>
    public ImmutableArray<ScreensEnum> screensToShowBuyBox { get; } = screensToShowBuyBox.IsDefault
      ? ImmutableArray.Create(ScreensEnum.Start, ScreensEnum.CarSelect, ScreensEnum.LevelSelect)
      : screensToShowBuyBox;

    /// <summary>
    /// The null and default fallbacks let the property initialisers above supply the real defaults.
    /// </summary>
    public static readonly Config.Parser<CoinsSettings> parser = CfgReader.obj(r => new CoinsSettings(
      r.get("levelCoins", Lottery.parser), r.get("lastLevelWonCoin", Config.intParser),
      r.get("doubleCoinsScreens", CfgReader.enumsParser<ScreensEnum>()), r.get("lottery", Lottery.parser, null),
      r.get("worldCoinPrice", Config.intParser, 3000),
      r.get("screensToShowBuyBox", CfgReader.enumsParser<ScreensEnum>(), default)
    ));

    /// <summary>
    /// A draw of coins between minValue and maxValue. As the loot box it costs boxPrice coins and
    /// holds a locked car with carChance, else coins.
    /// </summary>
    public record Lottery(int minValue, int maxValue, int boxPrice = 1000, float carChance = 0.3f) {
      /// <summary>
      /// minValue and maxValue are required; boxPrice and carChance fall back to 1000 and 0.3.
      /// </summary>
      public static readonly Config.Parser<Lottery> parser = CfgReader.obj(r => new Lottery(
        r.get("minValue", Config.intParser), r.get("maxValue", Config.intParser),
        r.get("boxPrice", Config.intParser, 1000), r.get("carChance", Config.floatParser, 0.3f)
      ));
    }
  }

  public record LevelFinishRewards(
    float gearChance, ImmutableArray<uint> progressLevels, float progressLevelReward, FRange colorOverlayRange
  ) {
    /// <summary>
    /// colorOverlayRange has no object of its own in config; it is built from the flat fields
    /// colorOverlayFrom and colorOverlayTo, and all fields here are required.
    /// </summary>
    public static readonly Config.Parser<LevelFinishRewards> parser = CfgReader.obj(r => new LevelFinishRewards(
      r.get("gearChance", Config.floatParser), r.get("progressLevels", Config.arrayParser(Config.uintParser)),
      r.get("progressLevelReward", Config.floatParser),
      new FRange(r.get("colorOverlayFrom", Config.floatParser), r.get("colorOverlayTo", Config.floatParser))
    ));
  }
}
