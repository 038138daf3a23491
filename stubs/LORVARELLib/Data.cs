// Replaces the maker's helper library com.beltelor.LORVARELLib.Data (Duration, FRange, PrefVal):
// time spans, float ranges and player preferences kept as files under the persistent data path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.Data {
  public struct Duration : IEquatable<Duration>, IComparable<Duration> {
    public static readonly IComparer<Duration> comparable = Comparer<Duration>.Default;
    public static readonly Duration zero = new Duration(0);

    public readonly int millis;
    public Duration(int millis) { this.millis = millis; }

    public static Duration fromSeconds(int seconds) => new Duration(seconds * 1000);
    public static Duration fromSeconds(float seconds) => new Duration((int) Math.Round(seconds * 1000));

    public float seconds => millis / 1000f;

    public static Duration operator +(Duration a, Duration b) => new Duration(a.millis + b.millis);
    public static Duration operator -(Duration a, Duration b) => new Duration(a.millis - b.millis);
    public static bool operator <(Duration a, Duration b) => a.millis < b.millis;
    public static bool operator >(Duration a, Duration b) => a.millis > b.millis;
    public static bool operator <=(Duration a, Duration b) => a.millis <= b.millis;
    public static bool operator >=(Duration a, Duration b) => a.millis >= b.millis;
    public static bool operator ==(Duration a, Duration b) => a.millis == b.millis;
    public static bool operator !=(Duration a, Duration b) => a.millis != b.millis;

    public int CompareTo(Duration o) => millis.CompareTo(o.millis);
    public bool Equals(Duration o) => millis == o.millis;
    public override bool Equals(object o) => o is Duration d && Equals(d);
    public override int GetHashCode() => millis;
    public override string ToString() => $"{seconds.ToString(CultureInfo.InvariantCulture)}s";
  }

  public static class DurationExts {
    public static Duration seconds(this int s) => Duration.fromSeconds(s);
    public static Duration seconds(this float s) => Duration.fromSeconds(s);
    public static Duration minutes(this int m) => Duration.fromSeconds(m * 60);
  }

  public class FRange {
    public readonly float from, to;
    public FRange(float from, float to) { this.from = from; this.to = to; }
    public override string ToString() => $"FRange({from}..{to})";
  }

  /// <summary>A stored preference; setting value writes it to its file at once.</summary>
  public class PrefVal<A> : RxRef<A> {
    public readonly string key;
    public PrefVal(string key, A value, Func<A, string> serialize) : base(value) {
      this.key = key;
      subscribe(v => PrefVal.write(key, serialize(v)));
    }
  }

  public static class PrefVal {
    public static readonly PrefValStorage player = new PrefValStorage();

    static string path(string key) {
      var dir = Path.Combine(UnityEngine.Application.persistentDataPath, "prefs");
      Directory.CreateDirectory(dir);
      foreach (var c in Path.GetInvalidFileNameChars()) key = key.Replace(c, '_');
      return Path.Combine(dir, key);
    }

    internal static string read(string key) {
      var p = path(key);
      return File.Exists(p) ? File.ReadAllText(p) : null;
    }
    internal static void write(string key, string value) => File.WriteAllText(path(key), value);
  }

  public class PrefValStorage {
    /// <summary>uploadable: whether it may go to a cloud backup (kept locally here).</summary>
    public PrefVal<bool> boolean(string key, bool defaultValue, bool uploadable = false) =>
      create(key, defaultValue, b => b ? "true" : "false", s => s == "true");

    public PrefVal<int> integer(string key, int defaultValue, bool uploadable = false) =>
      create(key, defaultValue, i => i.ToString(CultureInfo.InvariantCulture), s => int.Parse(s, CultureInfo.InvariantCulture));

    public PrefVal<string> str(string key, string defaultValue, bool uploadable = false) =>
      create(key, defaultValue, s => s, s => s);

    public PrefVal<DateTime> dateTime(string key, DateTime defaultValue, bool uploadable = false) =>
      create(key, defaultValue, d => d.Ticks.ToString(CultureInfo.InvariantCulture), s => new DateTime(long.Parse(s, CultureInfo.InvariantCulture)));

    static PrefVal<A> create<A>(string key, A defaultValue, Func<A, string> serialize, Func<string, A> deserialize) {
      var s = PrefVal.read(key);
      return new PrefVal<A>(key, s == null ? defaultValue : deserialize(s), serialize);
    }
  }
}
