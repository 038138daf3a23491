/*
 * Runs the Advanced edition several times against the same saved data and infers which config was
 * in force from the ads-init log line. The example config starts ads at the 2nd level load, so a
 * single level entry logs nothing and a restart logs "… 2". The defaults start them at the 1st
 * load, logging "… 1". enterLevel clicks from Start into Level 1.
 */
using Xunit;

namespace Game.Tests {
  /// <summary>The example config has the ads subsystem start at the 2nd level load; the defaults at the 1st.</summary>
  public class ConfigTests {
    const string adsInit = "Trying to init LORVAREL Ads at level load";

    static GameRun enterLevel(GameRun run) => run.click("Canvas/Start/Play")
      .click("Canvas/Car Select/Cars(Clone)/Car 1").click("Canvas/Level Select/Levels(Clone)/Level 1")
      .click("Canvas/Level Select/Levels(Clone)/Level Info/Play");

    [Fact]
    public void fetchedConfigsAreUsedAndCachedWithoutAServerTheCacheThenTheDefaults() {
      using (var server = new ConfigServer(ConfigServer.exampleConfig()))
      using (var run = enterLevel(new GameRun("advanced", $"{GameRun.noServer} {server.url}"))) {
        Assert.Contains("Config game: loaded", run.log);
        Assert.DoesNotContain(adsInit, run.log);
        // Restarting is the second level load, which is where the fetched config starts the ads.
        run.press("Canvas/Play/Controls(Clone)/Gas").wait(4).click("Canvas/Level Finished/Result(Clone)/Restart");
        Assert.Contains($"{adsInit} 2", run.log);
      }
      // With no server reachable and the saved data kept, the cached config applies, so there is
      // still no init on the first load.
      using (var run = enterLevel(new GameRun("advanced", fresh: false))) {
        Assert.DoesNotContain(adsInit, run.log);
      }
      // A fresh run has no cache and no server, so the defaults apply.
      using (var run = enterLevel(new GameRun("advanced")))
        Assert.Contains($"{adsInit} 1", run.log);
    }

    [Fact]
    public void aConfigThatDoesNotParseFallsBackToTheDefaultsAndLeavesTheCachedOne() {
      // This run only serves to cache a valid config for the next steps.
      using (var server = new ConfigServer(ConfigServer.exampleConfig())) new GameRun("advanced", server.url).Dispose();
      // The number is replaced with the string "x", so the config no longer parses.
      var broken = ConfigServer.exampleConfig("\"initLORVARELAdsAtNthLevelLoad\": 2", "\"initLORVARELAdsAtNthLevelLoad\": \"x\"");
      using (var server = new ConfigServer(broken))
      using (var run = enterLevel(new GameRun("advanced", server.url, fresh: false))) {
        Assert.Contains("Error while reading config", run.log);
        Assert.Contains($"{adsInit} 1", run.log);
      }
      // No init on the first load shows that the valid cached config survived the broken fetch.
      using (var run = enterLevel(new GameRun("advanced", fresh: false)))
        Assert.DoesNotContain(adsInit, run.log);
    }
  }
}
