/*
 * Connects the WPresage ad SDK to the game's ad-network system on Android. At init, the factory
 * starts the SDK, can schedule the EULA to show, builds one shared listener and adds debug-console
 * actions. Each interstitial show request subscribes to that listener and asks the SDK for an ad.
 * The request's future resolves true when an ad is found, or false on not-found or timeout, and
 * then unsubscribes.
 */
using System;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// Turns SDK callbacks into C# events through BaseAdListener.invoke; the factory builds one
  /// instance that every show request uses.
  /// </summary>
  internal class OGuryAdListener : WPresage.IADHandler {
    public event Action onAdNotFound;
    public event Action onAdFound;
    public event Action onAdClosed;

    public void OnAdNotFound() {
      BaseAdListener.invoke(onAdNotFound);
    }

    public void OnAdFound() {
      BaseAdListener.invoke(onAdFound);
    }

    public void OnAdClosed() {
      BaseAdListener.invoke(onAdClosed);
    }
  }

  class OGuryAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.OGury;
    public static void showInterstitial(WPresage.IADHandler listener) {
      WPresage.AdToServe("interstitial", listener);
    }

    #region Factory

    public static readonly AdNetworkProvider.IFactory factory = new AdNetworkProvider.Factory<FactoryData>(
      NETWORK, new[] {RuntimePlatform.Android}, 
      initData => {
        var cfg = initData.cfg;
        WPresage.Initialize();
        if (Log.isDebug) Log.rdebug($"Showing OGury EULA at init = {cfg.ogury.eulaAtInit}");
        // With eulaAtInit set, showEula is scheduled ten times, at delays t = 1, 3, 5, …, 19.
        if (cfg.ogury.eulaAtInit) for (var t = 1; t <= 20; t += 2) 
          ASync.WithDelay(t, WPresage.showEula);

        var listener = new OGuryAdListener();
        if (LORVARELGame.adNetworkLogging.value) {
          listener.onAdFound += logger0(NETWORK, nameof(listener.onAdFound));
          listener.onAdClosed += logger0(NETWORK, nameof(listener.onAdClosed));
          listener.onAdNotFound += logger0(NETWORK, nameof(listener.onAdNotFound));
        }

        // The two console actions are registered on every console show, and each reuses the same
        // init-time listener.
        DConsole.instance.onShow += dc => {
          var registrar = dc.registrarFor(NETWORK.ToString());
          registrar.register("Show Interstitial", () => showInterstitial(listener));
          registrar.register("Show EULA", WPresage.showEula);
        };
        return createData(new FactoryData(cfg.ogury, listener, initData.analytics));
      },
      null,
      data => new InterstitialFns(
        network: NETWORK,
        tryCache: () => { },
        show: () => Future.async<bool>((promise, future) => {
          Action onAdFound = () => promise.tryComplete(true);
          Action onAdNotFound = () => promise.tryComplete(false);
          // The expiry event is reported only when no outcome came before the timeout.
          ASync.WithDelay(
            data.cfg.maxWaitForAdSeconds.seconds,
            () => {
              if (future.isCompleted) return;
              data.analytics.report(
                new AE_LORVARELAds_OGuryFetchExpired(data.cfg.maxWaitForAdSeconds), reportToMixpanel: false
              );
              onAdNotFound();
            }
          );
          // Handlers are attached before showInterstitial, so a callback fired during that call is
          // still caught.
          data.listener.onAdFound += onAdFound;
          data.listener.onAdNotFound += onAdNotFound;
          showInterstitial(data.listener);
          // Detaching on completion stops this request's handlers from reacting to outcomes of
          // later requests on the shared listener.
          future.onComplete(_ => {
            data.listener.onAdFound -= onAdFound;
            data.listener.onAdNotFound -= onAdNotFound;
          });
        })
      )
    );

    /// <summary>
    /// Carries the config, shared listener and analytics from init into the show function.
    /// </summary>
    private struct FactoryData {
      public readonly OGuryCfg cfg;
      public readonly OGuryAdListener listener;
      public readonly LORVARELAnalytics analytics;

      public FactoryData(OGuryCfg cfg, OGuryAdListener listener, 
                         LORVARELAnalytics analytics) {
        this.cfg = cfg;
        this.listener = listener;
        this.analytics = analytics;
      }
    }

    #endregion
  }
}
