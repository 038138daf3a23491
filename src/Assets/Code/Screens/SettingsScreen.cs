using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>
  /// Sound, music and tilt/touch toggles (their own components), and a code to redeem. The redeem
  /// row shows only when the redeem service is there.
  /// </summary>
  public class SettingsScreen : Screen {
    public UIClickForwarder close, redeemCode;
    public InputField redeemField;

    public void init(Option<BatchOps> batchOpt, ITLPIAB iab) {
      redeemCode.gameObject.SetActive(batchOpt.isSome);
      redeemField.gameObject.SetActive(batchOpt.isSome);
    }
  }
}
