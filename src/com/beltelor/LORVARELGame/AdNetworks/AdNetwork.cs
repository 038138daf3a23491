/*
 * Lists the ad networks and gives each a display name for log lines; any value without a case
 * falls back to its enum name.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork { AdBuddiz, OGury, InLocoMedia, GreedyGame }

  public static class AdNetworkNames {
    public static string name(AdNetwork network) {
      switch (network) {
        case AdNetwork.AdBuddiz: return "AdBuddiz";
        case AdNetwork.OGury: return "Ogury";
        case AdNetwork.InLocoMedia: return "In Loco Media";
        case AdNetwork.GreedyGame: return "GreedyGame";
        default: return network.ToString();
      }
    }
  }
}
