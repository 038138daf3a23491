/*
 * Drives one star effect. animate restarts the tween from the beginning, fires particles and plays
 * an optional sound after soundEffectDelay seconds. setActive pauses the tween and either jumps it
 * to the one-second point or rewinds it, without playing. Particles are cleared each time the
 * object is enabled.
 */
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using DG.Tweening;
using Assets.Code.Sounds;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Screens.Bindings {
	public class StarWithParticlesBinding : MonoBehaviour, IMB_OnEnable {
		public DOTweenAnimation animation;
		public ParticleSystem particles;
		public SoundInfo soundEffect;
		public float soundEffectDelay;

        public void animate() {
            animation.DORestart(false);
            animation.DOPlay();
			particles.Play();
			ASync.WithDelay(soundEffectDelay, () => {
				// The sound is optional and is checked only when the delay ends.
				if (soundEffect) soundEffect.play();
			});
		}

        public void setActive(bool active) {
            animation.DOPause();
            if (active) {
                animation.DOGoto(1f);
            }
            else {
                animation.DORewind();
            }
        }

        public void OnEnable() {
	        // Clearing here stops particles left over from an earlier burst from showing when the
	        // star is enabled again.
	        particles.Clear();
        }
    }
}
