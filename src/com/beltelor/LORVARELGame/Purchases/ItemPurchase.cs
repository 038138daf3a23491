using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>A store item: its details once the store has sent them (None if it has none).</summary>
  public class ItemPurchase {
    public readonly string sku;
    public readonly IRxVal<Option<SkuDetails>> details;

    public ItemPurchase(string sku, IRxVal<Option<SkuDetails>> details) {
      this.sku = sku;
      this.details = details;
    }

    public override string ToString() => $"{nameof(ItemPurchase)}[{sku}, {details.value}]";
  }

  public struct SkuDetails {
    public readonly string sku;
    /// <summary>Formatted in the store's currency, e.g. "1,99 €".</summary>
    public readonly string price;

    public SkuDetails(string sku, string price) {
      this.sku = sku;
      this.price = price;
    }

    public override string ToString() => $"{nameof(SkuDetails)}[{sku}, {price}]";
  }
}
