using System.Collections;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// The start sequence shared by the editions: builds the ads, screens and purchases parts in
  /// that order, sets up the menu scenery and leaves the loading screen for the start screen.
  /// </summary>
  public class MainController<A, S, P> where S : ScreensInitPart where P : PurchasesInitPart {
    /// <summary>Run it as a coroutine; a frame passes between the stages.</summary>
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting, DataForGameType gameData, ScreensBinding screens,
      SpriteRenderer background, Ferr2DT_PathTerrain menuTerrain, AudioSource backgroundAudio,
      ModelsInitPart modelsInitPart, Fn<A> ads, Fn<IRxRef<WorldModel>, A, S> screensPart, Fn<S, P> purchases
    ) {
      stageReporting.start(InitStageName.AdsPart);
      var adsPart = ads();
      stageReporting.finish(InitStageName.AdsPart);
      yield return null;

      stageReporting.start(InitStageName.ScreensPart);
      var selectedWorld = RxRef.a(modelsInitPart.wModels[0]);
      var screensInit = screensPart(selectedWorld, adsPart);
      screensInit.init();
      stageReporting.finish(InitStageName.ScreensPart);
      yield return null;

      stageReporting.start(InitStageName.PurchasesPart);
      purchases(screensInit).init();
      stageReporting.finish(InitStageName.PurchasesPart);
      yield return null;

      stageReporting.start(InitStageName.Menu);
      background.sprite = gameData.background;
      backgroundAudio.clip = gameData.backgroundMusic;
      backgroundAudio.loop = true;
      Settings.musicEnabled.subscribe(on => {
        if (on) backgroundAudio.Play();
        else backgroundAudio.Stop();
      });
      stageReporting.finish(InitStageName.Menu);

      stageReporting.start(InitStageName.StartScreen);
      screensInit.sc.changeScreen(screens.start);
      stageReporting.finish(InitStageName.StartScreen);
    }
  }
}
