// Stand-in for In Loco Media's Android SDK class in.ubee.api.ads.interstitial.InterstitialAd and the
// game's Java adapter com.beltelor.inlocomedia_unity_adapter.InterstitialListener, reached through
// AndroidJavaObject: an ad loads at once, shows and closes at once.
using System.Runtime.CompilerServices;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace InLocoMediaStandIn {
  public class InterstitialAd {
    AndroidJavaObject listener;
    bool ready;

    public InterstitialAd(object context) { }

    public void setInterstitialAdListener(AndroidJavaObject listener) => this.listener = listener;

    public void loadAd() {
      ready = true;
      Log.info("[In Loco Media SDK] interstitial loaded");
      listener?.Call("onAdReady");
    }

    public void show() {
      if (!ready) return;
      ready = false;
      Log.info("[In Loco Media SDK] interstitial shown");
      listener?.Call("onAdOpened");
      Log.info("[In Loco Media SDK] interstitial closed");
      listener?.Call("onAdClosed");
    }
  }

  /// <summary>Hands the SDK's listener calls to the C# proxy it was made with.</summary>
  public class InterstitialListener {
    readonly AndroidJavaProxy proxy;
    public InterstitialListener(AndroidJavaProxy proxy) { this.proxy = proxy; }
    public void onAdReady() => proxy.Invoke("onAdReady", new object[0]);
    public void onAdOpened() => proxy.Invoke("onAdOpened", new object[0]);
    public void onAdClosed() => proxy.Invoke("onAdClosed", new object[0]);
  }

  static class Registration {
    /// <summary>The classes are in the app from its start, as in the APK.</summary>
    [ModuleInitializer]
    internal static void register() {
      AndroidJavaObject.classes["in.ubee.api.ads.interstitial.InterstitialAd"] =
        args => new InterstitialAd(args[0]);
      AndroidJavaObject.classes["com.beltelor.inlocomedia_unity_adapter.InterstitialListener"] =
        args => new InterstitialListener((AndroidJavaProxy) args[0]);
    }
  }
}
