using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// One factor of the game's time scale; the scale is the product of the active factors (e.g. an
  /// active 0 pauses the game).
  /// </summary>
  public class TimeScaleMultiplier {
    static readonly List<TimeScaleMultiplier> all = new List<TimeScaleMultiplier>();
    public readonly float multiplier;
    bool _active;

    TimeScaleMultiplier(float multiplier) { this.multiplier = multiplier; }

    public static TimeScaleMultiplier a(float multiplier, bool active) {
      var m = new TimeScaleMultiplier(multiplier);
      all.Add(m);
      m.active = active;
      return m;
    }

    public bool active {
      get => _active;
      set {
        _active = value;
        var scale = 1f;
        foreach (var m in all) if (m._active) scale *= m.multiplier;
        Time.timeScale = scale;
      }
    }
  }
}
