using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;

namespace com.beltelor.LORVARELGame.Init {
  public static class DelayedInitSubsystem {
    public static IDelayedInitSubsystem<MapResult> a<Source, MapResult>(
      Future<Source> backing, Fn<Option<Source>> readCached,
      Fn<Source, Option<MapResult>> mapper,
      string name, ILog log
    ) => new DelayedInitSubsystem<Source, MapResult>(backing, readCached, mapper, name, log);
  }

  /**
   * Creates a new subsystem from a future which does not have a value at the same time this type
   * is initialized.
   *
   * For example, `ConfigSubsystem` uses this since we use it as a delayed init subsystem but we
   * still need to access it before Unity has gotten a chance to download it.
   **/
  public class DelayedInitSubsystem<Source, MapResult> : IDelayedInitSubsystem<MapResult>, ITryInitSubsystem {
    public Future<MapResult> future { get; }
    readonly Future<Source> backing;
    readonly Fn<Option<Source>> readCached;
    readonly Promise<MapResult> promise;
    readonly Fn<Source, Option<MapResult>> mapper;
    readonly string name;
    readonly ILog log;
    bool mapperReturnedNone;

    public DelayedInitSubsystem(
      Future<Source> backing, Fn<Option<Source>> readCached,
      Fn<Source, Option<MapResult>> mapper,
      string name,
      ILog log
    ) {
      // The future is created unfinished and completes only inside tryInit, so callers can hold it
      // before any data arrives.
      future = Future<MapResult>.async(out promise);
      this.backing = backing;
      this.readCached = readCached;
      this.mapper = mapper;
      this.name = name;
      this.log = log;
    }

    public void tryInit() {
      // Once completed or refused, the subsystem never calls the mapper again, so every caller
      // sees the same result.
      if (mapperReturnedNone) {
        if (log.isDebug()) 
          log.debug($"{name} not trying to init, mapper returned None before!");
      }
      else if (future.isCompleted) {
        if (log.isDebug())
          log.debug($"{name} already initialized!");
      }
      else {
        // The backing future wins over the cache. When neither has a value the loop body doesn't
        // run and a later call can try again.
        foreach (var source in backing.value || readCached()) {
          if (log.isDebug()) {
            // Rechecks the backing future, which gives the same source the loop picked.
            var srcName = backing.value.isDefined 
              ? "backing future" 
              : "cache";
            log.debug($"Initializing {name} from {srcName}");
          }

          var result = mapper(source);
          if (result.isDefined) promise.complete(result.get);
          else mapperReturnedNone = true;
        }
      }
    }
  }
}
