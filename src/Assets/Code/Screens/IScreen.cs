using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens {
  public interface IScreen {
    GameObject gameObject { get; }
    bool useBackground { get; }
    Option<ScreensEnum> screenType { get; }
    bool backButtonEnabled(GameFlavor flavor);
    void enable(IScreenChangeIntent intent);
    /// <returns>whether the outgoing screen goes onto the back history</returns>
    bool disable(IScreen newScreen);
    /// <returns>true if back was handled</returns>
    bool handleBack();

    string baseScreenName => GetType().Name;
    string nameSuffix => string.Empty;

    /// <summary>e.g. "Play" or, with a level label as suffix, "Play level-3".</summary>
    string analyticsScreenName() => string.IsNullOrEmpty(nameSuffix) ? baseScreenName : $"{baseScreenName} {nameSuffix}";

    bool isScreenNameInList(ImmutableArray<ScreensEnum> list) => screenType.exists(s => !list.IsDefault && list.Contains(s));
  }

  /// <summary>Why a screen is shown; it gets it in enable.</summary>
  public interface IScreenChangeIntent { }

  public sealed class DefaultIntent : IScreenChangeIntent {
    public static readonly DefaultIntent instance = new DefaultIntent();
    public override string ToString() => nameof(DefaultIntent);
  }

  public interface IScreenElementTick {
    void tick();
  }

  public interface IAdvancedScreenElement {
    void initAdvanced(AdvancedGameModel model);
  }
}
