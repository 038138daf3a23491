// Stand-in for the AdBuddiz Unity plugin (AdBuddizBinding, AdBuddizManager, AdBuddizRewardedVideoManager):
// an ad is cached at once and shows and closes at once; rewarded videos always complete.
using System;
using com.beltelor.LORVARELLib.Logger;

public static class AdBuddizBinding {
  public enum ABLogLevel { Info, Error, None }

  static ABLogLevel logLevel = ABLogLevel.Info;
  static string androidPublisherKey, iosPublisherKey;
  static bool adCached;

  internal static void log(string msg) { if (logLevel == ABLogLevel.Info) Log.info($"[AdBuddiz SDK] {msg}"); }

  public static void SetLogLevel(ABLogLevel level) => logLevel = level;
  public static void SetAndroidPublisherKey(string key) => androidPublisherKey = key;
  public static void SetIOSPublisherKey(string key) => iosPublisherKey = key;
  /// <summary>
  /// This stub only writes a log line; the AdBuddiz plugin switches to showing test ads.
  /// </summary>
  public static void SetTestModeActive() => log("test mode on");

  public static void CacheAds() {
    adCached = true;
    log($"interstitial cached for {androidPublisherKey}");
    AdBuddizManager.didCacheAd?.Invoke();
  }

  public static bool IsReadyToShowAd() => adCached;

  public static void ShowAd() {
    if (!adCached) { AdBuddizManager.didFailToShowAd?.Invoke("NO_MORE_AVAILABLE_CACHED_ADS"); return; }
    log("interstitial shown and closed");
    AdBuddizManager.didShowAd?.Invoke();
    AdBuddizManager.didHideAd?.Invoke();
    CacheAds();
  }

  public static class RewardedVideo {
    static bool fetched;

    public static void Fetch() {
      fetched = true;
      AdBuddizRewardedVideoManager.didFetch?.Invoke();
    }

    public static bool IsReadyToShow() => fetched;

    public static void Show() {
      if (!fetched) { AdBuddizRewardedVideoManager.didFail?.Invoke("NO_MORE_AVAILABLE_ADS"); return; }
      fetched = false;
      log("rewarded video watched to the end");
      AdBuddizRewardedVideoManager.didComplete?.Invoke();
    }
  }
}

public static class AdBuddizManager {
  public static Action didCacheAd, didClick, didHideAd, didShowAd;
  public static Action<string> didFailToShowAd;
}

public static class AdBuddizRewardedVideoManager {
  public static Action didFetch, didComplete, didNotComplete;
  public static Action<string> didFail;
}
