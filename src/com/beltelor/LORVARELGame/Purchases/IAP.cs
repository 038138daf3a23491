/*
 * Models in-app purchase items as they are edited in the Unity inspector. The
 * OnValidate/onValidate methods normalize fields in place, and each validate property returns the
 * error messages that remain. IAP sanitizes its Android SKU and turns it into a platform-specific
 * SKU and a PurchaseOrder. The IAPWithAmount subclasses add a granted amount and an extra amount.
 * UnvalidatedIAP pairs an IAP with a path string.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Components.Validation;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable, AdvancedInspector]
  public class IAPListing : IMB_OnValidate {
    const int MAX_LENGTH_TITLE = 55;
    const int MAX_LENGTH_DESCRIPTION = 80;

    [Help("titleHelp")] public string title = "";
    [Help("descriptionHelp")] public string description = "";

    HelpItem titleHelp { get {
      return FieldValidations.strHelp(() => title, MAX_LENGTH_TITLE, true);
    } }
    HelpItem descriptionHelp { get {
      return FieldValidations.strHelp(() => description, MAX_LENGTH_DESCRIPTION, false);
    } }

    public override string ToString() {
      return $"{nameof(IAPListing)}[" + 
        $"{nameof(title)}: {title}, " +
        $"{nameof(description)}: {description}" +
        "]";
    }

    /// <summary>
    /// Cuts the title and description down with trimTo to their maximum lengths, so stored text is
    /// bounded by these limits.
    /// </summary>
    public void OnValidate() {
      title = title.trimTo(MAX_LENGTH_TITLE);
      description = description.trimTo(MAX_LENGTH_DESCRIPTION);
    }
    /// <summary>
    /// Yields one message when the title is empty or only whitespace, and nothing otherwise; the
    /// description is not checked here.
    /// </summary>
    public System.Collections.Generic.IEnumerable<string> validate => 
      title.Trim().isEmpty().opt($"{nameof(title)} can't be empty").asEnum();
  }

  /** IAP item. */
  [Serializable, AdvancedInspector]
  public class IAP {
    /// <summary>
    /// Matches any single character that is not a lowercase letter, a digit, an underscore or a
    /// dot.
    /// </summary>
    [HideInInspector] public static readonly Regex androidSkuValidationRegex = 
      new Regex(@"[^a-z0-9_\.]");
    const int MAX_LENGTH_ANDROID_SKU = 141;

    /// <summary>Non localized item used for analytics.</summary>
    public string analyticsId => androidSku;

    /// <summary>
    /// Default language version. Used to look up localized version from `GameConfigCommon`.
    /// </summary>
    public IAPListing defaultLanguageListing;

    [Help("androidSkuHelp")]
    public string androidSku;
    [SerializeField] bool _consumable;
    /// <summary>
    /// The inspector limits the price to the range 50 to 35000 cents, and the default of 50 sits at
    /// the lower bound.
    /// </summary>
    [RangeValue(50, 35000)]
    public int priceEuroCents = 50;

    HelpItem androidSkuHelp { get {
      return FieldValidations.strHelp(() => androidSku, MAX_LENGTH_ANDROID_SKU, true).mapVal(
        help => help.Type == HelpType.None 
        ? new HelpItem(HelpType.Warning, "Take care when changing this value, this is tied to Google Play purchases!")
        : help
      );
    } }

    /// <summary>Can you use the object multiple times or just once?</summary>
    public bool consumable => _consumable;

    public override string ToString() {
      var consumableStr = consumable ? "consumable" : "permanent";
      return $"{nameof(IAP)}[{consumableStr}, sku: {androidSku}]";
    }

    /// <summary>
    /// Null is turned into an empty string before ToLower, which would throw on null. Lowercasing
    /// runs before the regex, so uppercase letters are kept as lowercase letters instead of
    /// becoming underscores. For example, "Gold Pack!" becomes "gold pack!" and then "gold_pack_".
    /// Each replacement swaps one character for one, so the length stays within the trimmed limit.
    /// </summary>
    public void onValidate() {
      defaultLanguageListing?.OnValidate();
      if (androidSku == null) androidSku = "";
      androidSku = androidSkuValidationRegex.Replace(
        androidSku
          .trimTo(MAX_LENGTH_ANDROID_SKU)
          .ToLower(), 
        "_"
      );
    }
    /// <summary>
    /// Combines the SKU check with the listing's messages, each prefixed with
    /// "defaultLanguageListing: ".
    /// </summary>
    public System.Collections.Generic.IEnumerable<string> validate => new System.Collections.Generic.IEnumerable<string>[] {
      androidSku.Trim().isEmpty().opt($"{nameof(androidSku)} cannot be empty").asEnum(),
      defaultLanguageListing.validate.Select(s => $"{nameof(defaultLanguageListing)}: {s}")
    }.flatten();

    /// <summary>
    /// On iOS the SKU is the bundle identifier, a dot, then androidSku, for example
    /// "&lt;bundle&gt;.gold_pack". Every other platform uses androidSku unchanged.
    /// </summary>
    public string skuForPlatform(RuntimePlatform platform) {
      switch (platform) {
        case RuntimePlatform.IPhonePlayer:
          return $"{GeneratedBuildInfo.bundleIdentifier}.{androidSku}";
        default:
          return androidSku;
      }
    }

    public string skuForCurrentPlatform => skuForPlatform(Application.platform);
    /// <summary>
    /// The SKU depends on the platform, but analyticsId stays the raw androidSku, so analytics ids
    /// match across platforms.
    /// </summary>
    public PurchaseOrder toPurchaseOrder => new PurchaseOrder(
      skuForCurrentPlatform, consumable, analyticsId
    );
  }

  [AdvancedInspector, Serializable]
  public class IAPWithAmount : IAP {
    /// <summary>
    /// FormerlySerializedAs lets assets saved under the old field name "amount" still load into
    /// _amount.
    /// </summary>
    [SerializeField, FormerlySerializedAs("amount")] int _amount;

    public int amount => _amount;
    public virtual int totalAmount => amount;
  }

  [AdvancedInspector, Serializable]
  public class IAPWithAmountAndExtraAmount : IAPWithAmount {
    [SerializeField, FormerlySerializedAs("extraAmount")] int _extraAmount;

    public int extraAmount => _extraAmount;
    /// <summary>
    /// Adds the extra amount on top of the base amount, for example 100 plus 20 gives 120.
    /// </summary>
    public override int totalAmount => amount + extraAmount;
  }

  public struct UnvalidatedIAP {
    public readonly string path;
    public readonly IAP iap;

    public UnvalidatedIAP(string path, IAP iap) {
      this.path = path;
      this.iap = iap;
    }
  }

  /// <summary>
  /// Specifies what to order, a generic abstraction away from IAP items.
  /// </summary>
  public struct PurchaseOrder {
    /// <summary>Sku to order on current platform.</summary>
    public readonly string sku;
    /// <summary>Id of this object for analytics purposes.</summary>
    public readonly string analyticsId;
    /// <summary>Can this object be consumed or just bought once and used forever?</summary>
    public readonly bool consumable;

    public PurchaseOrder(string sku, bool consumable, string analyticsId) {
      this.sku = sku;
      this.consumable = consumable;
      this.analyticsId = analyticsId;
    }
  }
}
