/*
 * Holds a world's tuning (gravity, camera, car, HP, UI prefab) and the per-level achievement
 * goals, indexed by level number.
 */
using System;
using Assets.Code.Models;
using UnityEngine;

namespace Assets.Code.Screens {
  public class WorldBinding : MonoBehaviour {
    public enum AchievementType { Backflips, Frontflips, Stars, Time }

    [Serializable]
    public class Achievement {
      public AchievementType type;
      /// <summary>Flips or stars to get, or seconds to finish within.</summary>
      public int amount;

      /// <summary>
      /// Example: Time with 60 gives "Finish in 60 seconds"; Backflips with 3 gives "Get 3
      /// backflips".
      /// </summary>
      public string description() =>
        type == AchievementType.Time ? $"Finish in {amount} seconds" : $"Get {amount} {type.ToString().ToLower()}";

      public bool isCompleted(LevelCompletedData data) {
        switch (type) {
          // Passes only if advancedData has an entry with at least amount backflips.
          case AchievementType.Backflips: return data.advancedData.exists(a => a.backflips >= amount);
          case AchievementType.Frontflips: return data.advancedData.exists(a => a.frontflips >= amount);
          case AchievementType.Stars: return data.achievementStars >= amount;
          // Reached only for Time; less-or-equal, so finishing in exactly amount seconds counts.
          default: return data.levelTime <= amount;
        }
      }
    }

    /// <summary>A level's own two achievements, besides finishing and a perfect run.</summary>
    [Serializable]
    public class LevelAchievements {
      public Achievement achievement1 = new Achievement(), achievement2 = new Achievement();
    }

    public int numberOfLevels = 1;
    public float gravity = -9.81f;
    public float initialCameraZoom = -20, cameraSpeedZoom = .2f, cameraY = 2,
      cameraMoveChangeSpeed = 5, cameraZoomChangeSpeed = 2, cameraFarClip = 1000, carZ;
    public int playerStartingHp;
    public BaseCar carPhysics;
    public PlayUI.PlayUI playUIPrefab;
    public Sprite playIcon;
    public LevelAchievements[] achievements = new LevelAchievements[0];

    /// <summary>
    /// An id outside the array, such as 5 with three entries, gets a new LevelAchievements whose
    /// two achievements default to Backflips with amount 0.
    /// </summary>
    public LevelAchievements getAchievements(LevelId id) =>
      id.value >= 0 && id.value < achievements.Length ? achievements[id.value] : new LevelAchievements();
  }
}
