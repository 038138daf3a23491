// Stand-in for the Unity engine's Transform/RectTransform (UnityEngine): hierarchy, positions and scale (no rotation).
using System.Collections.Generic;

namespace UnityEngine {
  public class Transform : Component {
    internal readonly List<Transform> engineChildren = new List<Transform>();
    Transform _parent;
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get => _parent; set => SetParent(value, true); }
    public Transform root => _parent == null ? this : _parent.root;

    public void SetParent(Transform p, bool worldPositionStays = true) {
      if (p == _parent) return;
      Vector3 pos = position, scale = lossyScale;
      if (_parent != null) _parent.engineChildren.Remove(this); else Host.roots.Remove(gameObject);
      _parent = p;
      if (p != null) p.engineChildren.Add(this); else if (!gameObject.engineAsset) Host.roots.Add(gameObject);
      if (worldPositionStays) {
        position = pos;
        var ps = p == null ? Vector3.one : p.lossyScale;
        localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
      }
      gameObject.engineRefreshTree();
    }
    static float div(float a, float b) => b == 0 ? 0 : a / b;

    public void SetSiblingIndex(int i) {
      // A root transform keeps its place in this stub, unlike Unity, where SetSiblingIndex also
      // reorders root objects among the scene's roots.
      if (_parent == null) return;
      _parent.engineChildren.Remove(this);
      _parent.engineChildren.Insert(Mathf.Clamp(i, 0, _parent.engineChildren.Count), this);
    }
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

    public Transform Find(string path) {
      var cur = this;
      foreach (var part in path.Split('/')) {
        cur = cur.engineChildren.Find(c => c.name == part);
        if (cur == null) return null;
      }
      return cur;
    }

    public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
    public Vector3 position {
      get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
      set {
        if (_parent == null) { localPosition = value; return; }
        var d = value - _parent.position; var s = _parent.lossyScale;
        localPosition = new Vector3(div(d.x, s.x), div(d.y, s.y), div(d.z, s.z));
      }
    }
    /// <summary>Kept as set; the stand-in's transforms carry no rotation.</summary>
    public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
    public Vector3 eulerAngles;
  }

  /// <summary>UI transform; no layout is computed.</summary>
  public class RectTransform : Transform { }
}
