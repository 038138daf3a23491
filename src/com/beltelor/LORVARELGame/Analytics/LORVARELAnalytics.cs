using System.Linq;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>The game's analytics: each reported event is written to the log.</summary>
  public class LORVARELAnalytics {
    /// <param name="reportToMixpanel">false keeps the event out of the Mixpanel backend.</param>
    public void report(AnalyticsEvent e, bool reportToMixpanel = true) =>
      Log.info($"Analytics{(reportToMixpanel ? "" : " (not to Mixpanel)")}: {e}");
  }

  /// <summary>An event: its class name and its named values.</summary>
  public abstract class AnalyticsEvent {
    readonly (string name, object value)[] data;

    protected AnalyticsEvent(params (string name, object value)[] data) { this.data = data; }

    public override string ToString() =>
      $"{GetType().Name}[{string.Join(", ", data.Select(d => $"{d.name}: {d.value}"))}]";
  }
}
