using System;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Daily {
  /// <summary>The daily reward, a free loot box, once per calendar day; the day last taken is kept in prefs.</summary>
  public class DailyRewardsModel {
    readonly GameFreeBoxesModel freeBoxes;
    readonly PrefVal<DateTime> lastCollected = PrefVal.player.dateTime("daily_lastCollected", DateTime.MinValue);

    public DailyRewardsModel(GameFreeBoxesModel freeBoxes) { this.freeBoxes = freeBoxes; }

    public bool isDailyRewardAvailable => lastCollected.value.Date != DateTime.Now.Date;

    /// <summary>Gives today's reward; false when it was taken already.</summary>
    public bool collect() {
      if (!isDailyRewardAvailable) return false;
      lastCollected.value = DateTime.Now;
      freeBoxes.addFreeBox();
      return true;
    }

    public void registerDConsole(DConsoleRegistrar r, DailyRewards dailyRewards, ScreenController sc) {
      r.register("available?", () => isDailyRewardAvailable);
      r.register("make available", () => { lastCollected.value = DateTime.MinValue; });
      r.register("show", () => sc.changeScreen(ScreenChangeData.simple(
        new DailyRewards.Init(dailyRewards, sc.activeWithChangeData.value)
      )));
    }
  }

  /// <summary>
  /// Offers the daily reward; taking it goes on to the screen the player was heading for. Shown
  /// through DailyRewards.Init, which carries that screen.
  /// </summary>
  public class DailyRewards : Screen {
    public UIClickForwarder collectButton;
    DailyRewardsModel model;
    ScreenChangeData next;

    public DailyRewards init(DailyRewardsModel model) {
      this.model = model;
      return this;
    }

    protected override void init() {
      collectButton.onClick.subscribe(_ => {
        model.collect();
        eventStream.push(new ScreenEventChangeToScreen(next));
      });
    }

    /// <summary>Back skips it, since it leads on by itself.</summary>
    public override bool recordInHistory => false;

    /// <summary>The daily rewards screen on the way to another screen.</summary>
    public class Init : IScreen {
      public readonly DailyRewards screen;
      public readonly ScreenChangeData next;

      public Init(DailyRewards screen, ScreenChangeData next) {
        this.screen = screen;
        this.next = next;
      }

      public GameObject gameObject => screen.gameObject;
      public bool useBackground => screen.useBackground;
      public Option<ScreensEnum> screenType => screen.screenType;
      public string baseScreenName => screen.baseScreenName;
      public bool backButtonEnabled(GameFlavor flavor) => screen.backButtonEnabled(flavor);
      public void enable(IScreenChangeIntent intent) {
        screen.next = next;
        screen.enable(intent);
      }
      public bool disable(IScreen newScreen) => screen.disable(newScreen);
      public bool handleBack() => screen.handleBack();
      public override string ToString() => $"{nameof(DailyRewards)}.{nameof(Init)}[next={next}]";
    }
  }
}
