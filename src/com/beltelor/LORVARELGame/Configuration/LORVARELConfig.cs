/*
 * Reads the tlpgame section of the config JSON into typed fields, each through a pathed parser
 * whose failure is rethrown as ArgumentException, so a LORVARELConfig that gets constructed has
 * every field filled. Nested sections use the section path plus their key, so errors name the full
 * location. Geocode and noAdsSku come from the caller rather than the JSON.
 */
using System;
using System.Collections.Immutable;
using System.Text.Json.Nodes;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// The LORVAREL game config: its `tlpgame` section, e.g.
  /// {"tlpgame": {"adsEnabledWhen": "IfNotPurchased", "networkOrder": ["AdBuddiz", "OGury"],
  ///  "adBuddiz": {"publisherKey": "..."}, "ogury": {"eulaAtInit": false, "maxWaitForAdSeconds": 5}}}.
  /// Throws when the section can't be read.
  /// </summary>
  public class LORVARELConfig {
    /// <summary>
    /// The config shape version; fetchLORVARELGameCfg sends it as cfgVer.
    /// </summary>
    public static readonly CfgVer cfgVer = new CfgVer(1);

    public readonly AdsEnabledWhen adsEnabledWhen;
    /// <summary>The ad networks to run, in the order they are asked for ads.</summary>
    public readonly ImmutableArray<AdNetwork> networkOrder;
    public readonly AdBuddizCfg adBuddiz;
    public readonly OGuryCfg ogury;
    public readonly Option<GeocodeResult> geocode;
    /// <summary>The item whose purchase turns ads off.</summary>
    public readonly string noAdsSku;

    /// <summary>
    /// Accepts exactly "IfNotPurchased" or "Never", compared case-sensitively; any other string
    /// throws inside flatMapTry.
    /// </summary>
    static readonly Config.Parser<AdsEnabledWhen> adsEnabledWhenParser =
      Config.stringParser.flatMapTry((path, s) =>
        s == nameof(AdsEnabledWhen.IfNotPurchased) ? AdsEnabledWhen.IfNotPurchased.instance
        : s == nameof(AdsEnabledWhen.Never) ? (AdsEnabledWhen) AdsEnabledWhen.Never.instance
        : throw new ArgumentException($"unknown value '{s}'")
      );

    public LORVARELConfig(JsonObject cfg, Option<GeocodeResult> geocode, string noAdsSku, ITiming timing) {
      timing.openScope(nameof(LORVARELConfig));
      // Used both as the section's key in the root object and as the prefix of nested error paths.
      var path = LORVARELGameLoader.CONFIG_NAME_TLPGAME;
      // The root object is read with an empty path.
      var section = read(cfg, "", path, Config.configParser);
      adsEnabledWhen = read(section, path, "adsEnabledWhen", adsEnabledWhenParser);
      // Enum.Parse is case-sensitive here, so a misspelled network fails the whole config;
      // duplicates are kept.
      networkOrder = read(section, path, "networkOrder", Config.arrayParser(
        Config.stringParser.flatMapTry((_, s) => Enum.Parse<AdNetwork>(s))
      ));
      var adBuddizCfg = read(section, path, "adBuddiz", Config.configParser);
      // The nested path is path + ".adBuddiz", so a missing publisherKey is reported under that
      // section.
      adBuddiz = new AdBuddizCfg(read(adBuddizCfg, path + ".adBuddiz", "publisherKey", Config.stringParser));
      var oguryCfg = read(section, path, "ogury", Config.configParser);
      ogury = new OGuryCfg(
        read(oguryCfg, path + ".ogury", "eulaAtInit", Config.boolParser),
        read(oguryCfg, path + ".ogury", "maxWaitForAdSeconds", Config.durationParser)
      );
      this.geocode = geocode;
      this.noAdsSku = noAdsSku;
      timing.closeScope();
    }

    /// <summary>
    /// configPathedParser takes key from node; a Left message becomes the ArgumentException text.
    /// </summary>
    static A read<A>(JsonNode node, string path, string key, Config.Parser<A> parser) =>
      Config.configPathedParser(key, parser)(path, node).fold(e => throw new ArgumentException(e), a => a);

    public override string ToString() =>
      $"{nameof(LORVARELConfig)}[{nameof(adsEnabledWhen)}: {adsEnabledWhen}, " +
      $"{nameof(networkOrder)}: {string.Join(", ", networkOrder)}, {adBuddiz}, {ogury}, " +
      $"{nameof(geocode)}: {geocode}, {nameof(noAdsSku)}: {noAdsSku}]";
  }

  public class AdBuddizCfg {
    public readonly string publisherKey;
    public AdBuddizCfg(string publisherKey) { this.publisherKey = publisherKey; }
    public override string ToString() => $"{nameof(AdBuddizCfg)}[{nameof(publisherKey)}: {publisherKey}]";
  }

  public class OGuryCfg {
    public readonly bool eulaAtInit;
    /// <summary>How long a shown interstitial may take to be found.</summary>
    public readonly Duration maxWaitForAdSeconds;

    public OGuryCfg(bool eulaAtInit, Duration maxWaitForAdSeconds) {
      this.eulaAtInit = eulaAtInit;
      this.maxWaitForAdSeconds = maxWaitForAdSeconds;
    }

    public override string ToString() =>
      $"{nameof(OGuryCfg)}[{nameof(eulaAtInit)}: {eulaAtInit}, {nameof(maxWaitForAdSeconds)}: {maxWaitForAdSeconds}]";
  }
}
