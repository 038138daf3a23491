// Replaces the maker's helper library com.beltelor.LORVARELLib.Extensions: small extension methods
// on strings, collections, values and engine objects.

using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class StringExts {
    public static bool isEmpty(this string s) => s.Length == 0;
    /// <summary>The string cut to at most maxLength characters.</summary>
    public static string trimTo(this string s, int maxLength) => s.Length > maxLength ? s.Substring(0, maxLength) : s;
  }

  public static class CollectionExts {
    public static IEnumerable<A> Yield<A>(this A a) { yield return a; }
    public static IEnumerable<A> flatten<A>(this IEnumerable<IEnumerable<A>> e) => e.SelectMany(a => a);
    public static string asString<A>(this IEnumerable<A> e) => $"[{string.Join(", ", e)}]";

    public static Option<A> max<A>(this IEnumerable<A> e, IComparer<A> comparer) {
      var r = Option<A>.None;
      foreach (var a in e) if (r.isEmpty || comparer.Compare(a, r.get) > 0) r = F.some(a);
      return r;
    }

    public static Option<V> get<K, V>(this IDictionary<K, V> d, K key) =>
      d.TryGetValue(key, out var v) ? F.some(v) : Option<V>.None;
  }

  public static class ValueExts {
    public static B mapVal<A, B>(this A a, Fn<A, B> f) => f(a);
    /// <summary>Calls f with a, gives a.</summary>
    public static A tap<A>(this A a, System.Action<A> f) { f(a); return a; }
  }

  public static class UnityExts {
    /// <summary>The object's UIClickForwarder (added if missing) onClick stream.</summary>
    public static IObservable<Unit> uiClick(this GameObject go) {
      var f = go.GetComponent<UIClickForwarder>();
      return (f ? f : go.AddComponent<UIClickForwarder>()).onClick;
    }
    public static IObservable<Unit> uiClick(this Component c) => c.gameObject.uiClick();

    /// <summary>An instance of the prefab, under parent if given.</summary>
    public static A clone<A>(this A prefab, Transform parent = null) where A : Object =>
      Object.Instantiate(prefab, parent);

    public static Vector3 with3(this Vector3 v, float? x = null, float? y = null, float? z = null) =>
      new Vector3(x ?? v.x, y ?? v.y, z ?? v.z);
  }

  public static class SceneExts {
    /// <summary>Components of type A on every object of the scene, inactive ones included.</summary>
    public static IEnumerable<A> findObjectsOfTypeAll<A>(Scene scene) =>
      scene.GetRootGameObjects().SelectMany(go => go.GetComponentsInChildren<A>(true));
  }
}
