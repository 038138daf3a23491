/*
 * Base behaviour shared by every screen: the controller shows and hides it, and it holds the
 * shared world, event, analytics and config references. init must run once before use. It takes a
 * display name and screen type from the class name, stores the dependencies, then calls the
 * parameterless init hook that subclasses override.
 */
using System.Text.RegularExpressions;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Analytics.helpers;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public abstract class Screen : MonoBehaviour, IScreen {
    public string baseScreenName { get; protected set; }
    public string nameSuffix { get; protected set; } = string.Empty;
    public Option<ScreensEnum> screenType { get; private set; }

    public virtual bool backButtonEnabled(GameFlavor flavor) => true;

    protected IRxVal<WorldModel> selectedWorld;
    protected IObserver<ScreenEvent> eventStream;
    protected LORVARELAnalytics analytics;
    protected GameConfigCommon gameConfigCommon;
    protected IGameSpecificConfig gameConfig;

    public virtual bool useBackground => true;

    /// <summary>
    /// When false, disable(newScreen) returns false, and the controller then leaves this screen out
    /// of the back history when it is left.
    /// </summary>
    public virtual bool recordInHistory => true;

    /// <summary>
    /// Activates the object, then ticks once so the screen refreshes each time it is entered; the
    /// intent is ignored here.
    /// </summary>
    public virtual void enable(IScreenChangeIntent intent) {
      gameObject.SetActive(true);
      tick();
    }
    public virtual void disable() {
      gameObject.SetActive(false);
    }

    public virtual void tick() { }
    protected virtual void init() { }

    public virtual bool disable(IScreen newScreen) {
      disable();
      return recordInHistory;
    }

    public void init(
      IRxVal<WorldModel> selectedWorld, IObserver<ScreenEvent> eventStream, LORVARELAnalytics analytics,
      GameConfigCommon gameConfigCommon, IGameSpecificConfig gameConfig
    ) {
      // Every occurrence of Screen is removed, then a space goes between each lowercase-uppercase
      // pair: WorldSelectScreen becomes WorldSelect, then World Select.
      var screenName = GetType().Name.Replace("Screen", "");
      baseScreenName = Regex.Replace(screenName, "([a-z])([A-Z])", "$1 $2");
      screenType = baseScreenName.parseScreensEnum();
      this.analytics = analytics;
      this.selectedWorld = selectedWorld;
      this.eventStream = eventStream;
      this.gameConfigCommon = gameConfigCommon;
      this.gameConfig = gameConfig;

      init();
    }

    public override string ToString() => $"{nameof(Screen)}[{this.analyticsScreenName()}]";

    GameObject IScreen.gameObject => gameObject;

    /// <returns>true if back was handled</returns>
    public virtual bool handleBack() => false;
  }
}
