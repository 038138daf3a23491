// Stand-in for the Unity engine's media components (UnityEngine, UnityEngine.Audio): blank objects that keep their settings.
using UnityEngine.Audio;

namespace UnityEngine {
  public class AudioClip : Object {
    public float length;
  }

  public static class AudioListener {
    /// <summary>Pauses all game audio while true (kept as set; the stand-in plays no sound).</summary>
    public static bool pause;
  }

  public class AudioSource : Behaviour {
    public AudioClip clip;
    public float volume = 1, pitch = 1;
    public bool loop, playOnAwake = true;
    public AudioMixerGroup outputAudioMixerGroup;
    bool playing;
    float startedAt;
    /// <summary>Plays until stopped, or for the clip's length when not looping.</summary>
    public bool isPlaying => playing && (loop || clip == null || Time.time - startedAt < clip.length / System.Math.Max(System.Math.Abs(pitch), 1e-3f));
    public void Play() { playing = true; startedAt = Time.time; }
    public void Stop() => playing = false;
  }

  public class Texture2D : Object {
    public int width, height;
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
  }

  public class Sprite : Object { }
  public class Material : Object { }

  public class SpriteRenderer : Component {
    public Sprite sprite;
    public Color color = Color.white;
  }

  public class ParticleSystem : Component {
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
    public void Clear() { }
  }

  public enum TransparencySortMode { Default, Perspective, Orthographic }

  public class Camera : Behaviour {
    public int cullingMask = -1;
    public float farClipPlane = 1000;
    public TransparencySortMode transparencySortMode;
    /// <summary>The first enabled camera tagged "MainCamera".</summary>
    public static Camera main {
      get {
        foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
        return null;
      }
    }
  }
}

namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object { }
}
