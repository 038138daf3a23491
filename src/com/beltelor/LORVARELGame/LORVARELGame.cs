using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELGame {
  /// <summary>The game's services (analytics, billing) and the switches the ad networks drive.</summary>
  public class LORVARELGame {
    /// <summary>Whether ad networks log their SDK callbacks.</summary>
    public static readonly PrefVal<bool> adNetworkLogging =
      PrefVal.player.boolean(nameof(LORVARELGame) + "_adNetworkLogging", defaultValue: false);

    public readonly LORVARELAnalytics analytics;
    public readonly ITLPIAB iab;

    public LORVARELGame(LORVARELAnalytics analytics, ITLPIAB iab) {
      this.analytics = analytics;
      this.iab = iab;
    }

    /// <summary>Pauses the game's audio while the signal is true.</summary>
    public static void disableGameSound(IRxVal<bool> disable) =>
      disable.subscribe(off => {
        AudioListener.pause = off;
        if (Log.isDebug) Log.rdebug($"Game sound {(off ? "off" : "on")}");
      });

    /// <summary>Turns the UI event system off while the signal holds a BlockUI.</summary>
    public static void disableUIInput(IRxVal<Option<BlockUI>> block) =>
      block.subscribe(blockOpt => {
        var eventSystem = EventSystem.current;
        if (eventSystem) eventSystem.enabled = blockOpt.isEmpty;
        if (Log.isDebug) Log.rdebug($"UI input {blockOpt.fold("on", b => $"off ({b})")}");
      });
  }

  /// <summary>Which parts of the LORVAREL game library this build runs.</summary>
  public static class Parts {
    public static bool tlpgame_config = true;
    public static bool tlpgame_ads = true;
  }

  /// <summary>Values the build writes in.</summary>
  public static class GeneratedBuildInfo {
    public static string bundleIdentifier = "com.example.racing";
  }
}
