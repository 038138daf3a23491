using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Models;
using UnityEngine.UI;

namespace Assets.Code.Screens.Lottery {
  /// <summary>
  /// Opens a loot box: uses the free box or pays its price, and gives a locked car of the selected
  /// world (at the lottery's car chance) or coins in the lottery's range.
  /// </summary>
  public class LotteryScreen : Screen {
    public Text prizeText;

    static readonly System.Random random = new System.Random();
    GameCoinsModel gameCoins;
    CoinsSettings.Lottery lottery;
    GameFreeBoxesModel freeBoxes;

    public void init(GameCoinsModel gameCoins, GameCoinsView gameCoinsView, CoinsSettings.Lottery lottery, GameFreeBoxesModel freeBoxes) {
      this.gameCoins = gameCoins;
      this.lottery = lottery;
      this.freeBoxes = freeBoxes;
    }

    public void play() {
      if (!freeBoxes.useFreeBox()) gameCoins.coins -= lottery.boxPrice;
      var lockedCars = selectedWorld.value.carsSkinModels.Where(c => !c.isUnlocked.value).ToList();
      if (lockedCars.Count > 0 && random.NextDouble() < lottery.carChance) {
        lockedCars[random.Next(lockedCars.Count)].unlock();
        prizeText.text = "You won a new car!";
      } else {
        var amount = random.Next(lottery.minValue, lottery.maxValue + 1);
        gameCoins.coins += amount;
        prizeText.text = $"You won {amount} coins!";
      }
    }
  }
}
