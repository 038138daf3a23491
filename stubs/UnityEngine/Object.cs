// Stand-in for the Unity engine's Object base class (UnityEngine): identity, destroyed-is-false, Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    static int nextId;
    readonly int id = ++nextId;
    internal bool engineDead;
    string _name = "";
    public virtual string name { get => _name; set => _name = value; }

    public int GetInstanceID() => id;
    static bool alive(Object o) => !ReferenceEquals(o, null) && !o.engineDead;
    public static implicit operator bool(Object o) => alive(o);
    public static bool operator ==(Object a, Object b) => alive(a) || alive(b) ? ReferenceEquals(a, b) : true;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !alive(this);
    public override int GetHashCode() => id;
    public override string ToString() => alive(this) ? $"{name} ({GetType().FullName})" : "null";

    /// <summary>Destroyed at the end of the frame.</summary>
    public static void Destroy(Object o) { if (alive(o)) Host.destroyQueue.Add(o); }
    public static void Destroy(Object o, float t) => Host.timedDestroys.Add((o, Time.time + t));

    /// <summary>Keeps the root of the object's hierarchy across scene loads.</summary>
    public static void DontDestroyOnLoad(Object o) {
      var go = o as GameObject ?? (o as Component)?.gameObject;
      // For a child object this keeps its root; Unity acts only on root objects and on components
      // of roots, and warns when given a child.
      if (go) go.transform.root.gameObject.engineKeep = true;
    }

    public static T[] FindObjectsOfType<T>() where T : Object =>
      Host.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
    /// <summary>A copy of the object's whole hierarchy: serialized fields copied, references into the
    /// copied hierarchy pointed at the copies; Awake/OnEnable run once it is complete.</summary>
    public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace = false) where T : Object {
      // Anything other than a GameObject or a Component fails this cast and throws; Unity also
      // copies other objects, such as materials.
      var src = original as GameObject ?? ((Component) (object) original).gameObject;
      var map = new Dictionary<object, object>();
      GameObject copy;
      Host.building++;
      try {
        copy = cloneTree(src, map);
        copy.name = src.name + "(Clone)";
        foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) copyFields(c, kv.Value, map, 0);
        copy.transform.SetParent(parent, instantiateInWorldSpace);
      } finally { Host.building--; }
      copy.engineRefreshTree();
      return (T) map[original];
    }

    static GameObject cloneTree(GameObject src, Dictionary<object, object> map) {
      var go = new GameObject(src.name) { tag = src.tag, activeSelf = src.activeSelf };
      map[src] = go;
      var st = src.transform;
      if (st is RectTransform) go.engineUseRect();
      var t = go.transform;
      t.localPosition = st.localPosition; t.localScale = st.localScale; t.eulerAngles = st.eulerAngles;
      map[st] = t;
      foreach (var c in src.engineComponents)
        if (!(c is Transform)) go.engineAttach((Component) (map[c] = Activator.CreateInstance(c.GetType(), true)));
      foreach (var ch in st.engineChildren) cloneTree(ch.gameObject, map).transform.SetParent(t, false);
      return go;
    }

    /// <summary>Unity's serialization rule: public or [SerializeField], not [NonSerialized], static or readonly;
    /// of a serializable type (Unity objects by reference, the rest by value).</summary>
    static void copyFields(object src, object dst, Dictionary<object, object> map, int depth) {
      for (var t = src.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
              (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && serializable(f.FieldType))
            f.SetValue(dst, copyValue(f.GetValue(src), map, depth));
    }

    /// <summary>
    /// Arrays or lists whose elements are themselves arrays or lists pass this check recursively,
    /// but Unity does not serialize such nested collections.
    /// </summary>
    static bool serializable(Type t) =>
      t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
      (t.IsArray && serializable(t.GetElementType())) ||
      (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && serializable(t.GetGenericArguments()[0])) ||
      (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType &&
       !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"));

    static object copyValue(object v, Dictionary<object, object> map, int depth) {
      if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
      if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
      // Plain values nested past this depth come out null in the copy; Unity's serializer uses its
      // own depth limit of ten levels.
      if (depth > 7) return null;
      if (v is Array a) {
        var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
        for (var i = 0; i < a.Length; i++) na.SetValue(copyValue(a.GetValue(i), map, depth + 1), i);
        return na;
      }
      var copy = v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType(), true);
      if (v is IList l) foreach (var e in l) ((IList) copy).Add(copyValue(e, map, depth + 1));
      else copyFields(v, copy, map, depth + 1);
      return copy;
    }
  }
}
