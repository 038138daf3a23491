/*
 * Shows a finished level's result and turns clicks on its buttons into screen events, wired once
 * in init. refresh fills the title, level, time and coin texts from LevelCompletedData, hides next
 * after a loss and lights the first achievementStars stars. watchVideo pushes a promise to
 * showIncentivized for whoever supplies rewarded videos, then flattens the optional video future
 * into one boolean.
 */
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>A level's result, with next (after a win), restart, home and car select buttons.</summary>
  public class LevelFinishedScreen : ForwardedScreen {
    public Text title, levelText, timeText, coinsText;
    public UIClickForwarder next, restart, home, carSelect;
    /// <summary>Shown for achievement stars 1, 2, 3…</summary>
    public GameObject[] stars = new GameObject[0];

    public readonly Subject<Promise<Option<Future<bool>>>> showIncentivized = new Subject<Promise<Option<Future<bool>>>>();

    protected override void init() {
      next.onClick.subscribe(_ => eventStream.push(ScreenEventNextLevelClicked.instance));
      restart.onClick.subscribe(_ => eventStream.push(ScreenEventRestartClicked.instance));
      home.onClick.subscribe(_ => eventStream.push(ScreenEventHomeClicked.instance));
      // carSelect may be left unassigned; Unity's bool conversion on objects skips it then.
      if (carSelect) carSelect.onClick.subscribe(_ => eventStream.push(ScreenEventCarSelectClicked.instance));
    }

    public virtual void refresh(
      LevelNumber level, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult,
      Option<Tpl<GameCoinsModel, GameCoinsView>> coins
    ) {
      title.text = data.won ? "Level Completed!" : "Level Failed";
      levelText.text = "Level " + level.value;
      // One decimal digit, e.g. 12.34 seconds shows as "12.3 s".
      timeText.text = $"{data.levelTime:F1} s";
      coinsText.text = data.coins.ToString();
      next.gameObject.SetActive(data.won);
      // With achievementStars 2 and three star objects, stars 0 and 1 show and star 2 hides.
      for (var i = 0; i < stars.Length; i++) stars[i].SetActive(i < data.achievementStars);
    }

    /// <summary>Shows a rewarded video; false when there is none or it was not watched.</summary>
    protected Future<bool> watchVideo() =>
      Future<Option<Future<bool>>>.async(p => showIncentivized.push(p))
        .flatMap(video => video.fold(() => Future.successful(false), f => f));
  }
}
