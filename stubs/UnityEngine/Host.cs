// Stand-in for the Unity player loop (UnityEngine): the frame loop and input that the example host and tests drive.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public static class Host {
    /// <summary>Length of one frame in seconds.</summary>
    public static float frameSeconds = 1f / 30;
    internal static readonly List<GameObject> roots = new List<GameObject>();
    internal static readonly List<Object> destroyQueue = new List<Object>();
    internal static readonly List<(Object o, float at)> timedDestroys = new List<(Object, float)>();
    /// <summary>While above zero Awake/OnEnable wait: a scene or a copy is being built, or the host is between
    /// frames (what it builds then wakes at the next step, as a loaded scene's objects do).</summary>
    internal static int building = 1;
    static void inFrame(System.Action a) { building--; try { a(); } finally { building++; } }
    static float fixedAcc;
    /// <summary>Makes go a prefab (an asset): outside every scene, never awake, not destroyed by loads;
    /// Instantiate gives live copies.</summary>
    public static GameObject prefab(GameObject go) {
      go.engineAsset = true;
      roots.Remove(go);
      return go;
    }

    static List<MonoBehaviour> behaviours() {
      var res = new List<MonoBehaviour>();
      foreach (var r in roots.ToArray()) res.AddRange(r.GetComponentsInChildren<MonoBehaviour>());
      return res;
    }
    static void send(string msg) { foreach (var mb in behaviours()) if (mb.engineOn && mb.engineStarted) mb.engineSend(msg); }

    /// <summary>One frame: Awake/OnEnable for new objects, Start, FixedUpdate and physics at the fixed step,
    /// Update, coroutines, tweens, end-of-frame destroys and scene loads.</summary>
    public static void step() => inFrame(frame);
    static void frame() {
      Time.frameCount++;
      Time.realtimeSinceStartup += frameSeconds;
      var dt = frameSeconds * Time.timeScale;
      Time.time += dt;
      foreach (var r in roots.ToArray()) r.engineRefreshTree();
      foreach (var mb in behaviours())
        if (mb.engineOn && !mb.engineStarted) { mb.engineStarted = true; mb.engineSend("Start"); }
      fixedAcc += dt;
      Time.deltaTime = Time.fixedDeltaTime;
      while (fixedAcc >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0) {
        fixedAcc -= Time.fixedDeltaTime;
        send("FixedUpdate");
        Physics2D.simulate(Time.fixedDeltaTime);
      }
      Time.deltaTime = dt;
      send("Update");
      foreach (var mb in behaviours())
        foreach (var c in mb.engineCoroutines.ToArray())
          if (c.ready) { c.advance(); if (c.done) mb.engineCoroutines.Remove(c); }
      DG.Tweening.DOTween.tick(dt);
      foreach (var d in timedDestroys.ToArray())
        if (Time.time >= d.at) { timedDestroys.Remove(d); Object.Destroy(d.o); }
      while (destroyQueue.Count > 0) { var o = destroyQueue[0]; destroyQueue.RemoveAt(0); destroyNow(o); }
      SceneManager.loadPending();
      Input.keys.Clear();
    }

    public static void run(float seconds) {
      for (var t = 0f; t < seconds - 1e-4f; t += frameSeconds) step();
    }

    /// <summary>OnDisable/OnDestroy, then the object (with its components and children) is gone.</summary>
    internal static void destroyNow(Object o) {
      if (!o) return;
      if (o is GameObject go) {
        foreach (var g in go.tree(true).Reverse().ToArray()) {
          foreach (var c in g.engineComponents.ToArray()) destroyNow(c);
          g.engineDead = true;
        }
        go.transform.parent?.engineChildren.Remove(go.transform);
        roots.Remove(go);
        return;
      }
      if (o is MonoBehaviour mb) {
        mb.StopAllCoroutines();
        if (mb.engineOn) { mb.engineOn = false; mb.engineSend("OnDisable"); }
        if (mb.engineAwoken) mb.engineSend("OnDestroy");
      }
      o.engineDead = true;
      if (o is Component c2 && !(o is Transform)) c2.gameObject.engineComponents.Remove(c2);
    }

    static void pointer<H>(GameObject go, System.Action<H, PointerEventData> send) {
      if (!go || !go.activeInHierarchy || EventSystem.current && !EventSystem.current.isActiveAndEnabled) return;
      // As Unity's event system does, the event goes to the nearest object up the hierarchy that handles it.
      for (var t = go.transform; t != null; t = t.parent) {
        var hs = t.gameObject.GetComponents<H>();
        if (hs.Length == 0) continue;
        foreach (var h in hs) if (!(h is Behaviour b) || b.enabled) send(h, new PointerEventData(EventSystem.current));
        return;
      }
    }
    public static void click(GameObject go) => inFrame(() => pointer<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d)));
    public static void pointerDown(GameObject go) => inFrame(() => pointer<IPointerDownHandler>(go, (h, d) => h.OnPointerDown(d)));
    public static void pointerUp(GameObject go) => inFrame(() => pointer<IPointerUpHandler>(go, (h, d) => h.OnPointerUp(d)));

    /// <summary>The key counts as pressed down during the next frame.</summary>
    public static void keyDown(KeyCode key) => Input.keys.Add(key);
    public static void tilt(float x) => Input.acceleration = new Vector3(x, Input.acceleration.y, Input.acceleration.z);

    /// <summary>Destroys every object and clears scenes, time, input and tweens.</summary>
    public static void reset() {
      foreach (var r in roots.ToArray()) destroyNow(r);
      roots.Clear(); destroyQueue.Clear(); timedDestroys.Clear(); Input.keys.Clear(); Physics2D.contacts.Clear();
      building = 1; fixedAcc = 0;
      SceneManager.clear();
      DG.Tweening.DOTween.KillAll();
      Time.reset();
      Input.acceleration = new Vector3(0, 0, -1);
    }
  }
}
