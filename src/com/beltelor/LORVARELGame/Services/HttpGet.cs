/*
 * Wraps an HttpClient GET in a Future that is completed on the main thread. The shared client has
 * an infinite timeout, so each call's CancellationTokenSource alone limits both the response and
 * the reading of the body.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Services {
  static class HttpGet {
    static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

    /// <summary>
    /// The body of a successful GET, or why there is none; gives up after the timeout. Completes in
    /// the frame loop.
    /// </summary>
    public static Future<Either<string, string>> get(Uri url, Duration timeout) =>
      Future.async<Either<string, string>>(p => Task.Run(async () => {
        Either<string, string> r;
        try {
          // A negative timeout is clamped to 0, which cancels the request at once.
          using (var cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(Math.Max(0, timeout.millis))))
          using (var response = await client.GetAsync(url, cts.Token)) {
            // A non-success status gives Left with the status code and reason phrase.
            r = response.IsSuccessStatusCode
              ? Either<string, string>.Right(await response.Content.ReadAsStringAsync(cts.Token))
              : Either<string, string>.Left($"HTTP {(int) response.StatusCode} {response.ReasonPhrase}");
          }
        }
        catch (OperationCanceledException) { r = Either<string, string>.Left($"no answer within {timeout}"); }
        catch (Exception e) { r = Either<string, string>.Left(e.Message); }
        // Completing through OnMainThread makes the future's callbacks run on the frame loop
        // rather than on the pool thread.
        OnMainThread.run(() => p.complete(r));
      }));
  }
}
