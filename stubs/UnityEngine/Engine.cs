// Stand-in for the Unity engine's static services (UnityEngine): Time, Input, Application, Debug, Random, attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
  public static class Time {
    public static float time, deltaTime, realtimeSinceStartup, timeScale = 1, fixedDeltaTime = .02f;
    public static int frameCount;
    internal static void reset() { time = deltaTime = realtimeSinceStartup = 0; timeScale = 1; fixedDeltaTime = .02f; frameCount = 0; }
  }

  public static class Input {
    internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    public static Vector3 acceleration { get; internal set; } = new Vector3(0, 0, -1);
    public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    /// <summary>No mouse is attached to the stand-in.</summary>
    public static bool GetMouseButton(int button) => false;
  }

  public enum KeyCode { None = 0, Escape = 27, A = 97, F = 102, R = 114 }

  public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }

  /// <summary>A release player on Android.</summary>
  public static class Application {
    public static bool isEditor => false;
    public static RuntimePlatform platform => RuntimePlatform.Android;
    public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
  }

  public static class Debug {
    /// <summary>
    /// Always false here, whereas Unity gives true in the editor and in development builds.
    /// </summary>
    public static bool isDebugBuild => false;
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
  }

  public static class Random {
    static readonly System.Random rng = new System.Random();
    public static Vector3 onUnitSphere {
      get {
        var z = rng.NextDouble() * 2 - 1;
        var a = rng.NextDouble() * 2 * Math.PI;
        var r = Math.Sqrt(1 - z * z);
        return new Vector3((float) (r * Math.Cos(a)), (float) (r * Math.Sin(a)), (float) z);
      }
    }
  }

  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}

namespace UnityEngine.Serialization {
  // Stand-in for UnityEngine.Serialization: the old field name Unity reads saved values from.
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
