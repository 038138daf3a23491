/*
 * init makes one button per item and colour pair, e.g. 3 items and 4 colours give 12, grouped by
 * item. It reruns tick whenever unlockedAll changes. A click on an unlocked button stores the
 * pair, serialized as PonyItemData, in a player pref and sparkles the button; a click on a locked
 * one is pushed to onLockedItemClick. tick sets each button's lock look and marks the button whose
 * data matches the stored value.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Pony;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// Every item in every colour. A click on an unlocked one equips it (kept in the prefs); a locked
  /// one goes to onLockedItemClick (the buy-all offer). Buying all unlocks every item.
  /// </summary>
  public class PonyCustomizeScreen : Screen {
    [Serializable]
    public class Item {
      public string name, atlasRegion;
      public float iconScale = 1;
      public PonyItemButton.LockType lockType;
    }

    [Serializable]
    public class ColorData {
      public int index;
      public Color colorDark, colorLight;
      public Material material;
    }

    public class ItemWithColor {
      public readonly Item item;
      public readonly ColorData colorData;
      public ItemWithColor(Item item, ColorData colorData) { this.item = item; this.colorData = colorData; }
    }

    public Item[] items = new Item[0];
    public ColorData[] colors = new ColorData[0];
    public PonyItemButton itemButtonPrefab;
    public Transform itemsParent;
    public UIClickForwarder play, buyAll;

    public readonly Subject<ItemWithColor> onLockedItemClick = new Subject<ItemWithColor>();
    readonly List<PonyItemButton> buttons = new List<PonyItemButton>();
    IRxVal<bool> unlockedAll;
    /// <summary>The equipped item, as PonyItemData.serialize() gives it; empty when none is.</summary>
    PrefVal<string> equipped;

    public void init(IRxVal<bool> unlockedAll, IRxVal<Option<LORVARELAds>> ads, ITLPIAB iab) {
      this.unlockedAll = unlockedAll;
      equipped = PrefVal.player.str("pony_equipped", "");
      foreach (var item in items) foreach (var color in colors) {
        // button is declared inside the loop, so each click handler gets its own button.
        var button = Instantiate(itemButtonPrefab, itemsParent, false);
        // Names join the item name and colour index, e.g. "Hat 2".
        button.gameObject.name = $"{item.name} {color.index}";
        button.gameObject.SetActive(true);
        button.item = new ItemWithColor(item, color);
        button.gameObject.uiClick().subscribe(_ => clicked(button));
        buttons.Add(button);
      }
      unlockedAll.subscribeWhileAlive(this, _ => tick());
    }

    /// <summary>
    /// Buying all overrides each item's own lock type.
    /// </summary>
    PonyItemButton.LockType lockOf(ItemWithColor i) => unlockedAll.value ? PonyItemButton.LockType.UNLOCKED : i.item.lockType;

    void clicked(PonyItemButton button) {
      if (lockOf(button.item) != PonyItemButton.LockType.UNLOCKED) {
        onLockedItemClick.push(button.item);
        return;
      }
      equipped.value = new PonyItemData(button.item).serialize();
      button.sparkle();
      // Redraws every button, so the one equipped before loses its mark.
      tick();
    }

    public override void tick() {
      var current = equipped.value == "" ? F.none<PonyItemData>() : F.some(new PonyItemData(equipped.value));
      foreach (var b in buttons) {
        b.setLockType(lockOf(b.item));
        // Compares the stored data with each button's own, so the mark follows the pref.
        b.setEquipped(current.exists(new PonyItemData(b.item)));
      }
    }
  }
}
