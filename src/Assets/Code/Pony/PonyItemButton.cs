/*
 * Shows one customization item as a button. Assigning item pushes the item's atlas region, two
 * colors, material and icon scale into the renderer. Separate calls toggle the equipped marker,
 * the free and premium lock badges, and the sparkle effect. Setting item to null blanks the region
 * and hides both lock badges, but leaves the equipped marker, colors and scale as they were.
 */
using Assets.Code.Screens;
using Assets.Code.Spine;
using UnityEngine;

namespace Assets.Code.Pony {
    public class PonyItemButton : MonoBehaviour {
        public SpineAtlasRenderer atlasRenderer;
        public GameObject equippedImage;
        public GameObject getFreeImage;
        public GameObject getPremiumImage;
        public ParticleSystem sparkles;

        PonyCustomizeScreen.ItemWithColor _item;
        public PonyCustomizeScreen.ItemWithColor item {
            get { return _item; }
            set {
                _item = value;
                if (_item == null) {
                    atlasRenderer.setAtlasRegion(string.Empty);
                    // UNLOCKED hides both lock badges, so an empty slot never shows a purchase
                    // prompt.
                    setLockType(LockType.UNLOCKED);
                }
                else {
                    atlasRenderer.setAtlasRegion(_item.item.atlasRegion);
                    atlasRenderer.set2Colors(_item.colorData.colorDark, _item.colorData.colorLight);
                    atlasRenderer.setMaterialPrototype(_item.colorData.material);

                    // The base size is 20 units per axis times the item's iconScale; for example,
                    // an iconScale of 0.5 gives a local scale of 10 on each axis.
                    atlasRenderer.transform.localScale = Vector3.one * 20 * _item.item.iconScale;
                }
            }
        }

        public void setEquipped(bool equipped) {
            equippedImage.SetActive(equipped);
        }

        public void setLockType(LockType lockType) {
            // Each badge is active only for its own lock type, so UNLOCKED turns both off.
            getFreeImage.SetActive(lockType == LockType.GET_FREE);
            getPremiumImage.SetActive(lockType == LockType.GET_PREMIUM);
        }

        public void sparkle() {
            // The particle system is optional, and Unity's null check skips the effect when none
            // is assigned.
            if (sparkles) sparkles.Play();
        }

        public enum LockType { UNLOCKED, GET_FREE, GET_PREMIUM }
    }
}
