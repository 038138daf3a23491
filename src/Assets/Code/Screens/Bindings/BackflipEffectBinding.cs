/*
 * Plays a text-then-icon effect from one reusable sequence built in Start. The text scales from
 * 2.5x down to normal while fading in over 0.4 s. The icon's own tween then restarts, and at 2.5 s
 * both objects are hidden again. runAnimations replays the sequence, so Start must have run first.
 */
using DG.Tweening;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings {
	public class BackflipEffectBinding : MonoBehaviour, IMB_Start {
		public DOTweenAnimation iconAnim;
		public Image textImage;
		Tween textTween;

		public void Start() {
			disableItems();
			// SetAutoKill(false) keeps the finished sequence alive so Restart can replay it. Pause
			// stops it from playing as soon as it is built.
			textTween = DOTween.Sequence().SetAutoKill(false).Pause()
				.AppendCallback(() => textImage.gameObject.SetActive(true))
				.Insert(
					0, textImage.transform.DOScale(1, 0.4f)
						.ChangeStartValue(Vector3.one * 2.5f).SetEase(Ease.InQuint)
				)
				.Insert(0, textImage.DOFade(1, 0.4f)
					.ChangeStartValue(new Color(0,0,0,0)).SetEase(Ease.Linear))
				.InsertCallback(0.4f, () => {
					iconAnim.gameObject.SetActive(true);
					iconAnim.tween.Restart();
				})
				.InsertCallback(2.5f, disableItems);
		}

		void disableItems() {
			iconAnim.gameObject.SetActive(false);
			textImage.gameObject.SetActive(false);
		}

		public void runAnimations() {
			textTween.Restart();
		}
	}
}
