using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /// <summary>
  /// The player's coins. savedCoins is what the player owns (kept in prefs); viewCoins is what the
  /// counter shows, which may lag behind while coins fly into it.
  /// </summary>
  public class GameCoinsModel {
    readonly PrefVal<int> saved = PrefVal.player.integer("coins", 0);
    readonly IRxRef<int> view;

    public GameCoinsModel() { view = RxRef.a(saved.value); }

    public IRxVal<int> viewCoinsRx => view;
    public int savedCoins { get => saved.value; set => saved.value = value; }
    public int viewCoins { get => view.value; set => view.value = value; }
    /// <summary>Reads the owned coins; a change is shown on the counter at once.</summary>
    public int coins {
      get => savedCoins;
      set { savedCoins = value; viewCoins = value; }
    }
  }

  /// <summary>Loot boxes the player may open without paying coins.</summary>
  public class GameFreeBoxesModel {
    readonly PrefVal<int> freeBoxes = PrefVal.player.integer("freeBoxes", 0);

    public bool isFreeBoxAvailable => freeBoxes.value > 0;
    public void addFreeBox() => freeBoxes.value++;
    /// <summary>Spends one free box; false when there was none.</summary>
    public bool useFreeBox() {
      if (!isFreeBoxAvailable) return false;
      freeBoxes.value--;
      return true;
    }
  }
}
