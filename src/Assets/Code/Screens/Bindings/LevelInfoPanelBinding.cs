/*
 * Fills a level info panel with four achievement rows. The first and last rows get fixed labels in
 * Awake and fixed icons. The middle two take their description and icon from the level's two
 * configured achievements. setLevel sets all four check markers from the world model's completion
 * flags.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Screens.Bindings {
	public class LevelInfoPanelBinding : MonoBehaviour, IMB_Awake {
		public Text levelName;
		public AchievementInfoBinding achievement1;
		public AchievementInfoBinding achievement2;
		public AchievementInfoBinding achievement3;
		public AchievementInfoBinding achievement4;
		public GameObject playButton;
		public GameObject closeButton;

		public void setLevel(LevelId levelId, WorldModel world) {
			// The id value is zero-based, so id 0 is shown as "Level 1".
			levelName.text = "Level " + (levelId.value + 1);

			var achs = world.binding.getAchievements(levelId);
			var completed = world.getCompletedAchievements(levelId);
			// Completion flags _1 to _4 map to rows 1 to 4 in the same order.
			achievement1.checkActive.SetActive(completed._1);
			achievement2.checkActive.SetActive(completed._2);
			achievement3.checkActive.SetActive(completed._3);
			achievement4.checkActive.SetActive(completed._4);

			// The configured achievements are offset by one row, because row 1 is the fixed
			// level-completed entry and row 4 is the fixed perfect-run entry.
			achievement2.text.text = achs.achievement1.description();
			achievement3.text.text = achs.achievement2.description();

			achievement1.setIconLevelFinished();
			achievement2.setIconAchievement(achs.achievement1.type);
			achievement3.setIconAchievement(achs.achievement2.type);
			achievement4.setIconPerfect();
		}

		public void Awake() {
			achievement1.text.text = "Level Completed";
			achievement4.text.text = "Perfect Run";
		}
	}
}
