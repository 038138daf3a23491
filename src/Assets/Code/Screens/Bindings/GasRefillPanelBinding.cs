/*
 * Holds references for a refill panel. freeRefillEnabled shows either the free refill button alone
 * or the buy and video buttons together, never both groups at once.
 */
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings {
    public class GasRefillPanelBinding : MonoBehaviour {
        public Text timeUntilRefill;
        public UIClickForwarder freeRefill, buyRefill, watchVideo;
        public GameObject closeButton;

        public void freeRefillEnabled(bool enabled) {
            freeRefill.gameObject.SetActive(enabled);
            buyRefill.gameObject.SetActive(!enabled);
            watchVideo.gameObject.SetActive(!enabled);
        }
    }
}
