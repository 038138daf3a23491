using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /// <summary>A car the player can pick: free from the start, bought, won, or open with everything bought.</summary>
  public class CarsSkinModel {
    public readonly CarSprites prefab;
    public readonly IAP iapData;
    readonly PrefVal<bool> unlockedPref;
    public readonly IRxVal<bool> isUnlocked;
    /// <summary>Price shown on the unlock screen: the catalogue price until the store tells its own.</summary>
    public readonly IRxRef<string> purchaseInfo;

    public CarsSkinModel(CarSprites prefab, IAP iapData, bool unlockedByDefault, IRxVal<bool> unlockedAll) {
      this.prefab = prefab;
      this.iapData = iapData;
      unlockedPref = PrefVal.player.boolean($"car_{prefab.name}_unlocked", unlockedByDefault);
      isUnlocked = RxVal.anyOf(new[] { unlockedPref, unlockedAll }, true);
      purchaseInfo = RxRef.a((iapData.priceEuroCents / 100.0).ToString("C"));
    }

    /// <summary>Keeps the car open for good (bought or won).</summary>
    public void unlock() => unlockedPref.value = true;
  }
}
