using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>In Loco Media: interstitials only, through InLocoMediaInterstitial.</summary>
  class InLocoMediaAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.InLocoMedia;

    public static readonly AdNetworkProvider.Factory<Unit> factory = new AdNetworkProvider.Factory<Unit>(
      NETWORK, new[] { RuntimePlatform.Android },
      initialize: _ => createData(F.unit),
      createBanner: null,
      createInterstitial: _ => {
        // An interstitial object loads one ad; a new one is made after a show or a failed load.
        InLocoMediaInterstitial current = null;
        return new InterstitialFns(
          NETWORK,
          tryCache: () => {
            if (current == null || current.hasFailed()) current = new InLocoMediaInterstitial();
          },
          show: () => {
            if (current == null || !current.isReady()) return Future.successful(false);
            current.show();
            current = null;
            return Future.successful(true);
          }
        );
      }
    );
  }
}
