/*
 * Parses config JSON under a timing scope, and keeps fetched configs on disk. Each config is
 * stored as a small JSON wrapper holding fetchUrl, reportUrl, version and the raw JSON text, with
 * one file name per version.
 */
using System;
using System.Text.Json.Nodes;
using com.beltelor.LORVARELLib.caching;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;

namespace com.beltelor.LORVARELGame.Configuration {
  public static class LORVARELConfigCreator {
    /// <summary>Parses the config's JSON with the parser; Left says why it could not.</summary>
    public static Either<string, A> apply<A>(ConfigJsonWithSource cfgSrc, Config.Parser<A> parser, ITiming timing) {
      // The timing scope covers only parsing.
      timing.openScope("parse json");
      var r = Config.parseJson(cfgSrc.json, parser);
      timing.closeScope();
      return r;
    }
  }

  /// <summary>Configs kept on disk, one blob per config and version.</summary>
  public static class LORVARELConfigCache {
    /// <summary>
    /// For example, CfgVer(1) gives "config-v1.json", because CfgVer prints as "v1".
    /// </summary>
    public static string cacheFileNameFor(CfgVer cfgVer) => $"config-{cfgVer}.json";

    public static Option<ConfigJsonWithSource> read(ICachedBlob<string> blob, ILog log) {
      foreach (var t in blob.read()) {
        // A failed read is logged and gives None.
        if (!t.isSuccess) {
          log.error($"Can't read cached config from {blob}: {t.exception.Message}");
          return F.none<ConfigJsonWithSource>();
        }
        try {
          // A missing field, a wrong type or an invalid URI throws here and lands in the catch,
          // which logs it; the method then returns None.
          var o = JsonNode.Parse(t.toOption.get).AsObject();
          return F.some(new ConfigJsonWithSource(
            new ConfigJsonWithSource.Urls(new Uri((string) o["fetchUrl"]), new Uri((string) o["reportUrl"])),
            new CfgVer((uint) o["version"]), (string) o["json"]
          ));
        }
        catch (Exception e) {
          log.error($"Cached config in {blob} is broken: {e.Message}");
        }
      }
      return F.none<ConfigJsonWithSource>();
    }

    public static void store(ICachedBlob<string> blob, ConfigJsonWithSource cfgSrc, ILog log) {
      // Writes the same four keys that read expects.
      var data = new JsonObject {
        ["fetchUrl"] = cfgSrc.urls.fetchUrl.ToString(),
        ["reportUrl"] = cfgSrc.urls.reportUrl.ToString(),
        ["version"] = cfgSrc.version.value,
        ["json"] = cfgSrc.json
      }.ToJsonString();
      var r = blob.store(data);
      // A failed store is only logged; the caller is not told.
      if (!r.isSuccess) log.error($"Can't cache config to {blob}: {r.exception.Message}");
      else if (log.isDebug()) log.debug($"Cached {cfgSrc} to {blob}");
    }
  }
}
