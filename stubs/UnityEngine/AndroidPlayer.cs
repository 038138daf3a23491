// Stand-in for Unity's Android player activity (Java class com.unity3d.player.UnityPlayer and its
// currentActivity), which AndroidActivity reaches through the engine's AndroidJavaObject.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  class UnityPlayerStandIn {
    public AndroidJavaObject currentActivity() => new AndroidJavaObject("android.app.Activity");
  }

  /// <summary>The activity: the app context and its UI thread (here the caller's thread).</summary>
  class ActivityStandIn {
    public AndroidJavaObject getApplicationContext() => new AndroidJavaObject("android.content.Context");
    public void runOnUiThread(AndroidJavaProxy runnable) => runnable.Invoke("run", new object[0]);
  }

  static class AndroidPlayerRegistration {
    [ModuleInitializer]
    internal static void register() {
      AndroidJavaObject.classes["com.unity3d.player.UnityPlayer"] = _ => new UnityPlayerStandIn();
      AndroidJavaObject.classes["android.app.Activity"] = _ => new ActivityStandIn();
      AndroidJavaObject.classes["android.content.Context"] = _ => new object();
    }
  }
}
