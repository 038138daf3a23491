/*
 * Wraps an Android interstitial ad built through Unity's Java bridge. The constructor schedules
 * creation on the UI thread, where the Java ad gets a listener adapter built around the C# proxy
 * below. The proxy's Invoke receives event names and records readiness or failure in flags. The
 * wrapper's own loaded flag only means the Java ad exists and loading was requested, so isReady
 * and hasFailed combine it with the proxy's flags.
 */
using com.beltelor.LORVARELLib.Android;
using UnityEngine;
using static com.beltelor.LORVARELLib.Logger.Log;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class InLocoMediaInterstitial
    {
        private volatile AndroidJavaObject interstitialAd;

        public volatile bool loaded;

        public readonly InLocoMediaInterstitialListener interstitialListener;

        public InLocoMediaInterstitial()
        {
            interstitialListener = new InLocoMediaInterstitialListener();
            AndroidActivity.runOnUI(loadInterstitial);
        }

        private void loadInterstitial()
        {
            var interstitial = Droid.jo(
                "in.ubee.api.ads.interstitial.InterstitialAd", AndroidActivity.appContext.java
            );
            var listener = Droid.jo(
                "com.beltelor.inlocomedia_unity_adapter.InterstitialListener",
                interstitialListener
            );
            interstitial.Call("setInterstitialAdListener", listener);
            interstitial.Call("loadAd");
            interstitialAd = interstitial;
            // Set after interstitialAd is assigned so show, which checks loaded, finds the object
            // present; both fields are volatile so this order holds across threads.
            loaded = true;
        }

        public void show()
        {
            if(loaded)
                AndroidActivity.runOnUI(() => { interstitialAd.Call("show"); });
        }

        public bool isReady()
        {
            // True only once the Java ad exists and onAdReady has arrived.
            return loaded && interstitialListener.loaded;
        }

        public bool hasFailed()
        {
            return loaded && interstitialListener.failed;
        }

    }

    internal class InLocoMediaInterstitialListener : JavaProxy
    {
        public bool loaded;

        public bool failed;

        public InLocoMediaInterstitialListener() : base("com.beltelor.inlocomedia_unity_adapter.InterstitialListenerInterface")
        {

        }

        public override AndroidJavaObject Invoke(string methodName, object[] args)
        {
            if (isDebug) rdebug($"InLocoMedia interstitial event : {methodName}");
            if (methodName == "onAdError")
            {
                // The second callback argument is logged through its Java toString.
                if (isDebug) rdebug($"InLocoMedia interstitial failed code: {((AndroidJavaObject)args[1]).Call<string>("toString")}");
                failed = true;
            }
            if(methodName == "onAdReady")
            {
                loaded = true;
            }
            return null;
        }
    }
}
