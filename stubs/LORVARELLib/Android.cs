// Replaces the maker's helper library com.beltelor.LORVARELLib.Android (AndroidActivity, Droid,
// JavaProxy, Ads.BaseAdListener) over the engine's AndroidJavaObject/AndroidJavaProxy.
using System;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class Droid {
    /// <summary>A new Java object of the class, built with the arguments.</summary>
    public static AndroidJavaObject jo(string className, params object[] args) => new AndroidJavaObject(className, args);
  }

  /// <summary>An Android Context.</summary>
  public class Context {
    public readonly AndroidJavaObject java;
    public Context(AndroidJavaObject java) { this.java = java; }
  }

  public static class AndroidActivity {
    static AndroidJavaObject _current;
    /// <summary>The game's activity.</summary>
    public static AndroidJavaObject current => _current ?? (_current =
      new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"));

    public static Context appContext => new Context(current.Call<AndroidJavaObject>("getApplicationContext"));

    /// <summary>Runs act on the activity's UI thread.</summary>
    public static void runOnUI(Action act) => current.Call("runOnUiThread", new Runnable(act));
  }

  /// <summary>A java.lang.Runnable that runs act.</summary>
  public class Runnable : JavaProxy {
    readonly Action act;
    public Runnable(Action act) : base("java.lang.Runnable") { this.act = act; }
    public void run() => act();
  }

  /// <summary>A C# object that implements a Java interface.</summary>
  public class JavaProxy : AndroidJavaProxy {
    public JavaProxy(string javaInterface) : base(javaInterface) { }
  }
}

namespace com.beltelor.LORVARELLib.Android.Ads {
  public static class BaseAdListener {
    /// <summary>Runs an ad SDK's callback (from its own thread) in the frame loop.</summary>
    public static void invoke(Action a) {
      if (a != null) OnMainThread.run(() => a());
    }
  }
}
