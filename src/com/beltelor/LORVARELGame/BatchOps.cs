/*
 * Redeems a code through the RedeemService and logs whether it worked once the future completes;
 * redeemCode itself returns at once.
 */
using Batch;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame {
  /// <summary>Operations of the Batch service: redeeming codes.</summary>
  public class BatchOps {
    readonly RedeemService service;

    public BatchOps(RedeemService service) { this.service = service; }

    public void redeemCode(string code) {
      // Only this line checks Log.isInfo; both outcome lines log unconditionally.
      if (Log.isInfo) Log.info($"Redeeming code '{code}'");
      service.redeem(code).onComplete(result => result.voidFold(
        error => Log.info($"Code '{code}' not redeemed: {error}"),
        offer => Log.info($"Code '{code}' redeemed: {offer}")
      ));
    }
  }
}
