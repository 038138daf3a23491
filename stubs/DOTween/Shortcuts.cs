// Stand-in for DOTween's shortcut methods (DG.Tweening): tweens on transforms and UI graphics.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public static class ShortcutExtensions {
    public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
    public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
      new Tweener(() => t.localScale, v => t.localScale = (Vector3) v, endValue, duration).SetTarget(t);
    /// <summary>
    /// This takes no snapping argument, unlike DOTween's DOMove, which has an optional one.
    /// </summary>
    public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
      new Tweener(() => t.position, v => t.position = (Vector3) v, endValue, duration).SetTarget(t);

    /// <summary>Tweens the color's alpha.</summary>
    public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
      new Tweener(() => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, (float) v), endValue, duration).SetTarget(g);
  }
}
