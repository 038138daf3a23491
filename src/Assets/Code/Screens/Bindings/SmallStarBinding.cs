/*
 * Shows exactly one of two objects, the active one or the inactive one, as chosen by setActive.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
	public class SmallStarBinding : MonoBehaviour {
		public GameObject activeGO;
		public GameObject inactiveGO;

		public void setActive(bool active) {
			activeGO.SetActive(active);
			inactiveGO.SetActive(!active);
		}
	}
}
