/*
 * Runs screen navigation. The constructor initialises every bound screen with one shared event
 * subject, makes the loading screen active and polls Escape every frame. changeScreen disables the
 * current screen, may push it onto a history stack, then enables the new one. back gives dialogs,
 * registered checks and the active screen a chance to consume the press before popping history.
 * The active screen and its intent are exposed as reactive values, and the background object
 * follows the active screen.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Init;
using Assets.Code.Init.data;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

using static com.beltelor.LORVARELLib.Reactive.RxVal;

namespace Assets.Code.Screens {
  /// <summary>
  /// Two values are equal only when both the screen and the intent are equal, which backTo relies
  /// on when it compares the active entry.
  /// </summary>
  public struct ScreenChangeData : IEquatable<ScreenChangeData> {
    public readonly IScreen screen;
    public readonly IScreenChangeIntent intent;

    public static ScreenChangeData simple(IScreen screen) => new ScreenChangeData(screen, DefaultIntent.instance);

    public ScreenChangeData(IScreen screen, IScreenChangeIntent intent) {
      this.screen = screen;
      this.intent = intent;
    }

    public override string ToString() => $"{nameof(ScreenChangeData)}[{screen}, {intent}]";

    public bool Equals(ScreenChangeData other) =>
      Equals(screen, other.screen) && Equals(intent, other.intent);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      return obj is ScreenChangeData && Equals((ScreenChangeData) obj);
    }

    public override int GetHashCode() {
      unchecked {
        // Null members hash as 0; 397 spreads the screen hash before the XOR, and unchecked lets
        // the multiplication wrap instead of throwing.
        return ((screen != null ? screen.GetHashCode() : 0) * 397) ^ (intent != null ? intent.GetHashCode() : 0);
      }
    }

    public static bool operator ==(ScreenChangeData left, ScreenChangeData right) => left.Equals(right);
    public static bool operator !=(ScreenChangeData left, ScreenChangeData right) => !left.Equals(right);
  }

  public class ScreenController {
    private readonly ScreensBinding binding;
    private readonly Stack<ScreenChangeData> history = new Stack<ScreenChangeData>();
    private readonly List<Fn<bool>> additionalBackHandlingFunctions = new List<Fn<bool>>();

    private readonly IRxRef<ScreenChangeData> _active;
    public readonly IRxVal<IScreen> active;
    public IRxVal<ScreenChangeData> activeWithChangeData => _active;
    public readonly com.beltelor.LORVARELLib.Reactive.IObservable<ScreenEvent> eventStream;
    private readonly LORVARELAnalytics analytics;

    public ScreenController(
      ScreensBinding binding, IRxVal<WorldModel> selectedWorld, LORVARELAnalytics analytics,
      GameConfigCommon gameConfigCommon, IGameSpecificConfig gameConfig
    ) {
      this.binding = binding;
      this.analytics = analytics;

      var _eventStream = new Subject<ScreenEvent>();
      this.eventStream = _eventStream;

      // Every screen gets the same subject, so an event pushed by any screen reaches all
      // subscribers of eventStream.
      foreach (var screen in binding.allScreens)
        screen.init(selectedWorld, _eventStream, analytics, gameConfigCommon, gameConfig);

      // Initialize to loading screen so that it gets activated correctly.
      _active = RxRef.a(new ScreenChangeData(binding.loading, DefaultIntent.instance));
      active = _active.map(a => a.screen);

      // The first screen never goes through changeScreen, so its view report, activation and
      // background state are set up here by hand.
      analytics.report(new AE_ScreenView(active.value.analyticsScreenName()));
     
      active.value.gameObject.SetActive(true);
      refresh();

      ASync.EveryFrame(update);
    }

    public void subscribeBackCheck(Fn<bool> additionalBackCheck) {
      additionalBackHandlingFunctions.Add(additionalBackCheck);
    }

    private bool update() {
      if (Input.GetKeyDown(KeyCode.Escape)) back();
      return true;
    }

    /// <summary>
    /// Back goes first to the modal dialog, then to each extra check in the order they were
    /// registered, then to the active screen. The first one to return true consumes it, and history
    /// is popped only if none does.
    /// </summary>
    public void back() {
      if (ModalDialog.handleBack()) return;
      foreach (var function in additionalBackHandlingFunctions) {
        if (function()) return;
      }

      if (!_active.value.screen.handleBack()) {
        realBack();
      }
    }

    /// <summary>
    /// With empty history this does nothing, so the current screen stays.
    /// </summary>
    private void realBack() {
      if (history.Count > 0) {
        changeScreen(history.Pop(), skipHistory: true);
      }
    }

    public void backTo(Screen screen, IScreenChangeIntent intent = null) =>
      backTo(new ScreenChangeData(screen, intent ?? DefaultIntent.instance));

    public void backTo(ScreenChangeData data) {
      // Pops until the active entry matches data by both screen and intent. If nothing matches,
      // the whole history is emptied and the oldest entry stays active.
      while (history.Count > 0 && _active.value != data) {
        changeScreen(history.Pop(), skipHistory: true);
      }
    }

    public void changeScreen(Screen screen, IScreenChangeIntent intent = null) =>
      changeScreen(new ScreenChangeData(screen, intent ?? DefaultIntent.instance));

    public void changeScreen(ScreenChangeData data) => changeScreen(data, skipHistory: false);

    private void changeScreen(ScreenChangeData data, bool skipHistory) {
      var prev = this._active.value;
      var prevScreen = prev.screen;

      var newScreen = data.screen;
      // The old screen is disabled before the new one is enabled. Back navigation passes
      // skipHistory so the screen being left is not pushed again, and a screen whose disable
      // returns false is never pushed.
      if (prevScreen.disable(newScreen) && !skipHistory)
        history.Push(prev);
      this._active.value = data;

      analytics.report(new AE_ScreenView(newScreen.analyticsScreenName()));
      newScreen.enable(data.intent);

      refresh();
    }

    private void refresh() {
      // Runs after each change so the background follows the active screen's useBackground.
      binding.background.SetActive(_active.value.screen.useBackground);
    }
  }
}
