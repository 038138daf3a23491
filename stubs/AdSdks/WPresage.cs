// Stand-in for Ogury's Presage Unity plugin (WPresage): an interstitial is found, shown and closed at
// once; the EULA is shown and accepted at once.
using com.beltelor.LORVARELLib.Logger;

public static class WPresage {
  public interface IADHandler {
    void OnAdNotFound();
    void OnAdFound();
    void OnAdClosed();
  }

  static bool initialized, eulaAccepted;

  public static void Initialize() {
    initialized = true;
    Log.info("[Presage SDK] initialized");
  }

  public static void showEula() {
    if (eulaAccepted) return;
    eulaAccepted = true;
    Log.info("[Presage SDK] EULA shown and accepted");
  }

  /// <summary>Before Initialize there is no ad to serve.</summary>
  public static void AdToServe(string type, IADHandler handler) {
    if (!initialized) {
      handler.OnAdNotFound();
      return;
    }
    Log.info($"[Presage SDK] {type} shown");
    handler.OnAdFound();
    Log.info($"[Presage SDK] {type} closed");
    handler.OnAdClosed();
  }
}
