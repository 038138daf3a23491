using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>A network's interstitial: tryCache starts loading one, show completes with whether it showed.</summary>
  public class InterstitialFns {
    public readonly AdNetwork network;
    public readonly Action tryCache;
    public readonly Fn<Future<bool>> show;

    public InterstitialFns(AdNetwork network, Action tryCache, Fn<Future<bool>> show) {
      this.network = network; this.tryCache = tryCache; this.show = show;
    }
  }

  /// <summary>A network's rewarded video: show completes with whether it was watched to the end.</summary>
  public class IncentivizedFns {
    public readonly AdNetwork network;
    public readonly IRxVal<bool> hasAd;
    public readonly Fn<Future<bool>> show;

    public IncentivizedFns(AdNetwork network, IRxVal<bool> hasAd, Fn<Future<bool>> show) {
      this.network = network; this.hasAd = hasAd; this.show = show;
    }
  }

  public class BannerFns {
    public readonly AdNetwork network;
    public readonly IRxVal<bool> loaded;
    public readonly Action show, hide;

    public BannerFns(AdNetwork network, IRxVal<bool> loaded, Action show, Action hide) {
      this.network = network; this.loaded = loaded; this.show = show; this.hide = hide;
    }
  }
}
