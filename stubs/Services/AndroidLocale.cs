// Stand-in for Android's java.util.Locale: the device's locale is this machine's culture and region.
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace AndroidOs {
  /// <summary>The class side of java.util.Locale.</summary>
  public class JavaLocaleClass {
    [ModuleInitializer]
    internal static void register() =>
      AndroidJavaObject.classes["java.util.Locale"] = args => args.Length == 0
        ? (object) new JavaLocaleClass() : new JavaLocale((string) args[0], (string) args[1]);

    public AndroidJavaObject getDefault() {
      var culture = CultureInfo.CurrentCulture;
      // The invariant culture has no region: like a device with no country set.
      var country = culture.Name.Contains("-") ? new RegionInfo(culture.Name).TwoLetterISORegionName : "";
      return new AndroidJavaObject("java.util.Locale", culture.TwoLetterISOLanguageName, country);
    }
  }

  public class JavaLocale {
    readonly string country;
    public JavaLocale(string language, string country) { this.country = country; }
    public string getCountry() => country;
  }
}
