using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame {
  /// <summary>In-app billing.</summary>
  public interface ITLPIAB {
    /// <summary>None while the store has not answered; then Some(None) if billing is unsupported.</summary>
    IRxVal<Option<Option<ITLPSupportedIAB>>> billingSupported { get; }
  }

  /// <summary>Billing on a store that supports it.</summary>
  public interface ITLPSupportedIAB {
    /// <summary>The store's view of the item with this SKU.</summary>
    ItemPurchase getPurchase(string sku);
    /// <summary>Right once the store says the order is paid, else Left with why not.</summary>
    Future<Either<string, PurchaseOrder>> purchase(PurchaseOrder order);
  }
}
