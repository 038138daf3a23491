// Stand-in for the Batch redeem-code service: it refuses every code.
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace Batch {
  public class RedeemService {
    /// <summary>Right(offer) when the service accepts the code; this one never does.</summary>
    public Future<Either<string, string>> redeem(string code) =>
      Future.successful(Either<string, string>.Left($"code '{code}' is not valid"));
  }
}
