using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Models {
  /// <summary>Sits on the "Level" object of every level scene; announces the scene's start.</summary>
  public class Level : MonoBehaviour {
    public static event System.Action<Level> onLevelStart;

    /// <summary>Height of the level's bottom; the camera and the fall-out line are measured from it.</summary>
    public float bottomLineZ;
    public WorldBindingLevelPart worldBindingLp;
    public bool useFinishDelay;
    public float finishDelaySeconds;

    public void Start() {
      onLevelStart?.Invoke(this);
    }
  }
}
