/*
 * Wraps a forwarded screen that is swapped out per world. On each world change it rebuilds the
 * inner screen from that world's prefab and re-runs initScreen. Ticks and back presses are passed
 * on to the current inner screen.
 */
using System;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens {
  public abstract class ScreenForwarder<Scr> : Screen where Scr : ForwardedScreen {
    [NonSerialized]
    // @formatter:off
    public Scr currentScreen;
    // @formatter:on
    private IScreenElementTick[] tickElements = new IScreenElementTick[0];

    protected abstract Scr getScreen(WorldModel world);

    protected abstract ISubscription initScreen();

    protected abstract string screenName { get; }

    protected override void init() {
      // Replaces the name derived in Screen.init; screenType keeps the value parsed from the class
      // name.
      this.baseScreenName = screenName;
      var lastSub = Option<ISubscription>.None;
      selectedWorld.subscribe(w => {
        // The previous subscription and instance are dropped before the new one is built, so only
        // one inner screen stays live.
        foreach (var sub in lastSub) sub.unsubscribe();
        if (currentScreen) Destroy(currentScreen.gameObject);
        currentScreen = Instantiate(getScreen(w));
        currentScreen.transform.SetParent(transform, false);
        currentScreen.init(selectedWorld.value, eventStream, analytics, gameConfig, gameConfigCommon);
        lastSub = initScreen().some();
        // true also collects elements on inactive children.
        tickElements = currentScreen.GetComponentsInChildren<IScreenElementTick>(true);
      });
    }

    public override void tick() {
      foreach (var elm in tickElements) {
        elm.tick();
      }
    }

    public override bool handleBack() => currentScreen.handleBack();
  }
}
