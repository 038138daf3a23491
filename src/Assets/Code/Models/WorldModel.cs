using System;
using System.Collections.Immutable;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Models {
  /// <summary>
  /// A world and the player's standing in it: unlocks (permanent or for a while), progress through
  /// its levels and the achievements held per level, all kept in the player's prefs.
  /// </summary>
  public class WorldModel {
    public readonly WorldBinding binding;
    public readonly string name;
    public readonly ImmutableArray<string> levelScenes;
    public readonly ImmutableArray<CarsSkinModel> carsSkinModels;
    readonly bool unlockedByDefault;
    readonly IRxVal<bool> unlockedAll;
    readonly PrefVal<bool> unlockedPermanently;
    readonly PrefVal<DateTime> unlockedUntil;
    /// <summary>Highest level number completed; 0 when none.</summary>
    public readonly PrefVal<int> completedLevels;
    readonly IRxRef<Option<LevelNumber>> _lastStartedLevel = RxRef.a(F.none<LevelNumber>());
    public IRxVal<Option<LevelNumber>> lastStartedLevel => _lastStartedLevel;

    public WorldModel(
      WorldBinding binding, ImmutableArray<string> levelScenes, bool unlockedByDefault,
      ImmutableArray<CarsSkinModel> carsSkinModels, IRxVal<bool> unlockedAll
    ) {
      this.binding = binding;
      name = binding.name;
      this.levelScenes = levelScenes;
      this.unlockedByDefault = unlockedByDefault;
      this.carsSkinModels = carsSkinModels;
      this.unlockedAll = unlockedAll;
      unlockedPermanently = PrefVal.player.boolean(key("unlocked"), false);
      unlockedUntil = PrefVal.player.dateTime(key("unlockedUntil"), DateTime.MinValue);
      completedLevels = PrefVal.player.integer(key("completedLevels"), 0);
    }

    string key(string what) => $"world_{name}_{what}";
    PrefVal<int> achievementsPref(LevelId id) => PrefVal.player.integer(key($"achievements_{id.value}"), 0);

    public bool isUnlocked => unlockedByDefault || unlockedPermanently.value || unlockedAll.value;
    /// <summary>True while an unlock given for a limited time (e.g. for watching a video) lasts.</summary>
    public bool isUnlockedTimed => DateTime.Now < unlockedUntil.value;

    public void unlockPermanently() => unlockedPermanently.value = true;
    public void unlockTimed(double seconds) => unlockedUntil.value = DateTime.Now.AddSeconds(seconds);

    /// <summary>The first level is always open; each next one opens when the one before is completed.</summary>
    public bool canPlayLevel(LevelNumber level) =>
      level.value >= 1 && level.value <= levelScenes.Length && level.value <= completedLevels.value + 1;

    /// <summary>The level's label is the name of its scene.</summary>
    public string getLevelLabel(LevelNumber level) => levelScenes[level.value - 1];

    public void levelStarted(LevelNumber level) => _lastStartedLevel.value = level.some();

    /// <summary>The world's per-level hooks, run after each of its levels has loaded.</summary>
    public OnLevelLoadCallback[] onLoadCallbacks => binding.GetComponents<OnLevelLoadCallback>();

    /// <summary>
    /// Records a won level as completed. For a run with stunt data, returns the level's
    /// achievements before and after it (the held ones are kept).
    /// </summary>
    public Option<AdvancedLevelResult> levelCompleted(LevelNumber level, LevelCompletedData data) {
      if (data.won && level.value > completedLevels.value) completedLevels.value = level.value;
      return data.advancedData.map(adv => {
        var pref = achievementsPref(level);
        var before = pref.value;
        var achs = binding.getAchievements(level);
        var run = bits(
          data.won, data.won && achs.achievement1.isCompleted(data),
          data.won && achs.achievement2.isCompleted(data), data.won && adv.perfectRun
        );
        pref.value = before | run;
        return new AdvancedLevelResult(unbits(before), unbits(pref.value));
      });
    }

    /// <summary>Level finished, first and second level achievement, perfect run.</summary>
    public Tpl<bool, bool, bool, bool> getCompletedAchievements(LevelId levelId) =>
      unbits(achievementsPref(levelId).value);

    static int bits(bool a, bool b, bool c, bool d) => (a ? 1 : 0) | (b ? 2 : 0) | (c ? 4 : 0) | (d ? 8 : 0);
    static Tpl<bool, bool, bool, bool> unbits(int v) =>
      F.t((v & 1) != 0, (v & 2) != 0, (v & 4) != 0, (v & 8) != 0);

    public override string ToString() => $"{nameof(WorldModel)}[{name}]";
  }

  /// <summary>A world's hook that runs after each of its levels has loaded; put on the world's binding.</summary>
  public abstract class OnLevelLoadCallback : MonoBehaviour {
    public abstract void run();
  }
}
