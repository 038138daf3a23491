using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>A subsystem that can be asked to initialise.</summary>
  public interface ITryInitSubsystem {
    void tryInit();
  }

  /// <summary>A subsystem whose future completes once it has initialised.</summary>
  public interface IDelayedInitSubsystem<A> : ITryInitSubsystem {
    Future<A> future { get; }
  }

  public static class DelayedInitSubsystemExts {
    /// <summary>A subsystem initialised from this future's value, or else from readCached.</summary>
    public static IDelayedInitSubsystem<MapResult> a<Source, MapResult>(
      this Future<Source> backing, Fn<Option<Source>> readCached,
      Fn<Source, Option<MapResult>> mapper, string name, ILog log
    ) => DelayedInitSubsystem.a(backing, readCached, mapper, name, log);
  }
}
