/*
 * Holds references to a pause panel's buttons and its on/off and check indicators. It has no
 * behavior of its own, so all toggling of these objects happens outside this class.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
	public class AdvancedPausePanelBinding : MonoBehaviour {
		public GameObject sound;
		public GameObject music;
		public GameObject tilt;
		public GameObject touch;
		public GameObject home;
		public GameObject restart;
		public GameObject resume;
		public GameObject tiltCheck;
		public GameObject touchCheck;
		public GameObject soundOn;
		public GameObject soundOff;
		public GameObject musicOn;
		public GameObject musicOff;
	}
}
