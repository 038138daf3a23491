/*
 * Checks behaviour that no screen flow reaches, using xUnit facts. One fact checks how an in-app
 * purchase entry rewrites its Android SKU, derives the iOS id and reports empty fields. Another
 * starts a level through clicks and finishes it with a debug console command. The last steps a
 * hill and its camera through time and counts the coins laid ahead.
 */
using System.Linq;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  /// <summary>What no screen flow reaches: the IAP checks of the editor, the debug console, coins along a hill.</summary>
  public class ToolsTests {
    [Fact]
    public void skusAreCutCleanedAndPrefixedAndEmptyFieldsAreReported() {
      // The SKU is 208 characters: "My Gem! " plus 200 X's.
      var iap = new IAP { androidSku = "My Gem! " + new string('X', 200), defaultLanguageListing = new IAPListing() };
      iap.onValidate();
      // "My Gem! " becomes "my_gem__": letters are lowercased and the space and "!" become
      // underscores.
      Assert.Equal(141, iap.androidSku.Length);
      Assert.StartsWith("my_gem__xx", iap.androidSku);
      // The iPhone id is the bundle identifier, a dot, then the cleaned Android SKU.
      Assert.Equal($"{GeneratedBuildInfo.bundleIdentifier}.{iap.androidSku}", iap.skuForPlatform(RuntimePlatform.IPhonePlayer));
      Assert.Equal(new[] { "defaultLanguageListing: title can't be empty" }, iap.validate);
      // The validate list is re-read here without calling onValidate again, so a blank SKU is
      // reported as empty.
      iap.androidSku = " ";
      iap.defaultLanguageListing.title = "Gems";
      Assert.Equal(new[] { "androidSku cannot be empty" }, iap.validate);
    }

    [Fact]
    public void aConsoleCommandFinishesTheLevelInTheGivenPlace() {
      using var run = new GameRun("advanced").click("Canvas/Start/Play").click("Canvas/Car Select/Cars(Clone)/Car 1")
        .click("Canvas/Level Select/Levels(Clone)/Level 1").click("Canvas/Level Select/Levels(Clone)/Level Info/Play");
      DConsole.instance.show();
      Assert.Contains("RC racing/On Finished place 2nd", DConsole.instance.commandNames);
      DConsole.instance.run("RC racing/On Finished place 2nd");
      Assert.Equal("Level Finished", run.wait(.2f).screen);
      // Finishing in second place shows 111 coins on the result screen.
      Assert.Equal("111", run.find("Canvas/Level Finished/Result(Clone)/Coins").GetComponent<Text>().text);
    }

    [Fact]
    public void coinsAreLaidInRowsOverTheHillAheadOfTheCamera() {
      Host.reset();
      var camera = new GameObject("Camera").AddComponent<Camera>();
      camera.gameObject.tag = "MainCamera";
      var hill = new GameObject("Hill").AddComponent<HillCoins>();
      hill.generator = hill.gameObject.AddComponent<HillGeneratorBase>();
      hill.coinPrefab = Host.prefab(new GameObject("Coin"));
      Host.run(.2f);
      var coins = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Coin(Clone)").Select(t => t.position).ToList();
      // With the camera at the origin, ten coins sit at x = 110, 120, … 200.
      Assert.Equal(Enumerable.Range(1, 10).Select(i => 100f + 10 * i), coins.Select(p => p.x));
      // coins[4] is at x = 150 and sits 10 above the scaled hill height there, compared to 3
      // decimals.
      Assert.Equal(hill.generator.hillFunctionScaled(150) + 10, coins[4].y, 3);
      camera.transform.position = new Vector3(150, 0, 0);
      Host.run(.2f);
      // After the camera moves, ten more coins are laid and the first ten remain, giving 20.
      Assert.Equal(20, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Coin(Clone)"));
    }
  }
}
