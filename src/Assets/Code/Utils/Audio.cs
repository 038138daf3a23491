using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>A short sound (pickups, menus) with its volume.</summary>
  public class Audio : MonoBehaviour {
    public AudioClip clip;
    public float volume = 1;
  }

  /// <summary>Shortcut keys for testing; only in the editor and debug builds.</summary>
  public static class TestingShortcuts {
    public static bool enabled => Application.isEditor || Debug.isDebugBuild;
  }
}
