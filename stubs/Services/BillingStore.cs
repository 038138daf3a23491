// Stand-in for the app store's in-app billing: billing is supported, item prices come from the
// game's IAP data, and every purchase ends unpaid unless a test itself pays it (testPayNext).
using System.Collections.Generic;
using System.Globalization;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace Billing {
  public class BillingStore : ITLPIAB, ITLPSupportedIAB {
    static readonly HashSet<string> paidByTest = new HashSet<string>();

    /// <summary>For tests only: the next purchase of this SKU is paid.</summary>
    public static void testPayNext(string sku) => paidByTest.Add(sku);

    readonly Dictionary<string, IAP> catalogue = new Dictionary<string, IAP>();

    public IRxVal<Option<Option<ITLPSupportedIAB>>> billingSupported { get; }

    /// <param name="catalogue">The game's store items; their SKUs and euro prices are what the store sells.</param>
    public BillingStore(IEnumerable<IAP> catalogue) {
      foreach (var iap in catalogue) if (iap != null) this.catalogue[iap.skuForCurrentPlatform] = iap;
      billingSupported = RxRef.a(F.some(F.some<ITLPSupportedIAB>(this)));
    }

    public ItemPurchase getPurchase(string sku) => new ItemPurchase(sku, RxRef.a(
      catalogue.TryGetValue(sku, out var iap)
        ? F.some(new SkuDetails(sku, (iap.priceEuroCents / 100m).ToString("0.00", CultureInfo.InvariantCulture) + " €"))
        : F.none<SkuDetails>()
    ));

    public Future<Either<string, PurchaseOrder>> purchase(PurchaseOrder order) {
      Either<string, PurchaseOrder> result;
      if (!catalogue.ContainsKey(order.sku)) result = Either<string, PurchaseOrder>.Left($"unknown item {order.sku}");
      else if (paidByTest.Remove(order.sku)) result = Either<string, PurchaseOrder>.Right(order);
      else result = Either<string, PurchaseOrder>.Left("not paid");
      Log.info($"Billing: purchase of {order.sku}: {result.fold(error => error, _ => "paid")}");
      return Future.successful(result);
    }
  }
}
