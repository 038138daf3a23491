/*
 * Works out where the player is, as a country code and perhaps a zip code, from a geocoding
 * service's JSON, the Android locale or a cache on disk. LORVARELGeocoder.fetch reads the
 * service's answer into a GeocoderResponse, kept with the URL it came from, and toGeocodeResult
 * turns that into a GeocodeResult whose zip code is a future. The cache writes results with toJson
 * and reads them back through GeocoderResponse.fromJson. LORVARELGeocoderNoOp knows nothing: its
 * fetch fails at once and its country code never arrives.
 */
using System;
using System.Text.Json.Nodes;
using com.beltelor.LORVARELLib.caching;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Services {
  /// <summary>Where the player is: a country code and, if known, a zip code.</summary>
  public class GeocodeResult {
    /// <summary>
    /// Only the source is not written by toJson, so a result read back from the cache is always
    /// marked Cache, whatever it first came from.
    /// </summary>
    public enum Source { Android, Service, Cache }

    public readonly Source source;
    public readonly string countryCode;
    /// <summary>Completes when a zip code becomes known.</summary>
    public readonly Future<string> zipCode;

    public GeocodeResult(Source source, string countryCode, Future<string> zipCode) {
      this.source = source;
      this.countryCode = countryCode;
      this.zipCode = zipCode;
    }

    public string toJson() {
      var o = new JsonObject { ["countryCode"] = countryCode };
      // zipCode.value stays empty until the future completes, so a zip code that was still unknown
      // when the result was saved is left out of the JSON.
      foreach (var zip in zipCode.value) o["zipCode"] = zip;
      return o.ToJsonString();
    }

    /// <summary>A result stored with toJson; its source is the cache.</summary>
    public static GeocodeResult fromJson(string json) => GeocoderResponse.fromJson(json, Source.Cache).toGeocodeResult;

    public override string ToString() =>
      $"{nameof(GeocodeResult)}[{source}, {countryCode}, zip: {zipCode.value.getOrElse("?")}]";
  }

  /// <summary>What the geocoding service answered.</summary>
  public class GeocoderResponse {
    public readonly Option<string> zipCode;
    readonly GeocodeResult.Source source;
    readonly string countryCode;

    GeocoderResponse(GeocodeResult.Source source, string countryCode, Option<string> zipCode) {
      this.source = source;
      this.countryCode = countryCode;
      this.zipCode = zipCode;
    }

    /// <summary>Reads {"countryCode": "LT", "zipCode": "01100"}; zipCode may be left out.</summary>
    public static GeocoderResponse fromJson(string json, GeocodeResult.Source source) {
      // Parse throws on malformed JSON, and AsObject throws when the root is not an object; fetch
      // catches these and returns a Left, while fromJson itself passes them on.
      var o = JsonNode.Parse(json).AsObject();
      // Casting a missing property gives null, which the check below rejects; a countryCode that
      // is not a JSON string throws from the cast instead.
      var country = (string) o["countryCode"];
      if (string.IsNullOrEmpty(country)) throw new FormatException($"no countryCode in {json}");
      return new GeocoderResponse(source, country, F.opt((string) o["zipCode"]));
    }

    public GeocodeResult toGeocodeResult => new GeocodeResult(source, countryCode, zipCode.toFuture());
    public override string ToString() => $"{nameof(GeocoderResponse)}[{countryCode}, zip: {zipCode}]";
  }

  public struct WithUrl<A> {
    public readonly string url;
    public readonly A value;
    public WithUrl(string url, A value) { this.url = url; this.value = value; }
    public override string ToString() => $"{value} from {url}";
  }

  public interface ITLPGeocoder {
    /// <summary>Asks the geocoding service, giving up after the timeout.</summary>
    Future<Either<string, WithUrl<GeocoderResponse>>> fetch(Duration timeout, ILog log);
    /// <summary>The device's country code; never completes if the device has none.</summary>
    Future<string> androidCountryCode { get; }
  }

  public class LORVARELGeocoder : ITLPGeocoder {
    public static readonly LORVARELGeocoder instance = new LORVARELGeocoder();
    /// <summary>The last result, kept on disk.</summary>
    public static readonly Option<ICachedBlob<GeocodeResult>> cache = PersistentDataCache.stringInstance.map(
      c => c.blobFor("geocode.json").bimap(GeocodeResult.fromJson, r => r.toJson())
    );
    /// <summary>The geocoding service; empty: none, so only the device's country code is known.</summary>
    public static string serviceUrl = "";

    public Future<Either<string, WithUrl<GeocoderResponse>>> fetch(Duration timeout, ILog log) {
      // The URL is read once, so the URL that is requested and the one given in the result or
      // error stay the same even if serviceUrl changes during the request.
      var url = serviceUrl;
      if (string.IsNullOrEmpty(url))
        return Future.successful(Either<string, WithUrl<GeocoderResponse>>.Left("no geocoding service set"));
      if (log.isDebug()) log.debug($"Geocoding from {url}, timeout={timeout}");
      // Only a successful HTTP body is parsed, and an HTTP Left passes through flatMap unchanged.
      // A parse exception becomes a Left that names the URL, so a bad answer gives an error value
      // instead of an exception.
      return HttpGet.get(new Uri(url), timeout).map(e => e.flatMap(json => {
        try {
          return Either<string, WithUrl<GeocoderResponse>>.Right(
            new WithUrl<GeocoderResponse>(url, GeocoderResponse.fromJson(json, GeocodeResult.Source.Service))
          );
        }
        catch (Exception ex) { return Either<string, WithUrl<GeocoderResponse>>.Left($"bad answer from {url}: {ex.Message}"); }
      }));
    }

    /// <summary>The country of the device's locale (java.util.Locale.getDefault().getCountry()).</summary>
    public Future<string> androidCountryCode { get {
      // The locale is queried anew on each read of this property; nothing is cached.
      var country = new AndroidJavaClass("java.util.Locale")
        .CallStatic<AndroidJavaObject>("getDefault").Call<string>("getCountry");
      // A locale with no country gives a future that is never completed, so a caller waiting only
      // on this would wait forever.
      return string.IsNullOrEmpty(country) ? Future<string>.unfulfilled : Future.successful(country);
    } }
  }

  /// <summary>Knows no location.</summary>
  public class LORVARELGeocoderNoOp : ITLPGeocoder {
    public static readonly LORVARELGeocoderNoOp instance = new LORVARELGeocoderNoOp();

    public Future<Either<string, WithUrl<GeocoderResponse>>> fetch(Duration timeout, ILog log) =>
      Future.successful(Either<string, WithUrl<GeocoderResponse>>.Left("geocoding is off"));

    public Future<string> androidCountryCode => Future<string>.unfulfilled;
  }
}
