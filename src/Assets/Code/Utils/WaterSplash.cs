using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Put on a water trigger: whatever falls in makes the current world's splash.</summary>
  public class WaterSplash : MonoBehaviour {
    static ParticleSystem splashPrefab;

    /// <summary>Sets the splash of the world being played; null for none.</summary>
    public static void initWorld(ParticleSystem splashParticles) => splashPrefab = splashParticles;

    public void OnTriggerEnter2D(Collider2D other) {
      if (!splashPrefab) return;
      var splash = Instantiate(splashPrefab);
      splash.transform.position = other.transform.position;
      splash.Play();
    }
  }
}
