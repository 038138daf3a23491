/*
 * Exercises the Pony edition's Customize screen, which Start's Play opens. An item's "Equipped"
 * child shows whether it is worn. A restart without wiping saved data checks that the choice
 * persists, and the item data is also round-tripped through its string form.
 */
using Assets.Code.Pony;
using Xunit;

namespace Game.Tests {
  /// <summary>The Pony edition's customise screen.</summary>
  public class PonyTests {
    const string items = "Canvas/Customize(Clone)/Items";

    static GameRun customize(bool fresh) => new GameRun("pony", fresh: fresh).click("Canvas/Start/Play");

    static bool equipped(GameRun run, string item) => run.find($"{items}/{item}").transform.Find("Equipped").gameObject.activeSelf;

    [Fact]
    public void anEquippedItemStaysEquippedAfterARestart() {
      using (var run = customize(true).click($"{items}/Hat 2")) {
        Assert.True(equipped(run, "Hat 2"));
        Assert.False(equipped(run, "Hat 1"));
      }
      // fresh: false keeps the saved equip, so Hat 2 is still worn after the restart.
      using (var run = customize(false)) Assert.True(equipped(run, "Hat 2"));
    }

    [Fact]
    public void aLockedItemStartsTheBuyAllPurchase() {
      // Wings 1 is locked, so clicking it goes through the parental gate to an unlock_all
      // purchase, which is unpaid by default.
      using var run = customize(true).click($"{items}/Wings 1");
      Assert.Equal("Parental Gate", run.screen);
      PurchaseAndSettingsTests.answerGate(run, true);
      Assert.Contains("Billing: purchase of unlock_all: not paid", run.log);
      run.click("Canvas/Dialogs/Dialog(Clone)/Button 1");
    }

    [Fact]
    public void aStoredItemIsReadBackWithItsColour() {
      // "Hat:2" splits into the name "Hat" and the number 2, and serializes back to the same text.
      var data = new PonyItemData("Hat:2");
      Assert.Equal(new PonyItemData("Hat", 2), data);
      Assert.Equal("Hat:2", data.serialize());
    }
  }
}
