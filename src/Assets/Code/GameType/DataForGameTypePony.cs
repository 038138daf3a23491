using Assets.Code.Screens;

namespace Assets.Code.GameType {
  public class DataForGameTypePony : DataForGameType {
    /// <summary>Cloned into the customise screen at start.</summary>
    public PonyCustomizeScreen ponyScreenPrefab;
  }
}
