/*
 * Builds the game's ad service and connects its signals to game sound and UI input. The caller
 * gets a real, no-op or logging implementation, depending on whether the game runs in the editor
 * and on the config's ads setting. Only the real implementation built outside the editor goes
 * through setupDisablers. There, the ad signals are merged with debug-console toggles into the
 * single sound and UI-input controls.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Functional.Matching;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public static class LORVARELAdsInitializer {
    /// <summary>
    /// A persisted player pref. initialize reads it once, so a change made from the debug console
    /// only applies after a restart.
    /// </summary>
    static readonly PrefVal<bool> runRealLORVARELAdsInEditor =
      PrefVal.player.boolean(
        nameof(LORVARELAds) + "_runRealLORVARELAdsInEditor",
        defaultValue: false, uploadable: true
      );

    /// <summary>
    /// editorLorvarelAds replaces the logger only when real ads are off in the editor.
    /// </summary>
    public static LORVARELAds initialize(
      LORVARELConfig configuration,
      LORVARELAnalytics analytics,
      ITLPIAB iab,
      Option<ITiming> timing,
      Option<LORVARELAds> editorLorvarelAds = default(Option<LORVARELAds>)
    ) {
      // Setup runtime editor settings first, in case error 
      // happens in the step below
      if (Application.isEditor)
        DConsole.instance.onShow += dc => {
          var c = dc.registrarFor(nameof(LORVARELAds));
          c.register($"{nameof(runRealLORVARELAdsInEditor)}?", () => runRealLORVARELAdsInEditor);
          // Adds one console entry for each value in DConsole.bools. Each entry writes the pref
          // and reports that the change takes effect on the next restart.
          foreach (var b in DConsole.bools) {
            c.register($"{nameof(runRealLORVARELAdsInEditor)}={b}", () => {
              runRealLORVARELAdsInEditor.value = b;
              return $"{nameof(runRealLORVARELAdsInEditor)}={b} (effective next restart)";
            });
          }
        };

      foreach (var t in timing) t.openScope("ads");

      // Use correct ad implementation
      LORVARELAds ret;
      // Outside the editor, any adsEnabledWhen case other than IfNotPurchased or Never throws
      // ArgumentException.
      if (!Application.isEditor)
        ret = Match.match(configuration.adsEnabledWhen)
          .returning<LORVARELAds>()
          .when((AdsEnabledWhen.IfNotPurchased _) => {
            var ads = new LorvarelAdsImpl(configuration, analytics, iab, timing);
            setupDisablers(ads);
            return ads;
          })
          .when((AdsEnabledWhen.Never _) =>
            new LorvarelAdsNoOpImpl()
          ).getOrElse(() => F.throws<LORVARELAds>(new ArgumentException(
            "Unknown type: " + configuration.adsEnabledWhen
          )));
      else if (!runRealLORVARELAdsInEditor.value)
        ret = editorLorvarelAds.getOrElse(() => new LorvarelAdsLoggerImpl());
      else
        ret = new LorvarelAdsImpl(configuration, analytics, iab, timing);

      foreach (var t in timing) t.closeScope();

      return ret;
    }

    /// <summary>
    /// Runs once per real ad service. Each call adds its own console handlers.
    /// </summary>
    static void setupDisablers(LORVARELAds ads) {
      var disableSound = RxRef.a(false);
      var disableUiInput = RxRef.a(false);
      var dConsoleShowSpinner = RxRef.a(false);

      // Signals
      var dConsoleSignals = new AdNetworkSignals(disableUiInput, disableSound);
      var dConsole = F.t(dConsoleSignals, dConsoleShowSpinner.asVal);
      DConsole.instance.onShow += dc => {
        var r = dc.registrarFor(nameof(LORVARELGame));
        // The labels are inverted. For example, "game sound=False" sets disableSound to true,
        // which mutes the game.
        foreach (var b in DConsole.bools)
          r.register($"game sound={!b}", () => { disableSound.value = b; });
        foreach (var b in DConsole.bools)
          r.register($"ui input={!b}", () => { disableUiInput.value = b; });
        foreach (var b in DConsole.bools)
          r.register($"show spinner={b}", () => { dConsoleShowSpinner.value = b; });
      };
      if (Log.isDebug) Log.rdebug($"DConsole signals: {dConsoleSignals}");
      // UI input counts as disabled while the ads ask for it or while an interstitial is loading.
      // The second tuple item also marks that load as a reason to show the spinner.
      var baseAdSignals = F.t(
        new AdNetworkSignals(
          RxVal.anyOf(new IRxVal<bool>[] { ads.signals.disableUiInput, ads.interstitialLoading }, true),
          ads.signals.disableGameSound
        ),
        ads.interstitialLoading
      );
      if (Log.isDebug) Log.rdebug($"Ads signals: {baseAdSignals}");

      // Each pair holds the signals and a spinner flag. The ad pair and the console pair are
      // combined field by field.
      var signalsSeq = ImmutableArray.Create(baseAdSignals, dConsole);
      var signals = signalsSeq.Select(_ => _._1).ToImmutableArray().fold();
      var uiInputBlockers = RxVal.anyOf(signalsSeq.Select(_ => _._2).ToImmutableArray(), true);

      // Disable game sound
      LORVARELGame.disableGameSound(signals.disableGameSound);

      // Disable UI input
      var disableUiInputRx = signals.disableUiInput.zip(uiInputBlockers)
                                    .map(_ => _.ua((disableInput, showSpinner) =>
                                      disableInput.opt(
                                        new BlockUI(showSpinner: showSpinner)
                                      )
                                    ));
      // Gives None while input is allowed. Otherwise it gives a BlockUI whose spinner is on if any
      // spinner flag in signalsSeq is true.
      LORVARELGame.disableUIInput(disableUiInputRx);
      // Adds console entries that return the combined sound and input values for inspection.
      DConsole.instance.onShow += dc => {
        var r = dc.registrarFor(nameof(LORVARELGame));
        r.register(
          "log disableGameSound",
          () => signals.disableGameSound
        );
        r.register(
          "log disableUiInputRx",
          () => disableUiInputRx
        );
      };
    }
  }
}
