/*
 * Reuses UI components and builds menu buttons. Pool keeps released instances on a stack and hands
 * them back before instantiating new copies under its parent. MenuButtons makes a fresh, labelled
 * copy of a click-forwarder prefab and shows or hides its lock mark.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens {
  public class Pool<A> where A : Component {
    readonly A prefab;
    readonly Transform parent;
    readonly Stack<A> free = new Stack<A>();

    public Pool(A prefab, Transform parent) { this.prefab = prefab; this.parent = parent; }

    public A take() {
      var a = free.Count > 0 ? free.Pop() : Object.Instantiate(prefab, parent, false);
      // Moving to the last sibling puts a reused item after the ones already taken, so sibling
      // order follows take order.
      a.transform.SetAsLastSibling();
      a.gameObject.SetActive(true);
      return a;
    }

    public void release(A a) {
      // Deactivated, not destroyed; take pops it and activates it again.
      a.gameObject.SetActive(false);
      free.Push(a);
    }
  }

  public static class MenuButtons {
    /// <summary>An active copy of the prefab, named and labelled with the name.</summary>
    public static UIClickForwarder make(UIClickForwarder prefab, Transform parent, string name, Action onClick) {
      var b = Object.Instantiate(prefab, parent, false);
      b.gameObject.name = name;
      b.gameObject.SetActive(true);
      // Passing true also finds a Text on an inactive child.
      var label = b.GetComponentInChildren<Text>(true);
      if (label) label.text = name;
      b.onClick.subscribe(_ => onClick());
      return b;
    }

    /// <summary>Shows the button's child named "Lock" when locked.</summary>
    public static void setLocked(Component button, bool locked) {
      var mark = button.transform.Find("Lock");
      if (mark) mark.gameObject.SetActive(locked);
    }
  }
}
