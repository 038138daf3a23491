// Stand-in for the Unity engine's AnimationCurve (UnityEngine): keyframes joined by straight segments.
using System;

namespace UnityEngine {
  [Serializable]
  public struct Keyframe {
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
  }

  [Serializable]
  public class AnimationCurve {
    public Keyframe[] keys;
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    /// <summary>Clamped to the first and last keys outside their range.</summary>
    public float Evaluate(float time) {
      if (keys.Length == 0) return 0;
      if (time <= keys[0].time) return keys[0].value;
      for (var i = 1; i < keys.Length; i++) {
        Keyframe a = keys[i - 1], b = keys[i];
        if (time <= b.time) return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
      }
      return keys[keys.Length - 1].value;
    }
  }

  /// <summary>Unity's immediate-mode GUI event; nothing in the stand-in raises one.</summary>
  public sealed class Event { }
}
