/*
 * One achievement row made of a label, a check marker and an icon. The icon's sprite comes from a
 * shared icon pack, chosen by achievement type or set to the pack's fixed level-finished or
 * perfect sprite.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens.Bindings {
	public class AchievementInfoBinding : MonoBehaviour {
		public Text text;
		/// <summary>
		/// Data serialized under the field name "star" still loads into this field.
		/// </summary>
		[FormerlySerializedAs("star")]
		public GameObject checkActive;
		public Image icon;

		public Advanced.AchievementIcons iconPack;

		public void setIconAchievement(WorldBinding.AchievementType type) {
			icon.sprite = iconPack.iconByType(type);
		}

		public void setIconLevelFinished() {
			icon.sprite = iconPack.levelFinished;
		}

		public void setIconPerfect() {
			icon.sprite = iconPack.perfect;
		}
	}
}
