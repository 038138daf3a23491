using System;
using com.beltelor.LORVARELGame.Purchases;

namespace Assets.Code.GameType {
  /// <summary>The store items every edition sells: the whole game and the removal of ads.</summary>
  [Serializable]
  public class GameIAPs {
    public IAP unlockAll;
    public IAP noAds;
  }
}
