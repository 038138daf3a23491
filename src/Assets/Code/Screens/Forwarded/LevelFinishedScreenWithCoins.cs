using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// Coins edition: after a win the coins picked up go to the player's coins, and a reward box
  /// shows. It holds the level reward (the config's level coins, plus the last-level bonus, times
  /// a race place's trophy multiplier over the first place's), or at the gear chance a locked car
  /// of the world. A video doubles the reward once.
  /// </summary>
  public class LevelFinishedScreenWithCoins : LevelFinishedScreen {
    public WinningsBox winningsBox;

    public readonly Subject<Unit> onBoxShown = new Subject<Unit>(), onCoinsCounted = new Subject<Unit>();
    /// <summary>Left: the car won; right: the coins won.</summary>
    public readonly Subject<Either<CarsSkinModel, int>> onBoxOpened = new Subject<Either<CarsSkinModel, int>>();

    static readonly System.Random random = new System.Random();
    Option<Audio> coinSound;
    Option<GameCoinsModel> gameCoins;
    int reward;
    bool opened, doubled;

    public void init(Audio coinSound) => this.coinSound = F.some(coinSound);

    protected override void init() {
      base.init();
      winningsBox.box.onClick.subscribe(_ => openBox());
      winningsBox.doubleCoins.onClick.subscribe(_ => watchVideo().onComplete(watched => {
        if (!watched || doubled) return;
        doubled = true;
        if (opened) addCoins(reward);
        reward *= 2;
        winningsBox.coinAmountText.text = reward.ToString();
        winningsBox.doubleCoins.gameObject.SetActive(false);
      }));
    }

    public override void refresh(
      LevelNumber level, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult,
      Option<Tpl<GameCoinsModel, GameCoinsView>> coins
    ) {
      base.refresh(level, data, advancedResult, coins);
      gameCoins = coins.map(t => t._1);
      var fkr = gameConfig as FKRsGameConfig;
      var show = data.won && gameCoins.isSome && fkr != null;
      opened = doubled = false;
      winningsBox.gameObject.SetActive(show);
      if (!show) return;

      addCoins(data.coins);
      if (data.coins > 0) foreach (var s in coinSound) AudioPlayer.play(s);

      var range = fkr.coins.levelCoins;
      reward = random.Next(range.minValue, range.maxValue + 1)
        + (level.value >= world.binding.numberOfLevels ? fkr.coins.lastLevelWonCoin : 0);
      var rc = winningsBox as WinningBoxRc;
      if (rc) foreach (var place in data.finishedPlace) foreach (var trophy in rc.trophies.trophyByPlace(place))
        reward = reward * trophy.multiplier / rc.denominator;
      winningsBox.coinAmountText.text = reward.ToString();
      winningsBox.doubleCoins.gameObject.SetActive(true);
      // The counter counts the coins up, then the box pops in.
      var box = winningsBox.box.transform;
      box.localScale = Vector3.one * .2f;
      foreach (var t in coins) DOTween.Sequence()
        .InsertCallback(t._2.countSeconds, () => onCoinsCounted.push(F.unit))
        .Insert(t._2.countSeconds, box.DOScale(Vector3.one, .5f))
        .AppendCallback(() => onBoxShown.push(F.unit));
    }

    void addCoins(int amount) { foreach (var c in gameCoins) c.coins += amount; }

    void openBox() {
      if (opened || !winningsBox.gameObject.activeSelf) return;
      opened = true;
      var lockedCars = world.carsSkinModels.Where(c => !c.isUnlocked.value).ToList();
      if (lockedCars.Count > 0 && random.NextDouble() < ((FKRsGameConfig) gameConfig).levelFinishSettings.gearChance) {
        var car = lockedCars[random.Next(lockedCars.Count)];
        car.unlock();
        onBoxOpened.push(Either<CarsSkinModel, int>.Left(car));
      } else {
        addCoins(reward);
        onBoxOpened.push(Either<CarsSkinModel, int>.Right(reward));
      }
    }
  }
}
