using System;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class AdBuddizAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.AdBuddiz;

    public static readonly AdNetworkProvider.Factory<Unit> factory =
      new AdNetworkProvider.Factory<Unit>(
        network        : NETWORK,
        supportedRuntimePlatforms: new [] {
          RuntimePlatform.Android,
#if UNITY_IOS
          RuntimePlatform.IPhonePlayer,
#endif
        },
        initialize: initData => {
          var cfg = initData.cfg;
          if (LORVARELGame.adNetworkLogging.value) {
            AdBuddizManager.didCacheAd += () => log0(NETWORK, "didCacheAd");
            AdBuddizManager.didClick += () => log0(NETWORK, "didClick");
            AdBuddizManager.didFailToShowAd += err => log(NETWORK, "didFailToShowAd", err);
            AdBuddizManager.didHideAd += () => log0(NETWORK, "didHideAd");
            AdBuddizManager.didShowAd += () => log0(NETWORK, "didShowAd");

            AdBuddizRewardedVideoManager.didFetch += () =>
              log0(NETWORK, $"{nameof(AdBuddizRewardedVideoManager)}.{nameof(AdBuddizRewardedVideoManager.didFetch)}");
            AdBuddizRewardedVideoManager.didFail += err =>
              log(NETWORK, $"{nameof(AdBuddizRewardedVideoManager)}.{nameof(AdBuddizRewardedVideoManager.didFail)}", err);
            AdBuddizRewardedVideoManager.didComplete += () =>
              log0(NETWORK, $"{nameof(AdBuddizRewardedVideoManager)}.{nameof(AdBuddizRewardedVideoManager.didComplete)}");
            AdBuddizRewardedVideoManager.didNotComplete += () =>
              log0(NETWORK, $"{nameof(AdBuddizRewardedVideoManager)}.{nameof(AdBuddizRewardedVideoManager.didNotComplete)}");
          }

          // Initialize network
          AdBuddizBinding.SetLogLevel(AdBuddizBinding.ABLogLevel.None);

          AdBuddizBinding.SetAndroidPublisherKey(cfg.adBuddiz.publisherKey);
          // iOS impl doesn't get initialized if not actually called on ios.
          AdBuddizBinding.SetIOSPublisherKey(cfg.adBuddiz.publisherKey);

          DConsole.instance.onShow += dc => {
            var r = dc.registrarFor(NETWORK.ToString());

            r.register("Test Mode On", AdBuddizBinding.SetTestModeActive);
            foreach (var level in 
              new [] {
                AdBuddizBinding.ABLogLevel.Info,
                AdBuddizBinding.ABLogLevel.None,
                AdBuddizBinding.ABLogLevel.Error
              }
            ) {
              r.register($"Log Level={level}", () => AdBuddizBinding.SetLogLevel(level));
            }
            r.register("Has Interstitial?", AdBuddizBinding.IsReadyToShowAd);
            r.register("Show Interstitial", AdBuddizBinding.ShowAd);
            r.register("Fetch Rewarded", AdBuddizBinding.RewardedVideo.Fetch);
            r.register("Has Rewarded?", AdBuddizBinding.RewardedVideo.IsReadyToShow);
            r.register("Show Rewarded", AdBuddizBinding.RewardedVideo.Show);
          };

          return createData(F.unit);
        },
        createBanner: null,
        createInterstitial: _ => {
          // Cache ad.
          AdBuddizBinding.CacheAds();

          return new InterstitialFns(NETWORK, () => { }, () => {
            if (AdBuddizBinding.IsReadyToShowAd()) {
              AdBuddizBinding.ShowAd();
              return Future.successful(true);
            }
            else return Future.successful(false);
          });
        },
        createIncentivized: _ => {
          var hasAd = RxRef.a(false);

          AdBuddizRewardedVideoManager.didFetch += () => hasAd.value = true;

          Action fetchAd = () => {
            hasAd.value = false;
            AdBuddizBinding.RewardedVideo.Fetch();
          };
          fetchAd();

          Option<Promise<bool>> futureOpt = Option<Promise<bool>>.None;

          AdBuddizRewardedVideoManager.didFail +=
            error => futureOpt.voreach(future => future.tryComplete(false));
          AdBuddizRewardedVideoManager.didComplete +=
            () => futureOpt.voreach(future => future.tryComplete(true));
          AdBuddizRewardedVideoManager.didNotComplete +=
            () => futureOpt.voreach(future => future.tryComplete(false));

          return new IncentivizedFns(NETWORK, hasAd, () => {
            return Future.a<bool>(p => {
              futureOpt = F.some(p);

              AdBuddizBinding.RewardedVideo.Show();
              fetchAd();
            });
          });
        },
        createOfferwall: null
      );
  }
}
