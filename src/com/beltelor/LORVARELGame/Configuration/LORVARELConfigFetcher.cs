/*
 * Fetches a config from a list of URLs one at a time and stops at the first successful answer,
 * collecting each failing URL's error into a Failure. One stopwatch started in fetch is shared by
 * all attempts, so each URL gets only what is left of the timeout. The no-op fetcher fails at once
 * with a fixed Failure.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  public interface ITLPConfigFetcher {
    /// <summary>Fetches the config of the version for the location, from the URLs in order.</summary>
    Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> fetch(
      CfgVer cfgVer, Option<GeocodeResult> geocode, Duration timeout, ImmutableArray<string> urls
    );
    Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> fetchLORVARELGameCfg(
      Duration timeout, ImmutableArray<string> urls, Option<GeocodeResult> geocode
    );
  }

  /// <summary>
  /// GETs the config from each URL in turn until one answers, all within the timeout. The request
  /// carries the config version and the location: url?cfgVer=4&amp;country=LT&amp;zip=01100.
  /// </summary>
  public class LORVARELConfigFetcher : ITLPConfigFetcher {
    public static readonly LORVARELConfigFetcher instance = new LORVARELConfigFetcher();

    /// <summary>Why no URL gave the config: what each one answered.</summary>
    public class Failure {
      public readonly ImmutableArray<string> errors;
      public Failure(ImmutableArray<string> errors) { this.errors = errors; }
      /// <summary>
      /// The error list is empty only when there were no URLs.
      /// </summary>
      public override string ToString() =>
        errors.IsEmpty ? "no URLs to fetch from" : string.Join("; ", errors);
    }

    public Future<Either<Failure, ConfigJsonWithSource>> fetch(
      CfgVer cfgVer, Option<GeocodeResult> geocode, Duration timeout, ImmutableArray<string> urls
    ) {
      // For example, version 4 with country LT and zip 01100 gives
      // "?cfgVer=4&country=LT&zip=01100"; zip is left out when there is none, and everything after
      // cfgVer is left out when geocode is None.
      var query = $"?cfgVer={cfgVer.value}";
      foreach (var g in geocode) {
        query += $"&country={Uri.EscapeDataString(g.countryCode)}";
        foreach (var zip in g.zipCode.value) query += $"&zip={Uri.EscapeDataString(zip)}";
      }
      // Time spent on earlier URLs counts against the timeout from this point on.
      return fetchFrom(urls, 0, query, cfgVer, Stopwatch.StartNew(), timeout, ImmutableArray<string>.Empty);
    }

    public Future<Either<Failure, ConfigJsonWithSource>> fetchLORVARELGameCfg(
      Duration timeout, ImmutableArray<string> urls, Option<GeocodeResult> geocode
    ) => fetch(LORVARELConfig.cfgVer, geocode, timeout, urls);

    static Future<Either<Failure, ConfigJsonWithSource>> fetchFrom(
      ImmutableArray<string> urls, int idx, string query, CfgVer cfgVer, Stopwatch started, Duration timeout,
      ImmutableArray<string> errors
    ) {
      // Past the last URL it returns Left with every collected error.
      if (idx >= urls.Length) return Future.successful(Either<Failure, ConfigJsonWithSource>.Left(new Failure(errors)));
      // For example, with a 5 s timeout and 3.2 s elapsed, this URL gets 1.8 s.
      var left = timeout - new Duration((int) started.ElapsedMilliseconds);
      // Once the time is used up, the remaining URLs are not tried.
      if (left <= Duration.zero) return Future.successful(Either<Failure, ConfigJsonWithSource>.Left(
        new Failure(errors.Add($"timed out after {timeout} before {urls[idx]}"))
      ));
      Uri reportUrl, fetchUrl;
      try {
        reportUrl = new Uri(urls[idx]);
        // A URL that already has a query gets "&" instead of "?", so "a?x=1" becomes
        // "a?x=1&cfgVer=4".
        fetchUrl = new Uri(urls[idx] + (reportUrl.Query == "" ? query : "&" + query.Substring(1)));
      }
      catch (UriFormatException e) {
        // An invalid URL records its error and moves on to the next one.
        return fetchFrom(urls, idx + 1, query, cfgVer, started, timeout, errors.Add($"{urls[idx]}: {e.Message}"));
      }
      // A failed GET goes to the next URL. A successful body is wrapped with both URLs and is not
      // validated here.
      return HttpGet.get(fetchUrl, left).flatMap(e => e.fold(
        err => fetchFrom(urls, idx + 1, query, cfgVer, started, timeout, errors.Add($"{reportUrl}: {err}")),
        json => Future.successful(Either<Failure, ConfigJsonWithSource>.Right(
          new ConfigJsonWithSource(new ConfigJsonWithSource.Urls(fetchUrl, reportUrl), cfgVer, json)
        ))
      ));
    }
  }

  /// <summary>Fetches nothing: every fetch fails at once.</summary>
  public class LORVARELConfigFetcherNoOp : ITLPConfigFetcher {
    public static readonly LORVARELConfigFetcherNoOp instance = new LORVARELConfigFetcherNoOp();
    /// <summary>
    /// A single shared Failure is returned for every fetch.
    /// </summary>
    static readonly LORVARELConfigFetcher.Failure disabled = new LORVARELConfigFetcher.Failure(ImmutableArray.Create("config fetching is off"));

    public Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> fetch(
      CfgVer cfgVer, Option<GeocodeResult> geocode, Duration timeout, ImmutableArray<string> urls
    ) => Future.successful(Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>.Left(disabled));

    public Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> fetchLORVARELGameCfg(
      Duration timeout, ImmutableArray<string> urls, Option<GeocodeResult> geocode
    ) => fetch(LORVARELConfig.cfgVer, geocode, timeout, urls);
  }
}
