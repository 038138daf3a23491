/*
 * Shows pooled dialogs with a message and up to two buttons, keeping open ones in one shared list
 * with the newest last. run takes a dialog from the pool, fills it and adds it to the list; a
 * button click or dismiss ends in close, which removes it, drops its click subscriptions, returns
 * it to the pool and then runs the chosen code, if any.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Dialog {
  /// <summary>Code run by a dialog button or on dismissing the dialog.</summary>
  public class BA_Code {
    public readonly Action action;
    public BA_Code(Action action) { this.action = action; }
  }

  public class ButtonCommonData {
    public readonly string text;
    public readonly ModalDialog.ButtonColor color;
    public ButtonCommonData(string text, ModalDialog.ButtonColor color) { this.text = text; this.color = color; }
  }

  public class ButtonData {
    public readonly ButtonCommonData common;
    public readonly BA_Code action;
    public ButtonData(ButtonCommonData common, BA_Code action) { this.common = common; this.action = action; }
  }

  /// <summary>
  /// A message with one or two buttons over everything. A button closes it and runs its code; back
  /// closes the newest open dialog and runs the dismiss code.
  /// </summary>
  public class ModalDialog : MonoBehaviour {
    public enum ButtonColor { GREEN, ORANGE }
    /// <summary>
    /// Indexed by the ButtonColor value, so the order here must match the enum: GREEN first, then
    /// ORANGE.
    /// </summary>
    static readonly Color[] colors = { new Color(.3f, .8f, .3f), new Color(1f, .6f, 0f) };

    public Text text;
    public UIClickForwarder button1, button2;
    public Text button1Text, button2Text;
    public Image button1Image, button2Image;

    static readonly List<ModalDialog> open = new List<ModalDialog>();
    Pool<ModalDialog> pool;
    BA_Code onDismiss;
    readonly List<ISubscription> subs = new List<ISubscription>();

    public static ModalDialog run(string text, These<ButtonData, ButtonData> buttons, Pool<ModalDialog> pool, BA_Code onDismiss) {
      var d = pool.take();
      d.pool = pool;
      d.onDismiss = onDismiss;
      d.text.text = text;
      d.setup(d.button1, d.button1Text, d.button1Image, buttons.thisValue);
      d.setup(d.button2, d.button2Text, d.button2Image, buttons.thatValue);
      open.Add(d);
      return d;
    }

    /// <returns>true if a dialog was open</returns>
    public static bool handleBack() {
      if (open.Count == 0) return false;
      // The last dialog added that is still open is the one closed.
      open[open.Count - 1].dismiss();
      return true;
    }

    void setup(UIClickForwarder button, Text label, Image image, Option<ButtonData> dataOpt) {
      button.gameObject.SetActive(dataOpt.isSome);
      foreach (var data in dataOpt) {
        label.text = data.common.text;
        if (image) image.color = colors[(int) data.common.color];
        // Each subscription is kept so close can drop it before the dialog goes back to the pool;
        // otherwise a reused dialog would still run old actions.
        subs.Add(button.onClick.subscribe(_ => close(data.action)));
      }
    }

    public void dismiss() => close(onDismiss);

    void close(BA_Code code) {
      // A close on a dialog no longer in the list does nothing, so its code runs at most once per
      // run.
      if (!open.Remove(this)) return;
      foreach (var sub in subs) sub.unsubscribe();
      subs.Clear();
      pool.release(this);
      code?.action();
    }
  }
}
