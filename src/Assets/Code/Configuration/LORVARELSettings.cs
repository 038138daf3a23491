using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Configuration {
  /// <summary>Global game state that other systems read.</summary>
  public static class LORVARELSettings {
    /// <summary>The active screen and the intent it was opened with.</summary>
    public static Option<ScreenChangeData> currentScreen;
  }
}
