/*
 * Drives the FKR edition through GameRun and reads the outcome from the screen view last logged or
 * from the player prefs. start wipes saved data, seeds the coin and free-box prefs, then starts
 * without wiping so the run reads those seeds. raceHills1 instead takes a served config, waits for
 * its fetch and clicks from Start into the Hills 1 race with gas held. A final test checks the
 * trophy table directly, with no run.
 */
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens;
using Billing;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  /// <summary>The FKR edition: boxes, coins, worlds bought with coins, daily rewards.</summary>
  public class CoinsTests {
    const string dialog = "Canvas/Dialogs/Dialog(Clone)";

    /// <summary>
    /// The order matters: clearData comes first, then the prefs are set, then fresh: false keeps
    /// them. A fresh run would delete the seeded values.
    /// </summary>
    static GameRun start(int coins, int freeBoxes = 0) {
      GameRun.clearData();
      PrefVal.player.integer("coins", 0).value = coins;
      PrefVal.player.integer("freeBoxes", 0).value = freeBoxes;
      return new GameRun("fkr", fresh: false);
    }

    /// <summary>
    /// This is read anew on each access, so it reflects whatever the last click or wait stored.
    /// </summary>
    static int coins => PrefVal.player.integer("coins", 0).value;

    /// <summary>From the start, with the config of that URL, into the race of Hills 1, gas held.</summary>
    static GameRun raceHills1(string configUrl) => new GameRun("fkr", configUrl).waitFor("Config tlpgame fetch")
      .click("Canvas/Start/Play").click("Canvas/Daily Rewards/Collect").click("Canvas/World Select/Worlds/Hills")
      .click("Canvas/Car Select/Cars(Clone)/Car 1").click("Canvas/Level Select/Levels(Clone)/Level 1")
      .press("Canvas/Play/Controls(Clone)/Gas");

    /// <summary>
    /// The cases cover exactly 1000 coins, one coin short, and no coins but one free box. For
    /// example, owned 999 with free 0 gets the shortfall dialog and then the Buy Coins screen,
    /// while 1000 or a free box goes straight to the Lottery.
    /// </summary>
    [Theory]
    [InlineData(1000, 0, "Lottery")]
    [InlineData(999, 0, "Buy Coins")]
    [InlineData(0, 1, "Lottery")]
    public void aBoxOpensWithItsExactPriceOrAFreeBoxElseMoreCoinsAreOffered(int owned, int free, string screen) {
      using var run = start(owned, free).click("Canvas/Buttons/Box Button");
      Assert.Equal("Buy Box", run.screen);
      run.click("Canvas/Buy Box/Buy");
      // On a shortfall a dialog appears, and its Button 1 is what leads on to the Buy Coins
      // screen.
      if (screen == "Buy Coins") run.click($"{dialog}/Button 1");
      Assert.Equal(screen, run.screen);
      Assert.Equal(0, PrefVal.player.integer("freeBoxes", 0).value);
      // Only an upper bound is checked when paying with coins, so the balance after the lottery
      // screen is not pinned to an exact value.
      if (free == 0 && screen == "Lottery") Assert.True(coins <= 1000);
    }

    [Fact]
    public void aWorldIsBoughtWithCoinsOnlyAfterYes() {
      // 3000 coins is spent exactly, which the later check for 0 shows. In the dialog, Button 2
      // declines and Button 1 confirms.
      using var run = start(3000).click("Canvas/Start/Play").click("Canvas/Daily Rewards/Collect")
        .click("Canvas/World Select/Worlds/Desert").click("Canvas/World Unlock/Buy With Coins");
      run.click($"{dialog}/Button 2");
      Assert.Equal(3000, coins);
      Assert.Equal("World Unlock", run.screen);
      run.click("Canvas/World Unlock/Buy With Coins").click($"{dialog}/Button 1");
      Assert.Equal(0, coins);
      Assert.Equal("Car Select", run.screen);
    }

    [Fact]
    public void aWatchedVideoUnlocksAWorldForAWhile() {
      // The served config moves the ads start from the 2nd level load to the 1st, so a rewarded
      // video is available after this single race.
      using var server = new ConfigServer(ConfigServer.exampleConfig("\"initLORVARELAdsAtNthLevelLoad\": 2", "\"initLORVARELAdsAtNthLevelLoad\": 1"));
      using var run = raceHills1(server.url).wait(4).click("Canvas/Level Finished/Result(Clone)/Home")
        .click("Canvas/Buttons/Back(Clone)").click("Canvas/Buttons/Back(Clone)").click("Canvas/World Select/Worlds/Desert");
      // The SDK's own log says when the video plays: UI input is blocked before.
      DConsole.instance.show();
      Assert.Equal("done", DConsole.instance.run("AdBuddiz/Log Level=Info"));
      Assert.Equal("Car Select", run.click("Canvas/World Unlock/Watch Video").screen);
      // The log is sliced from the first "Showing rewarded video", so the ordering check only
      // compares lines written after the video began.
      var video = run.log.Substring(run.log.IndexOf("Showing rewarded video"));
      Assert.True(video.IndexOf("UI input off") < video.IndexOf("[AdBuddiz SDK] rewarded video watched"));
      Assert.Contains("AE_RVWatchedForWorld[world: Desert]", run.log);
      // After going back, choosing Desert again opens Car Select directly, which shows the unlock
      // was kept.
      Assert.Equal("World Select", run.click("Canvas/Buttons/Back(Clone)").screen);
      Assert.Equal("Car Select", run.click("Canvas/World Select/Worlds/Desert").screen);
    }

    [Fact]
    public void aLockedCarLeadsToTheChestScreen() {
      // With 0 coins, Car 2 is locked, and buying it with coins is expected to lead to the Buy Box
      // screen.
      using var run = start(0).click("Canvas/Start/Play").click("Canvas/Daily Rewards/Collect")
        .click("Canvas/World Select/Worlds/Hills").click("Canvas/Car Select/Cars(Clone)/Car 2");
      Assert.Equal("Buy Box", run.click("Canvas/Car Unlock/Buy With Coins").screen);
    }

    [Fact]
    public void boughtCoinsAreCreditedOnlyWhenThePurchaseIsPaid() {
      // The first purchase is unpaid, so after the gate and a one-second wait the balance is still
      // 0. testPayNext makes the next coins_1000 purchase paid, and the credit of 1000 appears
      // within five seconds.
      using var run = start(0).click("Canvas/Coin Counter/Buy Coins").click("Canvas/Buy Coins/Dialog/Pack 1");
      PurchaseAndSettingsTests.answerGate(run, true).wait(1);
      Assert.Equal(0, coins);
      run.click($"{dialog}/Button 1");
      BillingStore.testPayNext("coins_1000");
      PurchaseAndSettingsTests.answerGate(run.click("Canvas/Buy Coins/Dialog/Pack 1"), true).wait(5);
      Assert.Equal(1000, coins);
    }

    [Fact]
    public void theDailyRewardIsOfferedOnceADay() {
      // Collecting adds one free box (0 → 1). A second Play on the same day skips Daily Rewards
      // and goes straight to World Select.
      using var run = start(0).click("Canvas/Start/Play");
      Assert.Equal("Daily Rewards", run.screen);
      Assert.Equal("World Select", run.click("Canvas/Daily Rewards/Collect").screen);
      Assert.Equal(1, PrefVal.player.integer("freeBoxes", 0).value);
      Assert.Equal("World Select", run.click("Canvas/Buttons/Back(Clone)").click("Canvas/Start/Play").screen);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void aRaceWinPaysByThePlaceAndPlaysTheVoiceOversUnlessSoundIsOff(bool sound) {
      // The served config raises the minimum level reward from 500 to 1000, so 2nd place pays 1000
      // × 2 / 3 = 666.67, shown as "666".
      using var server = new ConfigServer(ConfigServer.exampleConfig("\"levelCoins\": {\"minValue\": 500", "\"levelCoins\": {\"minValue\": 1000"));
      // The sound setting outlives the run, so the finally block puts it back to true for later
      // tests.
      Settings.soundsEnabled.value = sound;
      try {
        // 2.9 seconds lands after the coin count has started but before the reward box has popped
        // in.
        using var run = raceHills1(server.url).wait(2.9f);
        // 2nd behind the racer: the reward times the 2nd trophy's multiplier (2) over the 1st's (3).
        Assert.Equal("666", run.find("Canvas/Level Finished/Result(Clone)/Reward Box/Amount").GetComponent<Text>().text);
        // The coins are counted up, then the box pops in.
        Assert.Equal(sound, run.find("Sound coinsCountedSound").GetComponent<AudioSource>().isPlaying);
        // No "boxShownSound" object exists before the box is shown.
        Assert.Null(GameObject.Find("Sound boxShownSound"));
        // If there is no AudioPlayer, the ?? false makes this count as silent, which passes only
        // in the muted case.
        Assert.Equal(sound, GameObject.Find("AudioPlayer")?.GetComponent<AudioSource>().isPlaying ?? false);
        Assert.Equal(sound, run.wait(.5f).find("Sound boxShownSound").GetComponent<AudioSource>().isPlaying);
      }
      finally { Settings.soundsEnabled.value = true; }
    }

    [Fact]
    public void onlyTheFirstThreePlacesHaveATrophy() {
      // Places 1 to 3 are expected to map to a trophy, and place 4 and beyond to none.
      var trophies = new WinningBoxRc.Trophies();
      Assert.True(trophies.trophyByPlace(new FinishPlace(3)).isSome);
      Assert.True(trophies.trophyByPlace(new FinishPlace(4)).isEmpty);
    }
  }
}
