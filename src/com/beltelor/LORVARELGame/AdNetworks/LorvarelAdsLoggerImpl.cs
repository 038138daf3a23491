/*
 * Stands in for a real ad layer by logging each request at debug level and showing nothing.
 * Interstitial and incentivized requests resolve to no network. Banner and network-initialization
 * queries report success. The reactive loading, availability and banner-showing values are created
 * with fixed starting values, and this class never changes them. Only suicide changes state.
 */
#region

using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

#endregion

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class LorvarelAdsLoggerImpl : LORVARELAds {
    public Future<Option<AdNetwork>> showInterstitial() {
      if (Log.isDebug) Log.rdebug("Showing interstitial");
      // Returns a future that is already completed with no network, so code awaiting it continues
      // at once, as if no ad was shown.
      return Future.successful(F.none<AdNetwork>());
    }

    public IRxVal<bool> interstitialLoading { get; } = RxRef.a(false);

    public IRxVal<bool> incentivizedAdAvailable { get; } = RxRef.a(false);

    public Option<Future<bool>> showIncentivized() {
      if (Log.isDebug) Log.rdebug("Showing Incentivized View");
      // Returning none rather than a future tells callers that no incentivized view was started,
      // so there is no reward result to wait on.
      return F.none<Future<bool>>();
    }

    public Option<Future<bool>> showIncentivized(AdNetwork network) {
      if (Log.isDebug)
        Log.rdebug($"Showing Incentivized View using : {AdNetworkNames.name(network)}");
      return F.none<Future<bool>>();
    }

    /// <summary>
    /// Reports the banner as loaded and shown even though nothing is displayed, while bannerShowing
    /// stays at None.
    /// </summary>
    public bool bannerLoaded { get { return true; } }

    public bool showBanner() {
      if (Log.isDebug) Log.rdebug("Showing banner");
      return true;
    }

    public void hideBanner() {
      if (Log.isDebug) Log.rdebug("Hiding banner");
    }

    public IRxVal<Option<AdNetwork>> bannerShowing { get; } = RxRef.a(Option<AdNetwork>.None);

    public bool networkInitialized(AdNetwork network) {
      if (Log.isDebug) Log.rdebug($"Initializing network : {AdNetworkNames.name(network)}");
      return true;
    }

    public void suicide() {
      if (Log.isDebug) Log.rdebug("ADS Suiciding");
      // The flag only turns true here, and nothing in this class resets it.
      suicided = true;
    }

    public bool suicided { get; private set; }

    public AdNetworkSignals signals {
      get { return AdNetworkSignals.empty; }
    }

    /// <summary>
    /// Built once at construction, so every read returns the same completed future.
    /// </summary>
    public Future<Option<LorvarelOfferwall>> offerwall { get; } = Future.successful(F.none<LorvarelOfferwall>());
  }
}
