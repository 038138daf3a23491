/*
 * Makes one button per world and pushes that world on worldClick when its button is pressed. Each
 * tick shows the lock on worlds that are neither unlocked nor timed-unlocked.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public class WorldSelectScreen : Screen {
    public UIClickForwarder worldButtonPrefab, buyAll;
    public Transform worldButtonsParent;

    public readonly Subject<WorldModel> worldClick = new Subject<WorldModel>();
    readonly Dictionary<WorldModel, UIClickForwarder> buttons = new Dictionary<WorldModel, UIClickForwarder>();

    public void init(ImmutableArray<WorldModel> worlds) {
      // Indexer assignment, so a world listed twice keeps only its last button in the map.
      foreach (var w in worlds) buttons[w] = MenuButtons.make(worldButtonPrefab, worldButtonsParent, w.name, () => worldClick.push(w));
      // Runs once here so the lock marks are right before the first regular tick.
      tick();
    }

    public override void tick() {
      foreach (var kv in buttons) MenuButtons.setLocked(kv.Value, !kv.Key.isUnlocked && !kv.Key.isUnlockedTimed);
    }
  }
}
