// Replaces the maker's helper library com.beltelor.LORVARELLib.Logger (Log, ILog): leveled log lines
// written to stdout.
using System;

namespace com.beltelor.LORVARELLib.Logger {
  public interface ILog {
    Log.Level level { get; set; }
    bool isVerbose();
    bool isDebug();
    bool isInfo();
    void verbose(object o);
    void debug(object o);
    void info(object o);
    void error(object o);
  }

  public class ConsoleLog : ILog {
    public Log.Level level { get; set; }
    public ConsoleLog(Log.Level level) { this.level = level; }

    public bool isVerbose() => level <= Log.Level.VERBOSE;
    public bool isDebug() => level <= Log.Level.DEBUG;
    public bool isInfo() => level <= Log.Level.INFO;
    public void verbose(object o) => write(Log.Level.VERBOSE, o);
    public void debug(object o) => write(Log.Level.DEBUG, o);
    public void info(object o) => write(Log.Level.INFO, o);
    public void error(object o) => write(Log.Level.ERROR, o);

    void write(Log.Level l, object o) {
      if (l >= level) Console.Out.WriteLine($"[{DateTime.Now:HH:mm:ss.fff}] {l,-7} {o}");
    }
  }

  public static class Log {
    public enum Level : byte { VERBOSE = 10, DEBUG = 20, INFO = 30, WARN = 40, ERROR = 50 }

    /// <summary>The logger behind the static methods; its level decides what is written.</summary>
    public static readonly ILog defaultLogger = new ConsoleLog(Level.DEBUG);

    public static Level level { get => defaultLogger.level; set => defaultLogger.level = value; }
    public static bool isDebug => defaultLogger.isDebug();
    public static bool isInfo => defaultLogger.isInfo();

    /// <summary>Debug line that is kept in release builds.</summary>
    public static void rdebug(object o) => defaultLogger.debug(o);
    public static void info(object o) => defaultLogger.info(o);
    public static void error(object o) => defaultLogger.error(o);
  }
}
