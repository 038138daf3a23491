// Stand-in for the GreedyGame Unity SDK (GreedyGameAgent, IAgentListener): a campaign is available at
// once; float units show and go away at once.
using com.beltelor.LORVARELLib.Logger;

namespace GreedyGame.Runtime {
  public interface IAgentListener {
    void onAvailable(string campaignId);
    void onUnavailable();
    void onError(string error);
  }

  public class GreedyGameAgent {
    public static readonly GreedyGameAgent Instance = new GreedyGameAgent();
    bool initialized;

    public void init(IAgentListener listener) {
      initialized = true;
      Log.info("[GreedyGame SDK] initialized");
      listener.onAvailable("stand-in-campaign");
    }

    public void fetchFloatUnit(string unitId) {
      if (initialized) Log.info($"[GreedyGame SDK] float unit {unitId} shown");
    }

    public void removeFloatUnit(string unitId) {
      if (initialized) Log.info($"[GreedyGame SDK] float unit {unitId} removed");
    }
  }
}
