// Stand-in for the Unity engine's GameObject/Component/Behaviour (UnityEngine): components, activity, lookup by path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public sealed class GameObject : Object {
    internal readonly List<Component> engineComponents = new List<Component>();
    internal bool engineKeep, engineAsset;
    public Transform transform { get; private set; }
    public bool activeSelf { get; internal set; } = true;
    /// <summary>
    /// Any string is accepted as a tag here; Unity throws when a tag that is not defined in the
    /// project's tag list is assigned.
    /// </summary>
    public string tag = "Untagged";

    public GameObject(string name, params Type[] components) {
      this.name = name;
      engineAttach(transform = new Transform());
      Host.roots.Add(this);
      foreach (var t in components) AddComponent(t);
    }

    public bool activeInHierarchy =>
      !engineDead && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public bool CompareTag(string t) => tag == t;

    internal void engineAttach(Component c) { c.gameObject = this; engineComponents.Add(c); }
    /// <summary>Swaps the Transform for a RectTransform, as Unity does for UI objects.</summary>
    internal void engineUseRect() {
      var old = transform;
      transform = new RectTransform { gameObject = this, localPosition = old.localPosition, localScale = old.localScale };
      engineComponents[engineComponents.IndexOf(old)] = transform;
      foreach (var ch in old.engineChildren.ToArray()) ch.SetParent(transform, false);
      var parent = old.parent;
      if (parent != null) { old.SetParent(null, false); transform.SetParent(parent, false); }
    }

    public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));
    public Component AddComponent(Type type) {
      if (type == typeof(RectTransform) && !(transform is RectTransform)) engineUseRect();
      if (typeof(Transform).IsAssignableFrom(type)) return transform;
      var c = (Component) Activator.CreateInstance(type, true);
      engineAttach(c);
      if (c is MonoBehaviour mb) mb.engineRefresh();
      return c;
    }

    public T GetComponent<T>() => engineComponents.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => engineComponents.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
    /// <summary>This object and its descendants, depth first (inactive branches only if asked).</summary>
    internal IEnumerable<GameObject> tree(bool includeInactive) =>
      !includeInactive && !activeInHierarchy ? Enumerable.Empty<GameObject>() :
      new[] { this }.Concat(transform.engineChildren.ToArray().SelectMany(c => c.gameObject.tree(includeInactive)));

    public void SetActive(bool value) {
      if (activeSelf == value) return;
      activeSelf = value;
      engineRefreshTree();
    }

    /// <summary>Runs Awake/OnEnable/OnDisable for behaviours whose state changed (not while a scene or copy is built).</summary>
    internal void engineRefreshTree() {
      if (Host.building > 0) return;
      foreach (var mb in tree(true).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray()) mb.engineRefresh();
    }

    static IEnumerable<GameObject> all() => Host.roots.ToArray().SelectMany(r => r.tree(false));
    /// <summary>
    /// An unknown tag gives an empty array here, where Unity throws because the tag is not defined.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => all().Where(g => g.tag == tag).ToArray();

    /// <summary>"A/B/C" from a root; a name without '/' matches any active object.</summary>
    public static GameObject Find(string path) {
      if (!path.Contains('/')) return all().FirstOrDefault(g => g.name == path);
      var parts = path.TrimStart('/').Split('/');
      foreach (var r in Host.roots.ToArray().Where(r => r.name == parts[0] && r.activeInHierarchy)) {
        var t = r.transform.Find(string.Join("/", parts.Skip(1)));
        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
      }
      return null;
    }
  }

  public class Component : Object {
    GameObject _go;
    public GameObject gameObject { get => _go; internal set => _go = value; }
    public Transform transform => _go.transform;
    public override string name { get => _go.name; set => _go.name = value; }
    public bool CompareTag(string t) => _go.CompareTag(t);
    public T GetComponent<T>() => _go.GetComponent<T>();
    public T[] GetComponents<T>() => _go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
  }

  public class Behaviour : Component {
    [SerializeField] bool _enabled = true;
    public bool enabled {
      get => _enabled;
      set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) mb.engineRefresh(); }
    }
    public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
  }
}
