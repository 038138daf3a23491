using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>The game's view of the ads: interstitials, rewarded videos, banners, offerwall.</summary>
  public interface LORVARELAds {
    /// <summary>Completes with the network that showed an interstitial, None if none could.</summary>
    Future<Option<AdNetwork>> showInterstitial();
    IRxVal<bool> interstitialLoading { get; }
    IRxVal<bool> incentivizedAdAvailable { get; }
    /// <summary>None if no video can start; otherwise completes with whether it was watched.</summary>
    Option<Future<bool>> showIncentivized();
    Option<Future<bool>> showIncentivized(AdNetwork network);
    bool bannerLoaded { get; }
    bool showBanner();
    void hideBanner();
    IRxVal<Option<AdNetwork>> bannerShowing { get; }
    bool networkInitialized(AdNetwork network);
    /// <summary>Turns interstitials and banners off for good (no-ads was bought).</summary>
    void suicide();
    bool suicided { get; }
    AdNetworkSignals signals { get; }
    Future<Option<LorvarelOfferwall>> offerwall { get; }
  }
}
