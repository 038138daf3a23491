/*
 * Checks the flow common to all editions through GameRun: each Start screen and where it leads,
 * history navigation, driving to the finish, the brake and gas physics, the action effect, and
 * frame-level guards. Two tests call Host directly so that several inputs land in one frame,
 * without the 0.2 seconds that run.click adds after each one.
 */
using com.beltelor.LORVARELLib.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests {
  public class StartAndPlayTests {
    const string play = "Canvas/Start/Play", car1 = "Canvas/Car Select/Cars(Clone)/Car 1",
      level1 = "Canvas/Level Select/Levels(Clone)/Level 1", gas = "Canvas/Play/Controls(Clone)/Gas",
      brake = "Canvas/Play/Controls(Clone)/Brake", action = "Canvas/Play/Controls(Clone)/Action",
      back = "Canvas/Buttons/Back(Clone)", settings = "Canvas/Buttons/Settings(Clone)";

    /// <summary>
    /// Each edition's Start button leads to a different next screen.
    /// </summary>
    [Theory]
    [InlineData("advanced", "Car Select")]
    [InlineData("pony", "Pony Customize")]
    [InlineData("fkr", "Daily Rewards")]
    public void eachEditionStartsOnItsStartScreenAndItsStartButtonLeadsOn(string edition, string next) {
      using var run = new GameRun(edition);
      // Loading is reported before Start, and screen returns only the last view.
      Assert.Contains("AE_ScreenView[screen: Loading]", run.log);
      Assert.Equal("Start", run.screen);
      Assert.Equal(next, run.click(play).screen);
    }

    [Fact]
    public void menusWalkForwardAndBackThroughTheHistory() {
      using var run = new GameRun("pony");
      // The Settings button shows on Start and is inactive on World Select.
      Assert.True(run.find(settings).activeSelf);
      run.click(play).click("Canvas/Customize(Clone)/Play");
      Assert.Equal("World Select", run.screen);
      Assert.False(run.find("Canvas/Buttons").transform.Find("Settings(Clone)").gameObject.activeSelf);
      Assert.Equal("Level Select", run.click("Canvas/World Select/Worlds/Hills").screen);
      Assert.Equal("World Select", run.click(back).screen);
      // Escape steps back through the history just as the Back button does.
      Assert.Equal("Pony Customize", run.key(KeyCode.Escape).screen);
    }

    [Fact]
    public void drivingToTheFinishShowsTheLevelFinishedScreenWithTheCoins() {
      using var run = new GameRun("advanced");
      run.click(play).click(car1).click(level1).click("Canvas/Level Select/Levels(Clone)/Level Info/Play");
      Assert.Equal("Play Hills 1", run.screen);
      run.press(gas).wait(4);
      Assert.Equal("Level Finished", run.screen);
      // The level is expected to pay exactly 1 coin in the Advanced edition with the default
      // config.
      Assert.Equal("1", run.find("Canvas/Level Finished/Result(Clone)/Coins").GetComponent<UnityEngine.UI.Text>().text);
      Assert.Equal("Level Select", run.click("Canvas/Level Finished/Result(Clone)/Home").screen);
    }

    [Fact]
    public void theBrakeSlowsTheCarAtTopSpeedAndTheGasDrivesOnAfterBraking() {
      using var run = new GameRun("pony").click(play).click("Canvas/Customize(Clone)/Play")
        .click("Canvas/World Select/Worlds/Hills").click(level1);
      var body = run.find("Car(Clone)").GetComponent<Rigidbody2D>();
      run.press(gas).wait(1);
      // After one second of gas, x-velocity reaches at least 19. Then 0.3 seconds of braking
      // brings it below 15.
      Assert.True(body.velocity.x >= 19);
      Host.pointerUp(run.find(gas));
      run.press(brake).wait(.3f);
      Assert.True(body.velocity.x < 15);
      // The brake is released two seconds later, and the gas must still drive the car forward
      // afterwards.
      Host.pointerUp(run.wait(2).find(brake));
      run.press(gas).wait(2);
      Assert.True(body.velocity.x > 0);
    }

    /// <summary>The desert worlds: FKR's tank, Pony's fire engine.</summary>
    [Theory]
    [InlineData("fkr", "Canvas/Daily Rewards/Collect", "Canvas/Car Select/Cars(Clone)/Car 1")]
    [InlineData("pony", "Canvas/Customize(Clone)/Play", null)]
    public void theActionButtonPlaysTheEffectWhileHeld(string edition, string next, string car) {
      // unlockedAll is set after the wipe and read with fresh: false, so Desert is open without
      // buying.
      GameRun.clearData();
      PrefVal.player.boolean("unlockedAll", false).value = true;
      using var run = new GameRun(edition, fresh: false).click(play).click(next).click("Canvas/World Select/Worlds/Desert");
      // FKR passes through Car Select, while Pony goes straight to the levels.
      if (car != null) run.click(car);
      // The effect must play while the Action button is held and stop within 0.2 seconds of
      // release.
      var effect = run.click(level1).press(action).wait(.2f).find("Effect(Clone)").GetComponent<ParticleSystem>();
      Assert.True(effect.isPlaying);
      Host.pointerUp(run.find(action));
      run.wait(.2f);
      Assert.False(effect.isPlaying);
    }

    [Fact]
    public void onlyTheFirstScreenEventOfAFrameIsHandled() {
      using var run = new GameRun("advanced");
      run.click(play).click(car1).click(level1).click("Canvas/Level Select/Levels(Clone)/Level Info/Play").press(gas).wait(4);
      GameObject home = run.find("Canvas/Level Finished/Result(Clone)/Home"), restart = run.find("Canvas/Level Finished/Result(Clone)/Restart");
      // Both clicks fall in the same frame. Home is handled, giving Level Select, and the Restart
      // event is never logged.
      Host.click(home);
      Host.click(restart);
      Assert.Equal("Level Select", run.wait(1).screen);
      Assert.DoesNotContain("ScreenEventRestartClicked", run.log);
    }

    [Fact]
    public void aLevelEnteredTwiceWhileLoadingIsRefusedOnce() {
      using var run = new GameRun("pony");
      run.click(play).click("Canvas/Customize(Clone)/Play").click("Canvas/World Select/Worlds/Hills");
      var level = run.find(level1);
      // Two clicks in one frame: the second load meets the LOADING state and is refused, so
      // AE_LevelStarted appears exactly once.
      Host.click(level);
      Host.click(level);
      Host.run(.5f);
      Assert.Contains("Load level called in wrong state: LOADING", run.log);
      Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.log, "AE_LevelStarted"));
    }
  }
}
