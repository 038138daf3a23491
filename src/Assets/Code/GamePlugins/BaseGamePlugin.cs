using Assets.Code.Models;
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.GamePlugins {
  /// <summary>A world's extra gameplay: put on the world's binding, set up on each level start.</summary>
  public abstract class BaseGamePlugin : MonoBehaviour {
    public abstract void init(WorldBinding world, PlayScreen playScreen, BaseCar car);
  }
}
