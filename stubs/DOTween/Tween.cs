// Stand-in for the DOTween tweening library (DG.Tweening): tweens, sequences and the frame update that runs them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening {
  public delegate void TweenCallback();
  public enum Ease { Linear, OutQuad, InQuint }

  public abstract class Tween {
    internal float duration, delay, delayLeft, position;
    internal bool autoKill = true, playing = true, complete, killed;
    internal Ease ease = Ease.OutQuad;
    internal TweenCallback onComplete;
    internal Object target;

    /// <summary>Sets the state at pos seconds into the tween (0..duration).</summary>
    internal abstract void apply(float pos);

    public void Restart() { delayLeft = delay; Goto(0, true); }
    public void Rewind() => Goto(0);
    public void Goto(float to, bool andPlay = false) {
      if (killed) return;
      seek(Mathf.Clamp(to, 0, duration));
      complete = to >= duration && duration > 0;
      playing = andPlay && !complete;
    }

    internal virtual void seek(float pos) { position = pos; apply(pos); }

    internal void tick(float dt) {
      if (!playing || killed) return;
      if (delayLeft > 0) {
        delayLeft -= dt;
        if (delayLeft > 0) return;
        dt = -delayLeft; delayLeft = 0;
      }
      if (position + dt < duration) { seek(position + dt); return; }
      seek(duration);
      playing = false; complete = true;
      onComplete?.Invoke();
      if (autoKill) killed = true;
    }

    internal float eased(float pos) {
      var t = duration > 0 ? Mathf.Clamp01(pos / duration) : 1;
      return ease == Ease.Linear ? t : ease == Ease.InQuint ? t * t * t * t * t : 1 - (1 - t) * (1 - t);
    }
  }

  /// <summary>Tween of one value (float or Vector3) from its start (read when the tween first runs, or set) to an end.</summary>
  public class Tweener : Tween {
    readonly Func<object> getter;
    readonly Action<object> setter;
    object start, end;
    bool startRead;

    internal Tweener(Func<object> getter, Action<object> setter, object end, float duration) {
      this.getter = getter; this.setter = setter; this.end = end; this.duration = duration;
      DOTween.active.Add(this);
    }

    /// <summary>A Color start for a float (alpha) tween gives its alpha.</summary>
    public Tweener ChangeStartValue(object newStartValue) {
      start = newStartValue is Color c && end is float ? c.a : newStartValue;
      startRead = true;
      return this;
    }

    /// <summary>Runs from the given end value back to the current one (set at once).</summary>
    internal void from() {
      var current = getter();
      start = end; end = current; startRead = true;
      apply(0);
    }

    internal override void apply(float pos) {
      if (!startRead) { start = getter(); startRead = true; }
      var t = eased(pos);
      switch (end) {
        case float e: setter((float) start + (e - (float) start) * t); break;
        case Vector3 e: setter((Vector3) start + (e - (Vector3) start) * t); break;
      }
    }
  }

  /// <summary>Tweens and callbacks placed on one timeline.</summary>
  public sealed class Sequence : Tween {
    readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
    float last = -1;

    internal Sequence() { ease = Ease.Linear; DOTween.active.Add(this); }

    public Sequence Insert(float atPosition, Tween t) {
      DOTween.active.Remove(t);
      items.Add((atPosition, t, null));
      duration = Mathf.Max(duration, atPosition + t.delay + t.duration);
      return this;
    }
    public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);
    public Sequence InsertCallback(float atPosition, TweenCallback callback) {
      items.Add((atPosition, null, callback));
      duration = Mathf.Max(duration, atPosition);
      return this;
    }

    internal override void seek(float pos) {
      if (pos < position || pos == 0) last = -1;
      base.seek(pos);
    }

    /// <summary>Nested tweens are left alone before their start (unless rewinding); callbacks fire as their time is passed.</summary>
    internal override void apply(float pos) {
      foreach (var (at, tween, callback) in items.ToArray()) {
        if (tween == null) { if (last < at && pos >= at) callback(); continue; }
        var local = pos - at - tween.delay;
        if (local < 0 && last >= 0) continue;
        tween.position = Mathf.Clamp(local, 0, tween.duration);
        tween.apply(tween.position);
        var end = at + tween.delay + tween.duration;
        if (last < end && pos >= end) tween.onComplete?.Invoke();
      }
      last = pos;
    }
  }

  public static class DOTween {
    internal static readonly List<Tween> active = new List<Tween>();

    public static Sequence Sequence() => new Sequence();

    public static void KillAll() {
      foreach (var t in active) t.killed = true;
      active.Clear();
    }

    /// <summary>Advances every playing tween (killing those whose target is destroyed); run once a frame by the engine stand-in.</summary>
    internal static void tick(float dt) {
      foreach (var t in active.ToArray()) {
        if (!ReferenceEquals(t.target, null) && !t.target) t.killed = true;
        if (t.killed) active.Remove(t); else t.tick(dt);
      }
    }
  }

  public static class TweenSettingsExtensions {
    public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = t.delayLeft = delay; return t; }
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    public static T Play<T>(this T t) where T : Tween { if (!t.killed && !t.complete) t.playing = true; return t; }
    public static T From<T>(this T t) where T : Tweener { t.from(); return t; }
    internal static T SetTarget<T>(this T t, Object target) where T : Tween { t.target = target; return t; }
  }
}
