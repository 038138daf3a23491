// Replaces the maker's helper library com.beltelor.LORVARELLib.Utilities (ITiming, TimingNoOp,
// ITimeContext, TimeContext): scope timing and the clock that futures wait on.
using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELLib.Utilities {
  public interface ITiming {
    void openScope(string name);
    void closeScope();
    /// <summary>This timing if the log writes at the given level, else a no-op one.</summary>
    ITiming ifLogLevel(Log.Level level, ILog log);
  }

  public class TimingNoOp : ITiming {
    public static readonly TimingNoOp instance = new TimingNoOp();
    public void openScope(string name) { }
    public void closeScope() { }
    public ITiming ifLogLevel(Log.Level level, ILog log) => this;
  }

  public interface ITimeContext {
    Duration passedSinceStartup { get; }
    /// <summary>Runs act once the duration has passed.</summary>
    void after(Duration duration, Action act);
  }

  /// <summary>The engine's real-time clock; waits run in the frame loop.</summary>
  public class TimeContext : ITimeContext {
    public static readonly TimeContext DEFAULT = new TimeContext();
    public static ITimeContext orDefault(ITimeContext tc) => tc ?? DEFAULT;

    public Duration passedSinceStartup => Duration.fromSeconds(UnityEngine.Time.realtimeSinceStartup);
    public void after(Duration duration, Action act) => ASync.WithDelay(duration.seconds, act);
  }
}
