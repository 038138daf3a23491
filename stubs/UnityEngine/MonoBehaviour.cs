// Stand-in for the Unity engine's MonoBehaviour and coroutines (UnityEngine): messages called by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
  public class MonoBehaviour : Behaviour {
    internal bool engineAwoken, engineOn, engineStarted;
    internal readonly List<Coroutine> engineCoroutines = new List<Coroutine>();

    /// <summary>Awake once active in a scene, then OnEnable/OnDisable as the state flips.</summary>
    internal void engineRefresh() {
      if (engineDead || Host.building > 0) return;
      var active = gameObject.activeInHierarchy && !gameObject.transform.root.gameObject.engineAsset;
      if (active && !engineAwoken) { engineAwoken = true; engineSend("Awake"); }
      var should = active && enabled && !engineDead;
      if (should && !engineOn) { engineOn = true; engineSend("OnEnable"); }
      else if (!should && engineOn) {
        engineOn = false;
        // Deactivating the object stops its coroutines (disabling the component alone does not).
        if (!active) StopAllCoroutines();
        engineSend("OnDisable");
      }
    }

    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    internal void engineSend(string msg, object arg = null) {
      var key = (GetType(), msg);
      if (!methods.TryGetValue(key, out var m)) {
        for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
          foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if (mi.Name == msg && mi.GetParameters().Length == (arg == null ? 0 : 1) && !mi.IsAbstract) { m = mi; break; }
        methods[key] = m;
      }
      if (m == null) return;
      try {
        // Any message whose method returns an IEnumerator starts a coroutine here; Unity runs only
        // some messages, such as Start, as coroutines, and never Awake or Update.
        if (m.Invoke(this, arg == null ? null : new[] { arg }) is IEnumerator e) StartCoroutine(e);
      } catch (TargetInvocationException ex) {
        Debug.LogError(ex.InnerException);
      }
    }

    public Coroutine StartCoroutine(IEnumerator routine) {
      if (!gameObject.activeInHierarchy) {
        Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
        return null;
      }
      var c = new Coroutine(routine);
      engineCoroutines.Add(c);
      c.advance();
      if (c.done) engineCoroutines.Remove(c);
      return c;
    }
    public void StopCoroutine(Coroutine c) { if (c != null) { c.done = true; engineCoroutines.Remove(c); } }
    public void StopAllCoroutines() { foreach (var c in engineCoroutines.ToArray()) StopCoroutine(c); }
  }

  public sealed class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  /// <summary>A running coroutine: yield null waits a frame, WaitForSeconds scaled time, a Coroutine its end;
  /// a yielded IEnumerator runs nested in place.</summary>
  public sealed class Coroutine {
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done;
    float resumeAt;
    int frame;
    Coroutine waitFor;

    internal Coroutine(IEnumerator routine) { stack.Push(routine); }

    /// <summary>Resumes in a later frame than the one it last ran in.</summary>
    internal bool ready => !done && frame < Time.frameCount && Time.time >= resumeAt && (waitFor == null || waitFor.done);

    internal void advance() {
      waitFor = null;
      frame = Time.frameCount;
      while (!done && stack.Count > 0) {
        var top = stack.Peek();
        try { if (!top.MoveNext()) { stack.Pop(); continue; } }
        catch (Exception e) { Debug.LogError(e); done = true; return; }
        switch (top.Current) {
          case WaitForSeconds w: resumeAt = Time.time + w.seconds; return;
          case Coroutine c: if (c.done) continue; waitFor = c; return;
          case IEnumerator e: stack.Push(e); continue;
          default: return;
        }
      }
      done = true;
    }
  }
}
