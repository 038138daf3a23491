using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Models {
  /// <summary>Result of one play of a level, won or lost.</summary>
  public class LevelCompletedData {
    public readonly bool won;
    public readonly int coins, achievementStars;
    public readonly float levelTime, avgFPS, distance, maxSpeed;
    public readonly Option<LevelCompletedAdvancedData> advancedData;
    public readonly Option<FinishPlace> finishedPlace;

    public LevelCompletedData(
      bool won, int coins, int achievementStars, float levelTime, float avgFPS,
      Option<LevelCompletedAdvancedData> advancedData, float distance, float maxSpeed,
      Option<FinishPlace> finishedPlace
    ) {
      this.won = won;
      this.coins = coins;
      this.achievementStars = achievementStars;
      this.levelTime = levelTime;
      this.avgFPS = avgFPS;
      this.advancedData = advancedData;
      this.distance = distance;
      this.maxSpeed = maxSpeed;
      this.finishedPlace = finishedPlace;
    }

    public override string ToString() =>
      $"{nameof(LevelCompletedData)}[won={won}, coins={coins}, stars={achievementStars}, time={levelTime}, " +
      $"distance={distance}, advanced={advancedData}, place={finishedPlace}]";
  }

  /// <summary>Stunt figures of an advanced car's run.</summary>
  public class LevelCompletedAdvancedData {
    public readonly int backflips, frontflips;
    public readonly bool perfectRun;

    public LevelCompletedAdvancedData(int backflips, int frontflips, bool perfectRun) {
      this.backflips = backflips;
      this.frontflips = frontflips;
      this.perfectRun = perfectRun;
    }

    public override string ToString() =>
      $"{nameof(LevelCompletedAdvancedData)}[back={backflips}, front={frontflips}, perfect={perfectRun}]";
  }

  /// <summary>
  /// A level's four achievements (finished, the level's first and second, perfect run): which
  /// were held before this run and which are held now.
  /// </summary>
  public class AdvancedLevelResult {
    public readonly Tpl<bool, bool, bool, bool> previously, now;

    public AdvancedLevelResult(Tpl<bool, bool, bool, bool> previously, Tpl<bool, bool, bool, bool> now) {
      this.previously = previously;
      this.now = now;
    }

    public override string ToString() => $"{nameof(AdvancedLevelResult)}[previously={previously}, now={now}]";
  }

  /// <summary>Place in a race; 1 is the winner.</summary>
  public struct FinishPlace {
    public readonly uint place;
    public FinishPlace(uint place) { this.place = place; }
    public override string ToString() => $"{nameof(FinishPlace)}({place})";
  }
}
