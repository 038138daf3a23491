// Stand-in for DOTween's animation components (DG.Tweening): DOTweenAnimation and DOTweenPath set up in the inspector.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  /// <summary>Builds its tween on Awake (playing at once when autoPlay) and controls it.</summary>
  public abstract class ABSAnimationComponent : MonoBehaviour {
    public float duration = 1, delay;
    public Ease easeType = Ease.OutQuad;
    public bool autoPlay = true, autoKill = true;
    public Tween tween;

    protected abstract Tween createTween();

    void Awake() {
      tween = createTween().SetDelay(delay).SetEase(easeType).SetAutoKill(autoKill).SetTarget(this);
      if (!autoPlay) tween.Pause();
    }

    public void DOPlay() => tween?.Play();
    public void DOPause() => tween?.Pause();
    public void DORestart(bool fromHere = false) => tween?.Restart();
    public void DORewind() => tween?.Rewind();
    public void DOGoto(float elapsedPosition, bool andPlay = false) => tween?.Goto(elapsedPosition, andPlay);
  }

  public enum DOTweenAnimationType { None, Move, Scale, Fade }

  /// <summary>Moves to, scales to (endValueV3) or fades its Graphic to (endValueFloat); None just takes its duration.</summary>
  public class DOTweenAnimation : ABSAnimationComponent {
    public DOTweenAnimationType animationType;
    public Vector3 endValueV3;
    public float endValueFloat;

    protected override Tween createTween() {
      switch (animationType) {
        case DOTweenAnimationType.Move: return transform.DOMove(endValueV3, duration);
        case DOTweenAnimationType.Scale: return transform.DOScale(endValueV3, duration);
        case DOTweenAnimationType.Fade: return GetComponent<Graphic>().DOFade(endValueFloat, duration);
        default: return new Tweener(() => 0f, _ => { }, 1f, duration);
      }
    }
  }

  /// <summary>Moves the object from where it is through the waypoints (world positions), an equal time per segment.</summary>
  public class DOTweenPath : ABSAnimationComponent {
    public List<Vector3> wps = new List<Vector3>();

    protected override Tween createTween() {
      var pts = new List<Vector3> { transform.position };
      pts.AddRange(wps);
      return new Tweener(() => 0f, v => {
        var f = (float) v * (pts.Count - 1);
        var i = System.Math.Min((int) f, System.Math.Max(pts.Count - 2, 0));
        transform.position = pts.Count < 2 ? pts[0] : Vector3.Lerp(pts[i], pts[i + 1], f - i);
      }, 1f, duration);
    }
  }
}
