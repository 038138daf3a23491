/*
 * Covers the parental gate before purchases, unpaid purchases of locked worlds, a locked car's
 * price, and the settings toggles and code entry. answerGate is shared with the other test
 * classes. It reads the gate's multiplication, computes the product and clicks the first of the
 * three answers that matches or mismatches it, as asked.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Code.Screens;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  public class PurchaseAndSettingsTests {
    const string gate = "Canvas/Parental Gate";

    /// <summary>Answers the parental gate's sum, rightly or not.</summary>
    public static GameRun answerGate(GameRun run, bool right) {
      // For a question such as "3 x 4", the product is "12". First throws if no answer label fits
      // the request.
      var m = Regex.Match(run.find($"{gate}/Question").GetComponent<Text>().text, @"(\d+) x (\d+)");
      var product = (int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value)).ToString();
      var answer = Enumerable.Range(1, 3).First(i =>
        (run.find($"{gate}/Answer {i}/Label").GetComponent<Text>().text == product) == right);
      return run.click($"{gate}/Answer {answer}");
    }

    static GameRun openLockedWorld() => new GameRun("pony").click("Canvas/Start/Play")
      .click("Canvas/Customize(Clone)/Play").click("Canvas/World Select/Worlds/Desert");

    [Fact]
    public void aLockedWorldIsSoldAfterTheGateAndAnUnpaidPurchaseUnlocksNothing() {
      using var run = openLockedWorld();
      Assert.Equal("World Unlock", run.screen);
      run.click("Canvas/World Unlock/Buy");
      Assert.Equal("Parental Gate", run.screen);
      answerGate(run, true);
      Assert.Contains("Billing: purchase of unlock_all: not paid", run.log);
      Assert.Contains("Purchase failed.", run.find("Canvas/Dialogs/Dialog(Clone)/Text").GetComponent<Text>().text);
      run.click("Canvas/Dialogs/Dialog(Clone)/Button 1");
      // Reopening Desert still lands on World Unlock, so the unpaid purchase unlocked nothing.
      run.click("Canvas/Buttons/Back(Clone)").click("Canvas/World Select/Worlds/Desert");
      Assert.Equal("World Unlock", run.screen);
    }

    [Fact]
    public void aWrongAnswerAtTheGateBuysNothing() {
      using var run = openLockedWorld().click("Canvas/World Unlock/Buy");
      answerGate(run, false);
      // A wrong answer must not reach billing at all.
      Assert.DoesNotContain("Billing: purchase", run.log);
      Assert.Equal("Wrong answer.", run.find("Canvas/Dialogs/Dialog(Clone)/Text").GetComponent<Text>().text);
      run.click("Canvas/Dialogs/Dialog(Clone)/Button 1");
    }

    [Fact]
    public void aLockedCarOpensTheCarUnlockScreenWithItsPrice() {
      using var run = new GameRun("advanced").click("Canvas/Start/Play").click("Canvas/Car Select/Cars(Clone)/Car 2");
      Assert.Equal("Car Unlock", run.screen);
      // The price text is read from the Car Unlock screen as displayed.
      Assert.Equal("0.99 €", run.find("Canvas/Car Unlock/Price").GetComponent<Text>().text);
    }

    [Fact]
    public void settingsTogglesFlipTheSettingsAndCodesAreRefused() {
      using var run = new GameRun("advanced").click("Canvas/Buttons/Settings(Clone)");
      // The starting value is recorded because the setting outlives earlier runs.
      var sound = Settings.soundsEnabled.value;
      // Sound flips and Tilt turns the accelerometer on. Touch later turns it off, and the second
      // Sound click flips sound back.
      run.click("Canvas/Settings/Sound").click("Canvas/Settings/Tilt");
      Assert.Equal(!sound, Settings.soundsEnabled.value);
      Assert.True(Settings.accelerometerControls.value);
      // find throws instead of returning null, so this passes only while the Settings panel stays
      // active.
      Assert.False(run.click("Canvas/Settings/Touch").click("Canvas/Settings/Sound").find("Canvas/Settings") == null);
      Assert.False(Settings.accelerometerControls.value);
      Assert.Equal(sound, Settings.soundsEnabled.value);
      // The code is typed by setting the field's text directly.
      run.find("Canvas/Settings/Code").GetComponent<InputField>().text = "FREECAR";
      run.click("Canvas/Settings/Redeem");
      Assert.Contains("Code 'FREECAR' not redeemed", run.log);
    }
  }
}
