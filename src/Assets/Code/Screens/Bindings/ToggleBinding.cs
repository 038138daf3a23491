/*
 * Base class for on/off buttons. It exposes the object's UI clicks as an observable and shows
 * whenEnabled or whenDisabled to match a state. Either object may be left unassigned.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
    public class ToggleBinding : MonoBehaviour {
		[Header("Optional")]
        public GameObject whenEnabled, whenDisabled;

        public void setEnabled(bool enabled) {
            // Unity's null check skips an optional object that was left unassigned in the
            // Inspector.
            if (whenEnabled) {
                whenEnabled.SetActive(enabled);
            }

            if (whenDisabled) {
                whenDisabled.SetActive(!enabled);
            }
        }

        public IObservable<Unit> uiClick => gameObject.uiClick();
    }
}
