// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): scenes are what the host registered.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
  public struct Scene {
    public string name { get; }
    internal Scene(string name) { this.name = name; }
    /// <summary>Root objects of this scene (not those kept by DontDestroyOnLoad).</summary>
    public GameObject[] GetRootGameObjects() {
      var res = new List<GameObject>();
      foreach (var r in Host.roots) if (!r.engineKeep) res.Add(r);
      return res.ToArray();
    }
  }

  public static class SceneManager {
    static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
    static Scene active = new Scene("");
    static int? pending;

    /// <summary>Host side: what a scene contains. The build index is the order of registration.</summary>
    public static void register(string sceneName, Action build) {
      var i = scenes.FindIndex(s => s.name == sceneName);
      if (i >= 0) scenes[i] = (sceneName, build); else scenes.Add((sceneName, build));
    }

    public static Scene GetActiveScene() => active;

    /// <summary>Loads at the end of the frame, as Unity does.</summary>
    public static void LoadScene(string sceneName) => LoadScene(scenes.FindIndex(s => s.name == sceneName), sceneName);
    public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, "#" + sceneBuildIndex);
    static void LoadScene(int i, string label) {
      if (i >= 0 && i < scenes.Count) pending = i;
      else Debug.LogError($"Scene '{label}' couldn't be loaded: it is not registered");
    }

    /// <summary>Destroys the roots not kept by DontDestroyOnLoad, then builds the scene; Awake/OnEnable follow the build.</summary>
    internal static void loadPending() {
      if (pending == null) return;
      var i = pending.Value;
      pending = null;
      foreach (var r in Host.roots.ToArray()) if (!r.engineKeep) Host.destroyNow(r);
      active = new Scene(scenes[i].name);
      Host.building++;
      try { scenes[i].build(); } finally { Host.building--; }
      foreach (var r in Host.roots.ToArray()) r.engineRefreshTree();
    }

    internal static void clear() { scenes.Clear(); pending = null; active = new Scene(""); }
  }
}
