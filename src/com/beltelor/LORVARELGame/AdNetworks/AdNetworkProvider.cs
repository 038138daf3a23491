/*
 * Describes an initialised ad network as optional banner, interstitial, rewarded-video and
 * offerwall parts, and builds one through per-network factories. A Factory<A> runs the network's
 * initialize on InitData; None stops there, otherwise the data A goes to each creator that was
 * given, and a missing creator leaves its part None. The helper class gives network code option
 * wrapping and log lines prefixed with the network's display name.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>An initialised ad network and the ad kinds it offers.</summary>
  public class AdNetworkProvider {
    /// <summary>
    /// Three factories; GreedyGame has an enum value but no factory here.
    /// </summary>
    public static readonly ImmutableArray<IFactory> factories =
      ImmutableArray.Create(AdBuddizAdNet.factory, OGuryAdNet.factory, InLocoMediaAdNet.factory);

    public AdNetwork network;
    public Option<BannerFns> banner;
    public Option<InterstitialFns> interstitial;
    public Option<IncentivizedFns> incentivized;
    public Option<LorvarelOfferwall> offerwall;

    public class InitData {
      public readonly LORVARELConfig cfg;
      public readonly LORVARELAnalytics analytics;
      public InitData(LORVARELConfig cfg, LORVARELAnalytics analytics) { this.cfg = cfg; this.analytics = analytics; }
    }

    public interface IFactory {
      AdNetwork network { get; }
      bool supports(RuntimePlatform platform);
      /// <summary>None when the network's initialisation gave no data.</summary>
      Option<AdNetworkProvider> create(InitData initData);
    }

    /// <summary>Initialises a network (giving its data A), then builds each ad kind it has from that data.</summary>
    public class Factory<A> : IFactory {
      public AdNetwork network { get; }
      readonly RuntimePlatform[] platforms;
      readonly Fn<InitData, Option<A>> initialize;
      readonly Fn<A, BannerFns> createBanner;
      readonly Fn<A, InterstitialFns> createInterstitial;
      readonly Fn<A, IncentivizedFns> createIncentivized;
      readonly Fn<A, LorvarelOfferwall> createOfferwall;

      public Factory(
        AdNetwork network, RuntimePlatform[] supportedRuntimePlatforms, Fn<InitData, Option<A>> initialize,
        Fn<A, BannerFns> createBanner, Fn<A, InterstitialFns> createInterstitial,
        Fn<A, IncentivizedFns> createIncentivized = null, Fn<A, LorvarelOfferwall> createOfferwall = null
      ) {
        this.network = network;
        platforms = supportedRuntimePlatforms;
        this.initialize = initialize;
        this.createBanner = createBanner;
        this.createInterstitial = createInterstitial;
        this.createIncentivized = createIncentivized;
        this.createOfferwall = createOfferwall;
      }

      /// <summary>
      /// A platform absent from the array, e.g. iOS for an Android-only list, gives false.
      /// </summary>
      public bool supports(RuntimePlatform platform) => Array.IndexOf(platforms, platform) >= 0;

      public Option<AdNetworkProvider> create(InitData initData) =>
        initialize(initData).map(data => new AdNetworkProvider {
          network = network, banner = make(createBanner, data), interstitial = make(createInterstitial, data),
          incentivized = make(createIncentivized, data), offerwall = make(createOfferwall, data)
        });

      /// <summary>
      /// A null creator means the network lacks that ad kind; otherwise the creator is called once
      /// per create.
      /// </summary>
      static Option<B> make<B>(Fn<A, B> create, A data) => create == null ? F.none<B>() : F.some(create(data));
    }
  }

  public class AdNetworkProviderHelpers {
    protected static Option<A> createData<A>(A data) => F.some(data);

    protected static void log(AdNetwork network, string name, object arg) =>
      log0(network, $"{name}: {arg}");

    protected static void log0(AdNetwork network, string name) {
      // The message is built only when info logging is on; log first joins name and arg as "name:
      // arg".
      if (Log.isInfo) Log.info($"[{AdNetworkNames.name(network)}] {name}");
    }

    protected static Action logger0(AdNetwork network, string name) => () => log0(network, name);
  }
}
