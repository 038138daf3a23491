using System;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Screens.enums {
  public enum ScreensEnum {
    Start, WorldSelect, CarSelect, LevelSelect, Play, LevelFinished, Loading, Settings, NoAds,
    ParentalGate, WorldUnlock, CarUnlock, Lottery, BuyCoins, BuyBox, DailyRewards, PonyCustomize
  }

  public static class ScreensEnumExts {
    /// <summary>
    /// Takes names as screens derive them ("World Select", "Car Select Forwarder") or enum names;
    /// spaces, case and a trailing "Forwarder" do not matter.
    /// </summary>
    public static Option<ScreensEnum> parseScreensEnum(this string name) {
      var s = (name ?? "").Replace(" ", "");
      if (s.EndsWith("Forwarder", StringComparison.Ordinal)) s = s.Substring(0, s.Length - 9);
      ScreensEnum e;
      return s.Length > 0 && char.IsLetter(s[0]) && Enum.TryParse(s, true, out e) ? F.some(e) : F.none<ScreensEnum>();
    }
  }
}
