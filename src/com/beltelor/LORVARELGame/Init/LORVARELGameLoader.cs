/*
 * Starts location lookup and remote config downloads early in loading, then waits for their
 * results and parses them into game configs. The full startFetchConfigs overload starts one shared
 * geocode future first and chains every immediate config fetch and the tlpgame config fetch onto
 * it, pairing each config with an optional cache blob. The returned StartFetchConfigsStageResult
 * is used in two steps: waitForGameCfgEnumerator runs as a coroutine until the fetches finish or a
 * time budget runs out, then parseConfigs reads whatever the futures hold at that moment. Missing
 * or failed fetches fall back to the cached copy and then to default configs.
 * ParseConfigsStageResult keeps the parsed results and builds the ads subsystem on top of the
 * delayed LORVARELConfig.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Services;
using Assets.Code.Configuration;
using com.beltelor.LORVARELLib.caching;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.Analytics;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Threads;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Config = com.beltelor.LORVARELLib.Configuration.Config;
using LORVARELCacheFilesystem = com.beltelor.LORVARELGame.Configuration.LORVARELConfigCache;
using WaitForSeconds = UnityEngine.WaitForSeconds;

namespace com.beltelor.LORVARELGame.Init
{
  public static class LORVARELGameLoader
  {
    public const string CONFIG_NAME_GAME = "game";
    public const string CONFIG_NAME_TLPGAME = "tlpgame";

    /// <summary>
    /// Timeout handed to the geocoder and config fetchers for their background requests; it is much
    /// longer than the foreground waits below.
    /// </summary>
    public static readonly Duration DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING =
      Duration.fromSeconds(120);
    /// <summary>
    /// Foreground waits for geocoding in fetchGeocode, picked by whether the geocode cache already
    /// held a result. The cached case is shorter because a timeout there can fall back to the
    /// cached geocode.
    /// </summary>
    public static readonly Duration DEFAULT_WAIT_FOR_GEOCODING_NOT_CACHED = Duration.fromSeconds(10);
    public static readonly Duration DEFAULT_WAIT_FOR_GEOCODING_CACHED = Duration.fromSeconds(3);
    public static readonly Duration DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED = Duration.fromSeconds(10);
    public static readonly Duration DEFAULT_WAIT_FOR_CONFIGS_CACHED = Duration.fromSeconds(3);

    /// <summary>
    /// Uses the production tlpgame URLs from ConfigUrls.
    /// </summary>
    public static StartFetchConfigsStageResult startFetchConfigs(
      ImmediateConfigsData<ImmediateConfigData> immediateConfigsData,
      LORVARELAnalytics analytics, ILog log
    ) {
      return startFetchConfigs(
        immediateConfigsData, ConfigUrls.PRODUCTION_URLS.lorvarelGame, analytics, log
      );
    }

    public static StartFetchConfigsStageResult startFetchConfigs(
      ImmediateConfigsData<ImmediateConfigData> immediateConfigsData,
      ImmutableArray<string> lorvarelGameUrls, LORVARELAnalytics analytics, ILog log
    ) {
      return startFetchConfigs(
        DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING,
        DEFAULT_WAIT_FOR_GEOCODING_CACHED,
        DEFAULT_WAIT_FOR_GEOCODING_NOT_CACHED,
        immediateConfigsData,
        lorvarelGameUrls, analytics,
        log
      );
    }

    /// <summary>
    /// When Parts.tlpgame_config is off, no-op geocoder and fetcher are used. The string cache is
    /// PersistentDataCache.stringInstance, and the geocode cache comes from LORVARELGeocoder.cache.
    /// </summary>
    public static StartFetchConfigsStageResult startFetchConfigs(
      Duration waitForBackgroundFetchForCaching, 
      Duration waitForGeocodingCached,
      Duration waitForGeocodingNotCached,
      ImmediateConfigsData<ImmediateConfigData> immediateConfigsData,
      ImmutableArray<string> lorvarelGameUrls,
      LORVARELAnalytics analytics,
      ILog log
    ) {
      return startFetchConfigs(
        waitForBackgroundFetchForCaching,
        waitForGeocodingCached,
        waitForGeocodingNotCached,
        immediateConfigsData,
        lorvarelGameUrls, analytics,
        PersistentDataCache.stringInstance,
        Parts.tlpgame_config ? (ITLPGeocoder) LORVARELGeocoder.instance : LORVARELGeocoderNoOp.instance,
        LORVARELGeocoder.cache.optToCachedBlob(),
        Parts.tlpgame_config ? (ITLPConfigFetcher) LORVARELConfigFetcher.instance : LORVARELConfigFetcherNoOp.instance,
        log
      );
    }

    /// <summary>
    /// When cacheOpt is None, no config gets a cache blob, so nothing is stored or recovered for
    /// configs; only the geocode cache is still used.
    /// </summary>
    public static StartFetchConfigsStageResult startFetchConfigs(
      Duration waitForBackgroundFetchForCaching, 
      Duration waitForGeocodingCached,
      Duration waitForGeocodingNotCached,
      ImmediateConfigsData<ImmediateConfigData> immediateConfigsData,
      ImmutableArray<string> lorvarelGameUrls,
      LORVARELAnalytics analytics,
      Option<ICache<string>> cacheOpt,
      ITLPGeocoder geocoder,
      ICachedBlob<GeocodeResult> geocoderCache,
      ITLPConfigFetcher cfgFetcher,
      ILog log, ITimeContext __timeContext = null
    ) {
      OnMainThread.init();
      var timeContext = TimeContext.orDefault(__timeContext);
      // The single geocode future is shared by all config fetches below. Each fetch waits on it,
      // so config requests start only once geocoding has finished or its foreground timeout (3s
      // cached, 10s not cached by default) has fired.
      var geocodeF = fetchGeocode(
        waitForBackgroundFetchForCaching, waitForGeocodingCached, waitForGeocodingNotCached,
        analytics, geocoder, geocoderCache, log, timeContext
      );
      // Each immediate config gets a blob named after the config name and its cfgVer, e.g. "game-"
      // followed by cacheFileNameFor(cfgVer), so a changed cfgVer reads a different blob.
      var immediateConfigs = immediateConfigsData.map(cfg => new StartFetchConfigsImmediateConfig(
        cfg.name,
        cacheOpt.map(c => c.blobFor($"{cfg.name}-{LORVARELCacheFilesystem.cacheFileNameFor(cfg.cfgVer)}")),
        fetchConfig(cfg.name, log, analytics, geocodeF, timeContext, _geocodeOpt => {
          var r = cfgFetcher.fetch(cfg.cfgVer, _geocodeOpt, waitForBackgroundFetchForCaching, cfg.urls);
          if (log.isDebug())
            log.debug(
              $"Fetching {cfg.name} configs for {cfg.cfgVer}, {_geocodeOpt}, " +
              $"timeout={waitForBackgroundFetchForCaching} from {cfg.urls.asString()}"
            );
          return r;
        })
      ));
      // The tlpgame config is fetched after geocoding like the others, but it is kept apart from
      // the immediate configs and gets no blob here.
      var lorvarelGameConfigF = fetchConfig(
        CONFIG_NAME_TLPGAME, log, analytics, geocodeF, timeContext, _geocodeOpt => 
          cfgFetcher.fetchLORVARELGameCfg(
            waitForBackgroundFetchForCaching, lorvarelGameUrls, _geocodeOpt
          )
      );
      // Cache blob for the tlpgame config JSON, keyed by LORVARELConfig.cfgVer; parseConfigs reads
      // and writes it when building LORVARELConfig.
      var lorvarelCfgCache = cacheOpt.map(c => 
        c.blobFor($"lorvarel-{LORVARELCacheFilesystem.cacheFileNameFor(LORVARELConfig.cfgVer)}")
      );

      return new StartFetchConfigsStageResult(
        geocoderCache, immediateConfigs, lorvarelCfgCache, geocodeF, lorvarelGameConfigF
      );
    }

    /// <summary>
    /// Chains a fetch onto the geocode future and reports its outcome. Analytics gets the report
    /// URL host and elapsed time on success, or None on failure; both outcomes are logged at info
    /// level.
    /// </summary>
    private static Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> fetchConfig(
      string name, ILog log, LORVARELAnalytics analytics, 
      Future<Option<GeocodeResult>> geocodeF, ITimeContext timeContext, 
      Fn<Option<GeocodeResult>, Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>>> fetch
    ) {
      return geocodeF.flatMap(geocodeOpt => {
        // Captured inside flatMap, so the reported time covers only the config request and
        // excludes the wait for geocoding.
        var startTime = timeContext.passedSinceStartup;
        var r = fetch(geocodeOpt);
        r.onComplete(e => {
          var time = timeContext.passedSinceStartup - startTime;
          analytics.report(
            new AE_Loader_ConfigFetchInBackground(
              name, e.rightValue.map(cfg => new AE_Loader_ConfigFetchInBackground.Data(
                cfg.urls.reportUrl.Host, time
              )))
          );
          e.voidFold(
            fail => {
              if (log.isInfo()) log.info($"Config {name} fetch failed in {time}: {fail}");
            }, 
            cfg => {
              if (log.isInfo()) log.info($"Config {name} fetch completed in {time}");
            }
          );
        });
        return r;
      });
    }

    /// <summary>
    /// Pairs one immediate config's name with its optional cache blob and its in-flight fetch.
    /// </summary>
    public struct StartFetchConfigsImmediateConfig {
      public readonly string name;
      public readonly Option<ICachedBlob<string>> cache;
      public readonly Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> future;

      public StartFetchConfigsImmediateConfig(
        string name, Option<ICachedBlob<string>> cache, 
        Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> future
      ) {
        this.name = name;
        this.cache = cache;
        this.future = future;
      }

      /// <summary>
      /// False when there is no blob as well as when the blob holds nothing.
      /// </summary>
      public bool cached => cache.exists(a => a.cached);
    }

    public struct StartFetchConfigsStageResult {
      /// <summary>
      /// Maps "is this already cached" to how long loading may wait for it.
      /// </summary>
      public delegate Duration ConfigFetchMaxTime(bool isCached);

      public readonly ICachedBlob<GeocodeResult> geocoderCache;
      public readonly ImmediateConfigsData<StartFetchConfigsImmediateConfig> immediateCfgsData;
      public readonly Option<ICachedBlob<string>> lorvarelCfgCache;
      public readonly Future<Option<GeocodeResult>> geocodeF;
      public readonly Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> lorvarelGameConfigJsonF;
      
      public StartFetchConfigsStageResult(
        ICachedBlob<GeocodeResult> geocoderCache, 
        ImmediateConfigsData<StartFetchConfigsImmediateConfig> immediateCfgsData, 
        Option<ICachedBlob<string>> lorvarelCfgCache, 
        Future<Option<GeocodeResult>> geocodeF, 
        Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> lorvarelGameConfigJsonF
      ) {
        this.geocoderCache = geocoderCache;
        this.immediateCfgsData = immediateCfgsData;
        this.lorvarelCfgCache = lorvarelCfgCache;
        this.geocodeF = geocodeF;
        this.lorvarelGameConfigJsonF = lorvarelGameConfigJsonF;
      }

      /// <summary>
      /// Coroutine that yields until every immediate config has completed or the time budget since
      /// startRealtime is spent. It stops at once if Parts.tlpgame_config is off, or if there are
      /// no immediate configs, because the max of an empty set is None.
      /// </summary>
      public IEnumerator waitForGameCfgEnumerator(
        Duration startRealtime, ConfigFetchMaxTime configFetchMaxTime, LORVARELAnalytics analytics, ILog log,
        ITimeContext timeContext = null
      ) {
        timeContext = TimeContext.orDefault(timeContext);
        if (!Parts.tlpgame_config) yield break;

        var self = this;
        // Budget per config is the geocode wait plus the config wait, and the largest one is used.
        // Example: if the delegate gives 3s for cached and 10s for not cached, a cached geocode
        // with one uncached config (3+10=13s) and one cached config (3+3=6s) yields 13s.
        var maxWaitForTimeSpanOpt = 
          immediateCfgsData.map(cfg => configFetchMaxTime(self.geocoderCache.cached) + configFetchMaxTime(cfg.cached))
          .max(Duration.comparable);
        if (maxWaitForTimeSpanOpt.isEmpty) yield break;
        var maxWaitForTimeSpan = maxWaitForTimeSpanOpt.@get;

        // Tests only completion, so a failed fetch counts as done and does not extend the wait.
        Fn<bool> someConfigsNotFetched = () => self.immediateCfgsData.Any(a => a.future.value.isEmpty);
        
        // Polls every 0.2 seconds, reusing one WaitForSeconds instance.
        const float waitInterval = 0.2f;
        var waitInstruction = new WaitForSeconds(waitInterval);
        while (
          someConfigsNotFetched() 
          && timeContext.passedSinceStartup - startRealtime <= maxWaitForTimeSpan
        ) yield return waitInstruction;
        
        // Runs after the loop whether it ended by completion or by timeout, so incomplete configs
        // are reported as not loaded.
        foreach (var cfg in immediateCfgsData) reportConfigState(cfg.name, cfg.future, cfg.cached, log, analytics);
      }

      /// <summary>
      /// Call after waitForGameCfgEnumerator: the fetch futures are read as they stand at this
      /// moment, and configs still in flight are taken from cache or defaults. By default the
      /// common game config is parsed from the "game" path.
      /// </summary>
      public IParseConfigsStageResult<GameCfg> parseConfigs<GameCfg>(
        string noAdsSku, 
        Config.Parser<GameCfg> gameCfgParser, GameCfg defaultGameCfg,
        LORVARELAnalytics analytics,
        ILog log, ITiming timing = null, Config.Parser<GameConfigCommon> gccParser = null
      ) {
        timing = timing ?? TimingNoOp.instance;
        timing = timing.ifLogLevel(Log.Level.INFO, log);
        gccParser = gccParser ??
                    Config.configPathedParser(CONFIG_NAME_GAME, GameConfigCommon.parser);

        // This is the geocode value at the moment of parsing. If the future has not completed, it
        // is None and LORVARELConfig is built without location.
        var geocodeOpt = geocodeF.value.flatten();

        var self = this;

        // The delayed LORVARELConfig subsystem is built on the tlpgame config future with its
        // error dropped. The first lambda can supply a source read from the lorvarel cache blob,
        // and the second parses a source and caches it.
        var lorvarelCfgSubsystem = 
          lorvarelGameConfigJsonF.dropError()
          .a(
            () => self.lorvarelCfgCache.flatMap(blob => LORVARELCacheFilesystem.read(blob, log)), 
            cfgSrc => {
              timing.openScope("LORVARELConfig");
              // Read before parseAndCacheConfig stores the source, so the analytics event says
              // whether a cache existed before this parse.
              var cacheExisted = self.lorvarelCfgCache.exists(a => a.cached);
              var cfgOpt =
                parseAndCacheConfig(
                  cfgSrc,
                  Config.configParser.flatMapTry(
                    (path, cfg) => new LORVARELConfig(cfg, geocodeOpt, noAdsSku, timing)
                  ), self.lorvarelCfgCache, log, timing
                );
              analytics.report(new AE_Loader_InitCfg_LORVARELGame(cacheExisted));
              GC.Collect();
              timing.closeScope();
              return cfgOpt;
            },
            "LORVARELConfig", log
          );

        // For each immediate config, use the fetched source when the fetch succeeded; otherwise
        // try that config's cache blob. The blob is kept alongside so a successful parse can store
        // the source back.
        var immediate_configs = immediateCfgsData.map(cfg => F.t(
          getOrTryRecoverFromCache(cfg.future.value, cfg.cache, log), cfg.cache
        ));
        
        // Common game config falls back to DefaultGameConfigs.common and the game config to the
        // caller's defaultGameCfg. A source recovered from cache is written back to the same blob
        // when it parses.
        var immediateConfigs = new ImmediateConfigs<GameCfg>(
          parse(
            immediate_configs.gameCommon._1, immediate_configs.gameCommon._2,
            gccParser, DefaultGameConfigs.common, log, timing
          ),
          parse(
            immediate_configs.game._1, immediate_configs.game._2, gameCfgParser, defaultGameCfg,
            log, timing
          )
        );

        return new ParseConfigsStageResult<GameCfg>(lorvarelCfgSubsystem, immediateConfigs, geocodeOpt);
      }

      /// <summary>
      /// A missing source and a source that fails to parse both give defaultValue.
      /// </summary>
      private static A parse<A>(
        Option<ConfigJsonWithSource> cfgSrcOpt, Option<ICachedBlob<string>> cacheOpt,
        Config.Parser<A> parser, A defaultValue,
        ILog log, ITiming timing
      ) {
        return cfgSrcOpt
          .flatMap(cfgSrc => parseAndCacheConfig(cfgSrc, parser, cacheOpt, log, timing))
          .getOrElse(defaultValue);
      }

      /// <summary>
      /// Status is "not loaded" while the future is pending, "error: …" for a failed fetch, and
      /// "loaded" otherwise. Analytics gets the raw future value together with whether a cache
      /// existed.
      /// </summary>
      private static void reportConfigState(
        string name, 
        Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> configF, bool hasCached,
        ILog log, LORVARELAnalytics analytics
      ) {
        analytics.report(
          new AE_Loader_ReportConfigState(name, configF.value, hasCached)
        );
        if (log.isInfo()) {
          var cfgStatus =
            configF.value.fold("not loaded", e => e.fold(
              err => $"error: {err}", _ => "loaded"
            ));
          log.info($"Config {name}: {cfgStatus}");
        }
      }

      /// <summary>
      /// Errors are logged with the report URL and version, and only the successful value is
      /// returned. Verbose logging also prints the parsed value; debug logging notes only that it
      /// was read.
      /// </summary>
      private static Option<A> parseConfig<A>(
        ConfigJsonWithSource cfgSrc, Config.Parser<A> parser, ILog log, ITiming timing
      ) {
        var cfgET = LORVARELConfigCreator.apply(cfgSrc, parser, timing);
        foreach (var error in cfgET.leftValue) log.error(
          $"Error while reading config from {cfgSrc.urls.reportUrl} {cfgSrc.version}: {error}"
        );
        var cfg = cfgET.rightValue;
        foreach (var v in cfg)
        {
          if (log.isVerbose()) log.verbose(
            $"Config {typeof(A)} {cfgSrc.version} from {cfgSrc.urls.fetchUrl} read: {v}"
          );
          else if (log.isDebug()) log.debug(
            $"Config {typeof(A)} {cfgSrc.version} from {cfgSrc.urls.fetchUrl} read"
          );
        }
        return cfg;
      }

      /// <summary>
      /// The source is stored only after a successful parse, so a malformed config never overwrites
      /// a cached copy. When there is no blob, nothing is stored.
      /// </summary>
      private static Option<A> parseAndCacheConfig<A>(
        ConfigJsonWithSource cfgSrc, Config.Parser<A> parser, Option<ICachedBlob<string>> cacheBlobOpt,
        ILog log, ITiming timing
      ) {
        timing.openScope("parse cfg");
        var cfgOpt = parseConfig(cfgSrc, parser, log, timing);
        timing.closeScope();
        timing.openScope("cache cfg");
        if (cfgOpt.isDefined) foreach (var cacheBlob in cacheBlobOpt) 
          LORVARELCacheFilesystem.store(cacheBlob, cfgSrc, log);
        else if (log.isDebug()) log.debug(
          $"Not caching to {cacheBlobOpt}, because config couldn't be parsed."
        );
        timing.closeScope();
        return cfgOpt;
      }

      /// <summary>
      /// A successful fetch wins. A pending or failed fetch falls back to reading the blob, and
      /// that read's result is returned even if it is None. With no blob the result is None.
      /// </summary>
      private static Option<ConfigJsonWithSource> getOrTryRecoverFromCache(
        Option<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> configOpt,
        Option<ICachedBlob<string>> cachedBlobOpt, ILog log
      ) {
        foreach (var config_or_error in configOpt) foreach (var config in config_or_error.rightValue) 
          return config.some();

        foreach (var cached_blob in cachedBlobOpt) return LORVARELCacheFilesystem.read(cached_blob, log);
        return Option<ConfigJsonWithSource>.None;
      }
    }

    /// <summary>
    /// Races two geocode sources: the Android country code and the geocoding service. The first to
    /// finish is stored in the cache, and the returned future waits only a short foreground time
    /// before falling back to the last cached geocode.
    /// </summary>
    private static Future<Option<GeocodeResult>> fetchGeocode(
       Duration waitForBackgroundFetchForCaching, Duration waitForCached, Duration waitForNotCached,
       LORVARELAnalytics analytics, 
       ITLPGeocoder geocoder,
       ICachedBlob<GeocodeResult> cache,
       ILog log, ITimeContext timeContext
    ) {
      var fetchStartTime = timeContext.passedSinceStartup;
      var geocodeServiceBackgroundF = geocoder.fetch(waitForBackgroundFetchForCaching, log);
      geocodeServiceBackgroundF.onComplete(e => {
        var time = timeContext.passedSinceStartup - fetchStartTime;
        analytics.report(
          new AE_Loader_GeocodingInBackground(e.rightValue.map(
            withUrl => new AE_Loader_GeocodingInBackground.Data(withUrl.url, time)
          ))
        );
        e.voidFold(
          err => {
            if (log.isInfo()) log.info($"Geocoding failed in {time}: {err}");
          },
          withUrl => {
            if (log.isInfo()) log.info($"Geocoding succeeded in {time}: {withUrl}");
          }
        );
      });

      // Only successful service responses are turned into a GeocodeResult here; failures have
      // already been logged and reported above.
      var geocodeServiceF = geocodeServiceBackgroundF.flatMap(e =>
        e.rightValue.map(withUrl => withUrl.value.toGeocodeResult).toFuture()
      );

      // The Android result takes its zip code from the service response as a future, so it can win
      // the race without waiting for the service.
      var androidF = geocoder.androidCountryCode.map(code => new GeocodeResult(
        GeocodeResult.Source.Android, code, geocodeServiceBackgroundF.flatMap(e =>
          e.rightValue.flatMap(_ => _.value.zipCode).toFuture()
        )
      ));

      // Read before the new result is stored, so the timeout choice and the analytics flag reflect
      // the cache left by earlier runs.
      var cached = cache.cached;
      var geocodeBackgroundF = Future.firstOf(new[] {androidF, geocodeServiceF});
      geocodeBackgroundF.onComplete(r => {
        // Stores the background winner even when it arrives after the foreground timeout, so a
        // later launch can use it.
        cache.store(r);
        analytics.report(new AE_Loader_GeocodeCacheUpdate(r));
        if (log.isDebug()) log.debug($"Background geocoding successful: {r}");
      });

      // With a cached geocode the foreground future gives up after waitForCached (3s by default).
      // A timeout yields a Left holding the elapsed duration, which is logged; the result then
      // comes from the cache.
      var geocodeF = geocodeBackgroundF.timeout(cached ? waitForCached : waitForNotCached, timeContext)
        .map(e => {
          analytics.report(
            new AE_Loader_GeocodingInForeground(cached, e.rightValue.map(
              r => timeContext.passedSinceStartup - fetchStartTime
            ))
          );
          // Deferred so the cache is read only when the log line or the fallback actually needs
          // it.
          var cachedOpt = F.lazy(() => cache.read().flatMap(a => a.toOption));
          foreach (var d in e.leftValue) {
            if (log.isInfo()) log.info(
              $"Wait for geocoding result expired after {d}, using last value " +
              $"from cache: {cachedOpt.@get}"
            );
          }
          // Prefers the fresh result and falls back to the cached geocode, which may itself be
          // None.
          return e.rightValue || cachedOpt.@get;
        });

      // Shows each stage of the geocode pipeline on the debug console so stuck or failed futures
      // can be inspected.
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor("Loader Geocoding");
        registrar.register("cache", () => cache);
        registrar.register("geocodeServiceBackgroundF", () => geocodeServiceBackgroundF.ToString());
        registrar.register("androidF", () => androidF.ToString());
        registrar.register("geocodeServiceF", () => geocodeServiceF.ToString());
        registrar.register("geocodeBackgroundF", () => geocodeBackgroundF.ToString());
        registrar.register("geocodeF", () => geocodeF.ToString());
      };

      return geocodeF;
    }

    public interface IParseConfigsStageResult<GameCfg> {
      IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }
      ImmediateConfigs<GameCfg> immediateConfigs { get; }
      Option<GeocodeResult> geocodeOpt { get; }
      IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(LORVARELGame tlpgame, Option<ITiming> timing, Option<LORVARELAds> editorLORVARELAds, ILog log);
    }

    /// <summary>
    /// Holds the parse stage output and registers the LORVARELConfig subsystem on the debug console
    /// when it is constructed.
    /// </summary>
    public class ParseConfigsStageResult<GameCfg> : IParseConfigsStageResult<GameCfg> {
      public IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }
      public ImmediateConfigs<GameCfg> immediateConfigs { get; }
      public Option<GeocodeResult> geocodeOpt { get; }

      public ParseConfigsStageResult(
        IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem, 
        ImmediateConfigs<GameCfg> immediateConfigs, 
        Option<GeocodeResult> geocodeOpt
      ) {
        this.lorvarelCfgSubsystem = lorvarelCfgSubsystem;
        this.immediateConfigs = immediateConfigs;
        this.geocodeOpt = geocodeOpt;
        registerSubsystemToDConsole("lorvarelCfgSubsystem", lorvarelCfgSubsystem);
      }

      private void registerSubsystemToDConsole<A>(
        string name, IDelayedInitSubsystem<A> subsystem
      ) {
        DConsole.instance.onShow += dc => {
          var registrar = dc.registrarFor(name);
          registrar.register("current", () => subsystem.future.value);
          // Lets a developer trigger the subsystem's initialization by hand from the console.
          registrar.register("try init", subsystem.tryInit);
        };
      }

      public IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame tlpgame, Option<ITiming> timing, Option<LORVARELAds> editorLORVARELAds, ILog log
      ) {
        // With ads disabled, an unfulfilled future means the ads subsystem never initializes. It
        // only becomes ready after LORVARELConfig has loaded.
        var lorvarelAdsSubsystem = 
          (Parts.tlpgame_ads ? lorvarelCfgSubsystem.future : Future<LORVARELConfig>.unfulfilled).a(
            () => F.none<LORVARELConfig>(), cfg => {
              // Ads are initialized from the loaded LORVARELConfig, using the game's analytics and
              // iab, and the editor ads instance when one is given.
              var r = LORVARELAdsInitializer.initialize(
                cfg, tlpgame.analytics, tlpgame.iab, timing, editorLORVARELAds
              ).some();
              GC.Collect();
              return r;
            }, "tlpads", log
          );
        // Registered here, not in the constructor, because the ads subsystem exists only once
        // initLORVARELAds has been called.
        registerSubsystemToDConsole("lorvarelAdsSubsystem", lorvarelAdsSubsystem);
        return lorvarelAdsSubsystem;
      }
    }
  }
}
