/*
 * Makes one button per car skin of the world and pushes the clicked car to carClick; tick redraws
 * each button's lock look from whether its car is unlocked.
 */
using System.Collections.Generic;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  public class CarSelectScreen : ForwardedScreen, IScreenElementTick {
    public UIClickForwarder carButtonPrefab;
    public Transform carButtonsParent;

    public readonly Subject<CarsSkinModel> carClick = new Subject<CarsSkinModel>();
    readonly Dictionary<CarsSkinModel, UIClickForwarder> buttons = new Dictionary<CarsSkinModel, UIClickForwarder>();

    protected override void init() {
      // buttons.Count is read before the new entry is added, so the labels run Car 1, Car 2 and so
      // on.
      foreach (var car in world.carsSkinModels)
        buttons[car] = MenuButtons.make(carButtonPrefab, carButtonsParent, $"Car {buttons.Count + 1}", () => carClick.push(car));
      // Sets the lock looks at once, before any outside tick.
      tick();
    }

    public void tick() {
      foreach (var kv in buttons) MenuButtons.setLocked(kv.Value, !kv.Key.isUnlocked.value);
    }
  }
}
