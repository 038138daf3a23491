using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Sounds {
  /// <summary>A sound effect: clip, volume and mixer group, and how often it may repeat.</summary>
  public class SoundInfo : MonoBehaviour {
    public AudioClip clip;
    public float volume = 1;
    public AudioMixerGroup mixerGroup;
    /// <summary>When set, delayBetweenSounds and maxSimultaneousSounds replace the player's defaults.</summary>
    public bool customDelay;
    public float delayBetweenSounds = .2f;
    public int maxSimultaneousSounds = 4;

    /// <summary>Plays, unless sound is off, on a new object of its own, which is removed when the clip has ended.</summary>
    public AudioSource play(float volumeMultiplier = 1) {
      var go = new GameObject("Sound " + name);
      var source = go.AddComponent<AudioSource>();
      source.clip = clip;
      source.volume = volume * volumeMultiplier;
      source.outputAudioMixerGroup = mixerGroup;
      if (Screens.Settings.soundsEnabled.value) source.Play();
      Destroy(go, clip ? clip.length : 0);
      return source;
    }

    /// <summary>Plays only when a clip is set.</summary>
    public Option<AudioSource> playIfSet() => clip ? F.some(play()) : F.none<AudioSource>();
  }

  /// <summary>A looping sound (e.g. wheels on a surface) whose volume follows the speed.</summary>
  public class ContinuousSoundInfo : MonoBehaviour {
    public AudioClip clip;
    public float volume = 1;
    public AudioMixerGroup mixerGroup;

    /// <summary>Volume by the curve over the distance to the main camera, as a share of maxDistance.</summary>
    public static float calculateVolume(Vector3 position, AnimationCurve curve, float maxDistance) {
      var cam = Camera.main;
      if (!cam || maxDistance <= 0) return 1;
      var distance = ((Vector2) (position - cam.transform.position)).magnitude;
      return Mathf.Clamp01(curve.Evaluate(Mathf.Clamp01(distance / maxDistance)));
    }
  }

  /// <summary>Plays a ContinuousSoundInfo in a loop on its own object.</summary>
  public class ContinuousSoundPlayer : MonoBehaviour {
    ContinuousSoundInfo info;
    AudioSource source;

    public void init(ContinuousSoundInfo info, bool playNow) {
      this.info = info;
      source = gameObject.AddComponent<AudioSource>();
      source.clip = info.clip;
      source.loop = true;
      source.playOnAwake = false;
      source.outputAudioMixerGroup = info.mixerGroup;
      if (playNow) playWithVolume(1);
    }

    public void setVolume(float volume) => source.volume = info.volume * volume;

    public void playWithVolume(float volume) {
      setVolume(volume);
      source.Play();
    }

    public void stop() => source.Stop();
  }

  /// <summary>Put on a body to choose the sound the car makes when it hits it.</summary>
  public class SoundOnCarCollision : MonoBehaviour {
    public SoundInfo sound;
  }

  /// <summary>For objects without a sprite renderer: the sprite whose sounds they use.</summary>
  public class SpriteSoundReference : MonoBehaviour {
    public Sprite sprite;
  }

  /// <summary>Plays menu and pickup sounds (Audio) on one shared source.</summary>
  public static class AudioPlayer {
    static AudioSource source;

    public static void play(Utils.Audio audio) {
      if (!audio || !audio.clip || !Screens.Settings.soundsEnabled.value) return;
      if (!source) {
        var go = new GameObject(nameof(AudioPlayer));
        Object.DontDestroyOnLoad(go);
        source = go.AddComponent<AudioSource>();
      }
      source.clip = audio.clip;
      source.volume = audio.volume;
      source.Play();
    }
  }
}
