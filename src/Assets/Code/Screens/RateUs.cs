/*
 * Opens a two-button modal dialog from a shared pool, keeping the open dialog in a field and the
 * rated flag in a static preference value. init must run before show, since it sets the pool, the
 * interval and the starting time.
 */
using Assets.Code.Configuration;
using Assets.Code.Screens.Dialog;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using Btn = Assets.Code.Screens.Dialog.ButtonData;

namespace Assets.Code.Screens {
  /// <summary>
  /// Asks to rate the game: at most once per the configured interval (counted from init, then
  /// from the last prompt), and never again once rated.
  /// </summary>
  public class RateUs : MonoBehaviour {
    /// <summary>
    /// Static, so every RateUs reads and writes the same flag.
    /// </summary>
    static readonly PrefVal<bool> rated = PrefVal.player.boolean("RateUs.rated", false);

    Pool<ModalDialog> pool;
    float interval, lastShown;
    Option<ModalDialog> dialog;

    public void init(Future<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon, Pool<ModalDialog> pool) {
      this.pool = pool;
      interval = gameConfigCommon.rateUs.interval.seconds;
      lastShown = Time.realtimeSinceStartup;
    }

    public void show() {
      // Example: interval 300 and init at 10 s; show at 200 s returns because 190 < 300, and show
      // at 320 s opens the prompt and sets lastShown to 320.
      if (rated.value || dialog.isSome || Time.realtimeSinceStartup - lastShown < interval) return;
      lastShown = Time.realtimeSinceStartup;
      // Clearing dialog lets show open a prompt again and makes hide return false; rate calls it
      // first so both buttons clear it.
      var later = new BA_Code(() => dialog = F.none<ModalDialog>());
      var rate = new BA_Code(() => {
        later.action();
        rated.value = true;
        Log.info("Rate us: rated");
      });
      dialog = F.some(ModalDialog.run("Do you like the game? Please rate us!", new These<Btn, Btn>(
        new Btn(new ButtonCommonData("Rate", ModalDialog.ButtonColor.GREEN), rate),
        new Btn(new ButtonCommonData("Later", ModalDialog.ButtonColor.ORANGE), later)
      ), pool, later));
    }

    /// <returns>true if the prompt was showing</returns>
    public bool hide() {
      var open = dialog.isSome;
      foreach (var d in dialog) d.dismiss();
      return open;
    }
  }
}
