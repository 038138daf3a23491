/*
 * Wins Advanced's first level twice against a served example config, so that the ads, which start
 * at the 2nd level load, are live on the second Level Finished screen. Each test replaces one text
 * of the config and then checks the log for which interstitial showed, or for the rate-us dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  /// <summary>Ads and the rate-us prompt on the level-finished screen, with the example config served.</summary>
  public class LevelFinishedTests {
    const string result = "Canvas/Level Finished/Result(Clone)";

    /// <summary>
    /// Holding the gas for four seconds reaches the finish.
    /// </summary>
    static GameRun win(GameRun run) => run.press("Canvas/Play/Controls(Clone)/Gas").wait(4);

    /// <summary>Wins the first level twice: the ads start at the second level load.</summary>
    static GameRun winTwice(string from = "{", string to = "{") {
      // The server is closed when winTwice returns, after both wins. The caller disposes the
      // returned run.
      using var server = new ConfigServer(ConfigServer.exampleConfig(from, to));
      var run = win(new GameRun("advanced", server.url).waitFor("Config tlpgame fetch").click("Canvas/Start/Play")
        .click("Canvas/Car Select/Cars(Clone)/Car 1").click("Canvas/Level Select/Levels(Clone)/Level 1")
        .click("Canvas/Level Select/Levels(Clone)/Level Info/Play"));
      return win(run.click($"{result}/Restart"));
    }

    [Theory]
    [InlineData("{", "Interstitial shown by AdBuddiz")]
    [InlineData("[\"AdBuddiz\", \"OGury\"]", "Interstitial shown by Ogury")]
    [InlineData("\"IfNotPurchased\"", null)]
    public void theInterstitialComesFromTheFirstNetworkInTheConfiguredOrder(string from, string shown) {
      // "{" leaves the config unchanged. An array becomes Ogury first, and "IfNotPurchased"
      // becomes "Never", which is expected to show no interstitial.
      var to = from == "{" ? from : from.StartsWith("[") ? "[\"OGury\", \"AdBuddiz\"]" : "\"Never\"";
      using var run = winTwice(from, to);
      Assert.Equal("Level Finished", run.screen);
      if (shown == null) Assert.DoesNotContain("Interstitial shown", run.log);
      else {
        Assert.Contains(shown, run.log);
        // Game sound must be switched off before the ad appears. For Ogury, the SDK's own
        // "interstitial shown" line is used as the moment of showing.
        Assert.True(run.log.IndexOf("Game sound off") < run.log.IndexOf(shown.EndsWith("Ogury") ? "[Presage SDK] interstitial shown" : shown));
        Assert.False(AudioListener.pause);
        // Six more seconds pass without an Ogury fetch expiring.
        Assert.DoesNotContain("OGuryFetchExpired", run.wait(6).log);
      }
    }

    [Fact]
    public void theRateUsPromptShowsAfterAWinAndHidesWhenLeaving() {
      // An interval of 0 lets the prompt appear on this second win.
      using var run = winTwice("\"interval\": 120", "\"interval\": 0");
      var dialog = run.find("Canvas/Dialogs/Dialog(Clone)");
      Assert.StartsWith("Do you like the game?", dialog.transform.Find("Text").GetComponent<Text>().text);
      run.click($"{result}/Home");
      // The dialog is held by reference because find cannot see inactive objects.
      Assert.False(dialog.activeSelf);
    }
  }
}
