using System.Collections.Immutable;
using System.Linq;
using Assets.Code.GameType;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Init {
  /// <summary>
  /// The world and car models made from the game data, with what the player bought kept in the
  /// player's prefs: the whole game, and whether anything was ever bought.
  /// </summary>
  public class ModelsInitPart {
    public readonly IRxRef<bool> unlockedAll = PrefVal.player.boolean("unlockedAll", false);
    public readonly IRxRef<bool> somethingEverPurchased = PrefVal.player.boolean("somethingEverPurchased", false);
    public readonly ImmutableArray<WorldModel> wModels;
    /// <summary>The cars of every world, world by world.</summary>
    public readonly ImmutableArray<CarsSkinModel> cModels;

    public ModelsInitPart(DataForGameType gameData) {
      wModels = gameData.worlds.Select(w => new WorldModel(
        w.binding, w.levels.ToImmutableArray(), w.unlocked,
        w.cars.Select(c => new CarsSkinModel(c.prefab, c.iap, c.unlocked, unlockedAll)).ToImmutableArray(),
        unlockedAll
      )).ToImmutableArray();
      cModels = wModels.SelectMany(w => w.carsSkinModels).ToImmutableArray();
    }
  }
}
