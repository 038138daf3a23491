using com.beltelor.LORVARELGame.Purchases;

namespace Assets.Code.GameType {
  public class DataForGameTypeAdvanced : DataForGameType {
    /// <summary>Bought from the empty-tank panel; fills the tank.</summary>
    public IAP refillFuel;
    /// <summary>Whether a won level gives back fuel.</summary>
    public bool rewardFuelOnWin = true;
  }
}
