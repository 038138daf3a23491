/*
 * Three player preference switches; sounds and music start on, accelerometer controls start off.
 */
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Screens {
  public static class Settings {
    public static readonly PrefVal<bool>
      soundsEnabled = PrefVal.player.boolean("Settings.soundsEnabled", true),
      musicEnabled = PrefVal.player.boolean("Settings.musicEnabled", true),
      accelerometerControls = PrefVal.player.boolean("Settings.accelerometerControls", false);
  }
}
