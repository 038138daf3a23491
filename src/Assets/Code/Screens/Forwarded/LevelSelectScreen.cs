/*
 * Makes a button for each level from 1 to the world's numberOfLevels and routes each click through
 * levelClicked, which pushes the level here but can be overridden. tick locks the buttons of
 * levels the world says cannot be played.
 */
using System.Collections.Generic;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  public class LevelSelectScreen : ForwardedScreen, IScreenElementTick {
    public UIClickForwarder levelButtonPrefab;
    public Transform levelButtonsParent;

    public readonly Subject<LevelNumber> levelClick = new Subject<LevelNumber>();
    readonly Dictionary<LevelNumber, UIClickForwarder> buttons = new Dictionary<LevelNumber, UIClickForwarder>();

    protected override void init() {
      for (var i = 1; i <= world.binding.numberOfLevels; i++) {
        // Declared inside the loop body, so each click handler keeps its own level.
        var level = new LevelNumber(i);
        buttons[level] = MenuButtons.make(levelButtonPrefab, levelButtonsParent, $"Level {i}", () => levelClicked(level));
      }
      tick();
    }

    protected virtual void levelClicked(LevelNumber level) => levelClick.push(level);

    public void tick() {
      foreach (var kv in buttons) MenuButtons.setLocked(kv.Value, !world.canPlayLevel(kv.Key));
    }
  }
}
