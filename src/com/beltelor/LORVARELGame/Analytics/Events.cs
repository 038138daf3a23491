/*
 * Defines the game's analytics events. Each passes its named values to AnalyticsEvent, whose
 * ToString renders them as "ClassName[key: value, ...]". Values are stored as objects, so Options,
 * Durations, enums and the nested Data classes appear through their own ToString. Only
 * AE_Loader_ReportConfigState turns its value into text before storing it.
 */
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_ScreenView : AnalyticsEvent {
    public AE_ScreenView(string screen) : base(("screen", screen)) { }
  }

  public class AE_UIButtonClick : AnalyticsEvent {
    public AE_UIButtonClick(string button) : base(("button", button)) { }
    /// <summary>
    /// This overload adds the screen on which the button was clicked.
    /// </summary>
    public AE_UIButtonClick(string button, string screen) : base(("button", button), ("screen", screen)) { }
  }

  public class AE_CarSelected : AnalyticsEvent {
    /// <summary>
    /// locked records whether the car was locked when it was picked.
    /// </summary>
    public AE_CarSelected(string car, bool locked) : base(("car", car), ("locked", locked)) { }
  }

  public class AE_WorldSelected : AnalyticsEvent {
    public AE_WorldSelected(string world, bool locked) : base(("world", world), ("locked", locked)) { }
  }

  public class AE_LevelStarted : AnalyticsEvent {
    public AE_LevelStarted(string level) : base(("level", level)) { }
  }

  public class AE_RVWatchedForWorld : AnalyticsEvent {
    public AE_RVWatchedForWorld(string world) : base(("world", world)) { }
  }

  public class AE_NotEnoughCoins : AnalyticsEvent {
    public AE_NotEnoughCoins(string reason, string world) : base(("reason", reason), ("world", world)) { }
  }

  public class AE_WorldUnlockConfirmation : AnalyticsEvent {
    /// <summary>
    /// Coins is the only method, and it is rendered by its enum name.
    /// </summary>
    public enum Method { Coins }

    public AE_WorldUnlockConfirmation(string world, Method method, bool confirmed, int price)
      : base(("world", world), ("method", method), ("confirmed", confirmed), ("price", price)) { }
  }

  public class AE_LORVARELAds_OGuryFetchExpired : AnalyticsEvent {
    public AE_LORVARELAds_OGuryFetchExpired(Duration waited) : base(("waited", waited)) { }
  }

  public class AE_Loader_ConfigFetchInBackground : AnalyticsEvent {
    /// <summary>
    /// Rendered as "&lt;host&gt; in &lt;time&gt;" inside the fetched Option.
    /// </summary>
    public class Data {
      public readonly string host;
      public readonly Duration time;
      public Data(string host, Duration time) { this.host = host; this.time = time; }
      public override string ToString() => $"{host} in {time}";
    }

    /// <summary>
    /// fetched is None when there is nothing to report and Some with the host and time otherwise.
    /// </summary>
    public AE_Loader_ConfigFetchInBackground(string config, Option<Data> fetched)
      : base(("config", config), ("fetched", fetched)) { }
  }

  public class AE_Loader_ReportConfigState : AnalyticsEvent {
    /// <summary>
    /// The state is folded to text: None gives "not loaded", a Failure gives "failed: " followed by
    /// its semicolon-joined errors (or "no URLs to fetch from"), and a config gives just "loaded",
    /// without its JSON.
    /// </summary>
    public AE_Loader_ReportConfigState(
      string config, Option<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> state, bool cached
    ) : base(
      ("config", config),
      ("state", state.fold("not loaded", e => e.fold(f => $"failed: {f}", _ => "loaded"))),
      ("cached", cached)
    ) { }
  }

  public class AE_Loader_InitCfg_LORVARELGame : AnalyticsEvent {
    public AE_Loader_InitCfg_LORVARELGame(bool cacheExisted) : base(("cacheExisted", cacheExisted)) { }
  }

  public class AE_Loader_GeocodingInBackground : AnalyticsEvent {
    /// <summary>
    /// Rendered as "&lt;url&gt; in &lt;time&gt;".
    /// </summary>
    public class Data {
      public readonly string url;
      public readonly Duration time;
      public Data(string url, Duration time) { this.url = url; this.time = time; }
      public override string ToString() => $"{url} in {time}";
    }

    public AE_Loader_GeocodingInBackground(Option<Data> succeeded) : base(("succeeded", succeeded)) { }
  }

  public class AE_Loader_GeocodingInForeground : AnalyticsEvent {
    /// <param name="time">None when the wait expired.</param>
    public AE_Loader_GeocodingInForeground(bool cached, Option<Duration> time)
      : base(("cached", cached), ("time", time)) { }
  }

  public class AE_Loader_GeocodeCacheUpdate : AnalyticsEvent {
    public AE_Loader_GeocodeCacheUpdate(GeocodeResult result) : base(("result", result)) { }
  }

  public class AE_Purchase : AnalyticsEvent {
    /// <summary>
    /// error is recorded with every purchase, whether or not it succeeded.
    /// </summary>
    public AE_Purchase(string item, string screen, bool success, string error)
      : base(("item", item), ("screen", screen), ("success", success), ("error", error)) { }
  }
}
