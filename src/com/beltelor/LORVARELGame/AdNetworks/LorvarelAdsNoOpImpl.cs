/*
 * Gives the ad interface a silent implementation that fails every request without logging.
 * Showing, banner and initialization calls answer false or none. The instance reports itself as
 * already suicided.
 */
#region

using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

#endregion

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class LorvarelAdsNoOpImpl : LORVARELAds {
    public Future<Option<AdNetwork>> showInterstitial() =>
      Future.successful(F.none<AdNetwork>());

    public IRxVal<bool> interstitialLoading { get; } = RxRef.a(false);

    public IRxVal<bool> incentivizedAdAvailable { get; } = RxRef.a(false);

    public Option<Future<bool>> showIncentivized() => F.none<Future<bool>>();

    public Option<Future<bool>> showIncentivized(AdNetwork network) => F.none<Future<bool>>();

    /// <summary>
    /// Unlike the logging variant, banner queries answer false, so callers see that no banner is
    /// available.
    /// </summary>
    public bool bannerLoaded { get { return false; } }

    public bool showBanner() => false;

    public void hideBanner() { }

    public IRxVal<Option<AdNetwork>> bannerShowing { get; } = RxRef.a(Option<AdNetwork>.None);

    public bool networkInitialized(AdNetwork network) => false;

    public void suicide() { }

    /// <summary>
    /// Returns true from the start, even if suicide was never called.
    /// </summary>
    public bool suicided {
      get { return true; }
    }

    public AdNetworkSignals signals {
      get { return AdNetworkSignals.empty; }
    }

    /// <summary>
    /// Each read builds a new completed future holding no offerwall.
    /// </summary>
    public Future<Option<LorvarelOfferwall>> offerwall {
      get { return Future.successful(F.none<LorvarelOfferwall>()); }
    }
  }
}
