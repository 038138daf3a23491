/*
 * Sets up the start screen with a logo, a play icon and a late replacement logo, and routes the
 * back button to the rate-us prompt. init must run before handleBack, which uses the stored
 * RateUs.
 */
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class StartScreen : Screen {
    public UIClickForwarder start;
    public Image playIcon;
    public Transform logoParent;
    /// <summary>Optional: shows the replacement logo texture once it has arrived.</summary>
    public RawImage logoReplacement;
    RateUs rateUs;

    public override bool backButtonEnabled(GameFlavor flavor) => false;

    public void init(
      RateUs rateUs, Future<LORVARELConfig> lorvarelConfig, GameObject logoUiPrefab, Sprite playIcon,
      Future<Texture2D> mainLogoTextureReplacement
    ) {
      this.rateUs = rateUs;
      // The logo prefab is optional; without it nothing is added under logoParent.
      if (logoUiPrefab) Instantiate(logoUiPrefab, logoParent, false);
      this.playIcon.sprite = playIcon;
      mainLogoTextureReplacement.onComplete(tex => {
        // Unity's bool check is also false for an image that is unset or destroyed, so a texture
        // that arrives then is dropped.
        if (!logoReplacement) return;
        logoReplacement.texture = tex;
        logoReplacement.gameObject.SetActive(true);
      });
    }

    /// <summary>Back here closes an open rate-us prompt.</summary>
    public override bool handleBack() => rateUs.hide();
  }
}
