using System;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>The version of a config's shape; configs of another version are not read.</summary>
  public struct CfgVer {
    public readonly uint value;
    public CfgVer(uint value) { this.value = value; }
    public override string ToString() => $"v{value}";
  }

  /// <summary>A config's JSON text with where it came from.</summary>
  public class ConfigJsonWithSource {
    public struct Urls {
      /// <summary>The URL that was requested, with its query.</summary>
      public readonly Uri fetchUrl;
      /// <summary>The configured URL, for reports.</summary>
      public readonly Uri reportUrl;

      public Urls(Uri fetchUrl, Uri reportUrl) {
        this.fetchUrl = fetchUrl;
        this.reportUrl = reportUrl;
      }

      public override string ToString() => fetchUrl.ToString();
    }

    public readonly Urls urls;
    public readonly CfgVer version;
    public readonly string json;

    public ConfigJsonWithSource(Urls urls, CfgVer version, string json) {
      this.urls = urls;
      this.version = version;
      this.json = json;
    }

    public override string ToString() =>
      $"{nameof(ConfigJsonWithSource)}[{urls}, {version}, {json.Length} chars]";
  }
}
