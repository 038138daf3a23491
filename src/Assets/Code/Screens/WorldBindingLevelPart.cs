/*
 * Serializable per-world sound and effect settings: shake, finish and coin sounds, splash
 * particles, a car mixer group, hit and drive sounds chosen by sprite, and a distance curve and
 * range.
 */
using System;
using Assets.Code.Sounds;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Screens {
  [Serializable]
  public class WorldBindingLevelPart {
    [Serializable] public class HitSoundData { public Sprite sprite; public SoundInfo sound; }
    [Serializable] public class DriveSoundData { public Sprite sprite; public ContinuousSoundInfo sound; }

    public string name = "";
    public SoundInfo carShakeSound, finishSound, customCoinSound;
    public ParticleSystem splashParticles;
    public AudioMixerGroup carAudioGroup;
    public HitSoundData[] hitSoundData = new HitSoundData[0];
    public DriveSoundData[] driveSoundData = new DriveSoundData[0];
    public bool useSoundEffectPlayerDistance;
    public AnimationCurve soundDistanceCurve;
    public float soundMaxDistance = 30;
  }
}
