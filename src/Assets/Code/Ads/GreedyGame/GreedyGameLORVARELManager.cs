using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using GreedyGame.Runtime;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>
  /// Starts the GreedyGame SDK and gives its offerwall: a float unit that the SDK draws itself and
  /// the game only switches on and off.
  /// </summary>
  public class GreedyGameLORVARELManager : MonoBehaviour, IAgentListener {
    public string floatUnitId = "float-offerwall";

    Promise<LorvarelOfferwall> promise;
    Future<LorvarelOfferwall> offerwall;
    bool moreExpensiveThanBanner, unitShown;

    /// <summary>Completes once the SDK has a campaign.</summary>
    public Future<LorvarelOfferwall> init(bool moreExpensiveThanBanner) {
      if (offerwall == null) {
        this.moreExpensiveThanBanner = moreExpensiveThanBanner;
        offerwall = Future.a<LorvarelOfferwall>(p => promise = p);
        GreedyGameAgent.Instance.init(this);
      }
      return offerwall;
    }

    public void onAvailable(string campaignId) {
      if (Log.isInfo) Log.info($"[GreedyGame] campaign available: {campaignId}");
      promise.tryComplete(new LorvarelOfferwall(
        AdNetwork.GreedyGame, moreExpensiveThanBanner, new OfferwallFns.SDK(setEnabled)
      ));
    }

    public void onUnavailable() { if (Log.isInfo) Log.info("[GreedyGame] no campaign"); }

    public void onError(string error) => Log.error($"[GreedyGame] {error}");

    void setEnabled(bool enabled) {
      if (enabled == unitShown) return;
      unitShown = enabled;
      if (enabled) GreedyGameAgent.Instance.fetchFloatUnit(floatUnitId);
      else GreedyGameAgent.Instance.removeFloatUnit(floatUnitId);
    }
  }
}
