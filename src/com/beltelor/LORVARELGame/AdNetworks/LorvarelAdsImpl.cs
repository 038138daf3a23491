/*
 * Builds ad providers from the config's network order, skipping factories that don't support the
 * current platform, and then serves interstitials, rewarded videos, banners and one offerwall from
 * them. Interstitials are tried network by network in that order until one reports it was shown.
 * Rewarded videos and banners go to the first network in order whose ad is ready. Every show goes
 * through whileShowing, which keeps adShowing true until the show's future completes, and
 * adShowing feeds the signals. After suicide, interstitials and banners are refused and the
 * current banner is hidden, but rewarded videos can still play.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// Runs the networks that the LORVAREL config lists, on the platforms they support; each ad kind
  /// is asked of them in the config's order.
  /// </summary>
  public class LorvarelAdsImpl : LORVARELAds {
    /// <summary>
    /// Ordered by networkOrder first and factory order second; it holds only the providers whose
    /// factory.create returned Some.
    /// </summary>
    readonly ImmutableArray<AdNetworkProvider> providers;
    /// <summary>
    /// _interstitialLoading is true from the start of showInterstitial until its chain completes,
    /// and any call made in between gets None at once.
    /// </summary>
    readonly IRxRef<bool> _interstitialLoading = RxRef.a(false), adShowing = RxRef.a(false);
    /// <summary>
    /// Holds the network whose banner was shown last, or None after hideBanner.
    /// </summary>
    readonly IRxRef<Option<AdNetwork>> _bannerShowing = RxRef.a(F.none<AdNetwork>());

    public IRxVal<bool> interstitialLoading => _interstitialLoading;
    public IRxVal<bool> incentivizedAdAvailable { get; }
    public IRxVal<Option<AdNetwork>> bannerShowing => _bannerShowing;
    public AdNetworkSignals signals { get; }
    public Future<Option<LorvarelOfferwall>> offerwall { get; }
    public bool suicided { get; private set; }

    public LorvarelAdsImpl(
      LORVARELConfig configuration, LORVARELAnalytics analytics, ITLPIAB iab, Option<ITiming> timing
    ) {
      var initData = new AdNetworkProvider.InitData(configuration, analytics);
      var ps = ImmutableArray.CreateBuilder<AdNetworkProvider>();
      // A network listed twice in networkOrder has its factories run twice.
      foreach (var network in configuration.networkOrder)
        foreach (var factory in AdNetworkProvider.factories.Where(f => f.network == network)) {
          var name = AdNetworkNames.name(network);
          if (!factory.supports(Application.platform)) {
            log($"{name} does not run on {Application.platform}");
            continue;
          }
          // The timing scope wraps only create, so it measures each SDK's initialisation under
          // that network's name.
          foreach (var t in timing) t.openScope(name);
          var provider = factory.create(initData);
          foreach (var t in timing) t.closeScope();
          // A None result means the provider did not start; it is logged as false below and left
          // out of providers.
          foreach (var p in provider) ps.Add(p);
          log($"{name} initialized: {provider.isDefined}");
        }
      providers = ps.ToImmutable();

      // Every interstitial starts caching at construction, so the first show may already have an
      // ad.
      foreach (var i in each(p => p.interstitial)) i.tryCache();
      incentivizedAdAvailable = RxVal.anyOf(each(p => p.incentivized).Select(v => v.hasAd), true);
      var ow = F.none<LorvarelOfferwall>();
      // Only the first provider in order that has an offerwall is offered; the future is already
      // complete.
      foreach (var o in each(p => p.offerwall).Take(1)) ow = F.some(o);
      offerwall = Future.successful(ow);
      // The same adShowing flag is passed for both arguments.
      signals = new AdNetworkSignals(adShowing, adShowing);
    }

    /// <summary>
    /// Flattens each provider's optional part in provider order and skips providers that lack that
    /// kind.
    /// </summary>
    IEnumerable<A> each<A>(Fn<AdNetworkProvider, Option<A>> kind) =>
      providers.SelectMany(p => kind(p).asEnum());

    static void log(string msg) { if (Log.isInfo) Log.info($"[{nameof(LORVARELAds)}] {msg}"); }

    /// <summary>Sound and UI input are blocked before the ad shows, until its future completes.</summary>
    Future<bool> whileShowing(Fn<Future<bool>> show) {
      // The flag is set before show() runs, so subscribers react before the SDK takes over, and it
      // is cleared on any completion.
      adShowing.value = true;
      var shown = show();
      shown.onComplete(_ => adShowing.value = false);
      return shown;
    }

    public Future<Option<AdNetwork>> showInterstitial() {
      if (suicided || _interstitialLoading.value) return Future.successful(F.none<AdNetwork>());
      _interstitialLoading.value = true;
      // Takes a snapshot of the interstitials and starts at index 0.
      var result = tryInterstitial(each(p => p.interstitial).ToImmutableArray(), 0);
      result.onComplete(shownBy => {
        _interstitialLoading.value = false;
        log("Interstitial " + shownBy.fold("not shown", n => $"shown by {AdNetworkNames.name(n)}"));
      });
      return result;
    }

    /// <summary>
    /// For example, with three networks where the first answers false and the second true, it shows
    /// the first, recaches it, shows the second, recaches it, and returns Some(second); the third
    /// is never asked. Past the end it returns None.
    /// </summary>
    Future<Option<AdNetwork>> tryInterstitial(ImmutableArray<InterstitialFns> fnss, int idx) {
      if (idx >= fnss.Length) return Future.successful(F.none<AdNetwork>());
      var fns = fnss[idx];
      return whileShowing(fns.show).flatMap(shown => {
        fns.tryCache();
        return shown ? Future.successful(F.some(fns.network)) : tryInterstitial(fnss, idx + 1);
      });
    }

    public Option<Future<bool>> showIncentivized() => showVideo(_ => true);

    public Option<Future<bool>> showIncentivized(AdNetwork network) => showVideo(n => n == network);

    Option<Future<bool>> showVideo(Fn<AdNetwork, bool> from) {
      // Returns on the first match. With a given network, that network's missing ad yields None
      // even if other networks have ads.
      foreach (var video in each(p => p.incentivized).Where(v => from(v.network) && v.hasAd.value)) {
        var name = AdNetworkNames.name(video.network);
        log($"Showing rewarded video of {name}");
        var watched = whileShowing(video.show);
        watched.onComplete(w => log($"Rewarded video of {name} watched: {w}"));
        return F.some(watched);
      }
      return F.none<Future<bool>>();
    }

    public bool bannerLoaded => !suicided && each(p => p.banner).Any(b => b.loaded.value);

    public bool showBanner() {
      if (suicided) return false;
      foreach (var banner in each(p => p.banner).Where(b => b.loaded.value)) {
        // The old banner is hidden only when it belongs to another network; showing again on the
        // same network just calls show.
        if (!_bannerShowing.value.exists(n => n == banner.network)) hideBanner();
        banner.show();
        _bannerShowing.value = F.some(banner.network);
        return true;
      }
      return false;
    }

    public void hideBanner() {
      // Does nothing when no banner is recorded.
      foreach (var showing in _bannerShowing.value) {
        foreach (var b in each(p => p.banner).Where(b => b.network == showing)) b.hide();
        _bannerShowing.value = F.none<AdNetwork>();
      }
    }

    /// <summary>
    /// True only for networks whose provider was created, not for every listed network.
    /// </summary>
    public bool networkInitialized(AdNetwork network) => providers.Any(p => p.network == network);

    public void suicide() {
      // Repeated calls have no further effect.
      if (suicided) return;
      log("Suiciding: no interstitials or banners from now on");
      suicided = true;
      hideBanner();
    }
  }
}
