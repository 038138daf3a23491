using Assets.Code.Screens;

namespace com.beltelor.LORVARELGame.Analytics.helpers {
  public static class ScreenAnalyticsExts {
    /// <summary>The screen's name in analytics (for callers that hold a class, not an IScreen).</summary>
    public static string analyticsScreenName(this IScreen screen) => screen.analyticsScreenName();
  }
}
