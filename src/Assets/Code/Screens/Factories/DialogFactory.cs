/*
 * Builds modal dialogs from one pool of ModalDialog instances made from a prefab under a parent
 * transform. Each dialog starts through ModalDialog.run with its text, one or two buttons as a
 * These pair, the pool, and the action that back runs.
 */
using Assets.Code.Screens.Dialog;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens.Factories {
  public class DialogFactory {
    public readonly Pool<ModalDialog> pool;

    public DialogFactory(ModalDialog dialogPrefab, Transform parent) {
      pool = new Pool<ModalDialog>(dialogPrefab, parent);
    }

    static ButtonData button(string text, ModalDialog.ButtonColor color, BA_Code code) =>
      new ButtonData(new ButtonCommonData(text, color), code);

    /// <summary>A message with one button that closes it.</summary>
    public ModalDialog createShortInfo(string text, string buttonText, ModalDialog.ButtonColor color) {
      // An action that does nothing, so the button and back only close the dialog.
      var close = new BA_Code(() => { });
      return ModalDialog.run(text, new These<ButtonData, ButtonData>(F.some(button(buttonText, color, close)), F.none<ButtonData>()), pool, close);
    }

    /// <summary>True on yes; no and back give false.</summary>
    public Future<bool> createYesNo(string text) => Future<bool>.async(p => {
      // No and back share this action, so both complete the future with false.
      var no = new BA_Code(() => p.complete(false));
      ModalDialog.run(text, new These<ButtonData, ButtonData>(
        button("Yes", ModalDialog.ButtonColor.GREEN, new BA_Code(() => p.complete(true))),
        button("No", ModalDialog.ButtonColor.ORANGE, no)
      ), pool, no);
    });
  }
}
