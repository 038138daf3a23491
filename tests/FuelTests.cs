/*
 * Exercises the Advanced edition's fuel tank through the player prefs "advanced_fuel" and
 * "advanced_fuelEmptySince". start wipes saved data and seeds both prefs. It then runs without
 * wiping and stops on Level 1's info panel, where Play either starts the level or shows the refill
 * panel. The fuel property reads the tank back after each step.
 */
using System;
using com.beltelor.LORVARELLib.Data;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  /// <summary>The Advanced edition: a tank of 5, one unit a level, the refill panel at zero.</summary>
  public class FuelTests {
    const string levels = "Canvas/Level Select/Levels(Clone)", refill = levels + "/Refill", info = levels + "/Level Info";

    static int fuel => PrefVal.player.integer("advanced_fuel", 5).value;

    /// <summary>
    /// emptySince decides whether a free refill is due. A day ago counts as due, and DateTime.Now
    /// does not.
    /// </summary>
    static GameRun start(int fuel, DateTime emptySince, string configUrl = GameRun.noServer) {
      GameRun.clearData();
      PrefVal.player.integer("advanced_fuel", 5).value = fuel;
      PrefVal.player.dateTime("advanced_fuelEmptySince", DateTime.MinValue).value = emptySince;
      // Waiting for the config fetch log means the fetch has finished before any clicks. With
      // noServer it fails at once.
      return new GameRun("advanced", configUrl, fresh: false).waitFor("Config tlpgame fetch").click("Canvas/Start/Play").click("Canvas/Car Select/Cars(Clone)/Car 1")
        .click($"{levels}/Level 1");
    }

    static string text(GameRun run, string path) => run.find(path).GetComponent<Text>().text;

    [Fact]
    public void aLevelCostsOneUnitAndAWinGivesOneBack() {
      using var run = start(1, DateTime.MinValue);
      Assert.Equal("Level 1", text(run, $"{info}/Name"));
      Assert.Equal("Level Completed", text(run, $"{info}/Achievement 1/Text"));
      Assert.Equal("Perfect Run", text(run, $"{info}/Achievement 4/Text"));
      run.click($"{info}/Play");
      // Starting the level costs one unit (1 → 0), and winning it returns one (0 → 1).
      Assert.Equal(0, fuel);
      run.press("Canvas/Play/Controls(Clone)/Gas").wait(4);
      Assert.Equal(1, fuel);
    }

    [Fact]
    public void anEmptyTankShowsTheRefillPanelWhereADueFreeRefillFillsItAndABoughtOneEndsUnpaid() {
      using var run = start(0, DateTime.Now.AddDays(-1)).click($"{info}/Play");
      // With an empty tank, Play opens the refill panel instead of starting the level.
      Assert.DoesNotContain("AE_LevelStarted", run.log);
      run.click($"{refill}/Free Refill");
      // A due free refill fills the tank to 5.
      Assert.Equal(5, fuel);
      using var unpaid = start(0, DateTime.Now).click($"{info}/Play");
      // For a tank emptied just now, the Free Refill button is present but inactive.
      Assert.False(unpaid.find(refill).transform.Find("Free Refill").gameObject.activeSelf);
      unpaid.click($"{refill}/Buy Refill");
      Assert.Contains("Billing: purchase of refill_fuel: not paid", unpaid.log);
      Assert.Equal(0, fuel);
      unpaid.click("Canvas/Dialogs/Dialog(Clone)/Button 1").click($"{refill}/Watch Video");
      // No video can be offered, since this run uses no config server.
      Assert.Contains("No videos available.", text(unpaid, "Canvas/Dialogs/Dialog(Clone)/Text"));
      unpaid.click("Canvas/Dialogs/Dialog(Clone)/Button 1");
    }
  
    [Fact]
    public void aWatchedVideoAddsFuelAndHidesTheRefillPanel() {
      using var server = new ConfigServer(ConfigServer.exampleConfig("\"initLORVARELAdsAtNthLevelLoad\": 2", "\"initLORVARELAdsAtNthLevelLoad\": 1"));
      // One unit is spent on the first Play, and leaving through Pause → Home does not give it
      // back. The second Play therefore meets an empty tank and the refill panel.
      using var run = start(1, DateTime.Now, server.url).click($"{info}/Play")
        .click("Canvas/Play/Controls(Clone)/Pause").click("Canvas/Play/Controls(Clone)/Pause Panel/Home")
        .click($"{levels}/Level 1").click($"{info}/Play").click($"{refill}/Watch Video");
      // The video adds one unit to the empty tank (0 → 1).
      Assert.Equal(1, fuel);
      // The panel is reached through Main's screen object because run.find only finds active
      // objects, and this one is expected to be hidden.
      Assert.False(run.main.screens.levelSelect.currentScreen.transform.Find("Refill").gameObject.activeSelf);
    }
  }
}
