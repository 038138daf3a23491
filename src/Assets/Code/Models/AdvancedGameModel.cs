using System;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /// <summary>
  /// Fuel of the advanced edition: each level costs one unit of a tank of
  /// numberOfRetries units; once the tank has been empty for timeoutInSeconds, a free full refill
  /// is offered. Fuel and the moment the tank ran dry are kept in prefs.
  /// </summary>
  public class AdvancedGameModel {
    public readonly int maxFuel;
    public readonly TimeSpan freeRefillAfter;
    /// <summary>A won level gives back one unit.</summary>
    public readonly bool rewardFuelOnWin;
    readonly PrefVal<int> fuel;
    readonly PrefVal<DateTime> emptySince;
    public IRxVal<int> currentFuel => fuel;

    public AdvancedGameModel(AdvancedSettings settings, DataForGameTypeAdvanced gameData) {
      maxFuel = settings.numberOfRetries;
      freeRefillAfter = TimeSpan.FromSeconds(settings.timeoutInSeconds.seconds);
      rewardFuelOnWin = gameData.rewardFuelOnWin;
      fuel = PrefVal.player.integer("advanced_fuel", maxFuel);
      emptySince = PrefVal.player.dateTime("advanced_fuelEmptySince", DateTime.MinValue);
    }

    public void useFuel() {
      if (fuel.value <= 0) return;
      fuel.value--;
      if (fuel.value == 0) emptySince.value = DateTime.Now;
    }

    public void gotFuel() {
      if (fuel.value < maxFuel) fuel.value++;
    }

    public void fullRefill() => fuel.value = maxFuel;

    /// <summary>Time left until the free refill; zero when it is due or the tank is not empty.</summary>
    public TimeSpan timeUntilFreeRefill {
      get {
        if (fuel.value > 0) return TimeSpan.Zero;
        var left = emptySince.value + freeRefillAfter - DateTime.Now;
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
      }
    }

    public bool freeRefillAvailable => fuel.value == 0 && timeUntilFreeRefill == TimeSpan.Zero;
  }
}
