/*
 * Base for screens that a forwarder hosts. The public init stores the world, the event stream,
 * analytics and both configs, then calls the overridable init, so subclasses can use all of them
 * there. handleBack returns false here, leaving back unhandled.
 */
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>A screen built for one world, hosted by a ScreenForwarder.</summary>
  public abstract class ForwardedScreen : MonoBehaviour {
    protected WorldModel world;
    protected IObserver<ScreenEvent> eventStream;
    protected LORVARELAnalytics analytics;
    protected IGameSpecificConfig gameConfig;
    protected GameConfigCommon gameConfigCommon;

    public void init(
      WorldModel world, IObserver<ScreenEvent> eventStream, LORVARELAnalytics analytics,
      IGameSpecificConfig gameConfig, GameConfigCommon gameConfigCommon
    ) {
      this.world = world;
      this.eventStream = eventStream;
      this.analytics = analytics;
      this.gameConfig = gameConfig;
      this.gameConfigCommon = gameConfigCommon;
      init();
    }

    protected virtual void init() { }

    public virtual bool handleBack() => false;
  }
}
