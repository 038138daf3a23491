using System;
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.Advanced {
  /// <summary>Icons of the achievements: one per achievement type, plus level finished and perfect run.</summary>
  public class AchievementIcons : MonoBehaviour {
    [Serializable]
    public struct TypeIcon {
      public WorldBinding.AchievementType type;
      public Sprite icon;
    }

    public Sprite levelFinished, perfect;
    public TypeIcon[] icons = new TypeIcon[0];

    /// <summary>null when no icon is set for the type.</summary>
    public Sprite iconByType(WorldBinding.AchievementType type) {
      foreach (var i in icons) if (Equals(i.type, type)) return i.icon;
      return null;
    }
  }

  /// <summary>Marks a collectable star in a level; the car picks it up once.</summary>
  public class AchievementStar : MonoBehaviour { }
}
