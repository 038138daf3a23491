/*
 * Holds serialized references to the winnings box's UI parts: click forwarders for the box and the
 * double-coins control, the coin text, box images, DOTween animations and particle effects. It has
 * no behaviour of its own, and WinningBoxRc extends it.
 */
#region

using com.beltelor.LORVARELLib.Components;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Code.Currency {
    public class WinningsBox : MonoBehaviour {
        public UIClickForwarder box;
        public UIClickForwarder doubleCoins;
        public Text coinAmountText;
        public CarButtonWon carButton;

        public Image boxClosed;

        public Image boxOpenCoins;

        public DOTweenAnimation boxPopAnimation;
        public DOTweenAnimation doubleUpAnimation;
        public DOTweenAnimation doubleAdAnimation;

        public ParticleSystem openingFlash;
        public ParticleSystem openingFlashBang;
        public ParticleSystem glitter;
        public Image spinningShine;
        public Image shine;
    }
}
