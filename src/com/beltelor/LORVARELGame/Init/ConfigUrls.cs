using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Init {
  /**
     Multiple URLs for optional redundancy. All listed URLs will be attempted until the first one
     succeeds. Order doesn't matter since listed URLs are usually Amazon CDN behind which
     our original URL is already cached.
   **/
  public struct ConfigUrls {
    public static readonly ConfigUrls PRODUCTION_URLS = new ConfigUrls(
      F.iArrayFill(3, idx => $"https://{idx+1}.config.gameconfigs.example/configs-v2/configs.json")
    );

    public readonly ImmutableArray<string> gameCommon;
    public readonly ImmutableArray<string> game;
    public readonly ImmutableArray<string> lorvarelGame;

    public ConfigUrls(ImmutableArray<string> gameCommon, ImmutableArray<string> game, ImmutableArray<string> lorvarelGame) {
      this.gameCommon = gameCommon;
      this.game = game;
      this.lorvarelGame = lorvarelGame;
    }

    /// <summary>
    /// One list for all three config kinds.
    /// </summary>
    public ConfigUrls(ImmutableArray<string> all) : this(all, all, all) { }
  }
}
