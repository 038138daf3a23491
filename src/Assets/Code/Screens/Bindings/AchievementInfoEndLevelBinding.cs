/*
 * Extends an achievement row with one more marker object for callers to toggle.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
	public class AchievementInfoEndLevelBinding : AchievementInfoBinding {
        public GameObject checkGotPreviously;
	}
}
