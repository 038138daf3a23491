/*
 * firstInit wires every answer button once. ask draws a product question, shows the screen and
 * returns a future whose promise is kept as pending. An answer clears pending, goes back,
 * completes the promise, and opens a short info dialog if the answer was wrong; back completes it
 * with false.
 */
using System;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>Before a purchase, a sum to solve: the right answer lets it go on; a wrong one or back cancels.</summary>
  public class ParentalGateScreen : Screen {
    public Text question;
    public UIClickForwarder[] answers;
    public Text[] answerTexts;

    static readonly Random random = new Random();
    ScreenController sc;
    DialogFactory dialogFactory;
    Option<Promise<bool>> pending;
    int rightIndex;

    public override bool recordInHistory => false;

    public void firstInit(ScreenController sc, DialogFactory dialogFactory) {
      this.sc = sc;
      this.dialogFactory = dialogFactory;
      for (var i = 0; i < answers.Length; i++) {
        var idx = i;
        // idx is a copy made on each pass; rightIndex is read at click time, so each handler
        // follows the current question.
        answers[i].onClick.subscribe(_ => answered(idx == rightIndex));
      }
    }

    /// <summary>Shows the gate; true only on the right answer.</summary>
    public Future<bool> ask() {
      // Settles an earlier unanswered question with false, so at most one promise is pending.
      finish(false);
      int a = random.Next(2, 10), b = random.Next(2, 10);
      question.text = $"Ask your parents: how much is {a} x {b}?";
      rightIndex = random.Next(answers.Length);
      // Answers step by b around the right one: with a=3, b=4 and rightIndex 1, the texts read 8,
      // 12, 16 and so on.
      for (var i = 0; i < answerTexts.Length; i++) answerTexts[i].text = (a * b + (i - rightIndex) * b).ToString();
      var f = Future<bool>.async(p => pending = F.some(p));
      sc.changeScreen(this);
      return f;
    }

    void answered(bool right) {
      // Taken and cleared first, so the promise is completed only here even if going back calls
      // handleBack.
      var answer = pending;
      pending = F.none<Promise<bool>>();
      sc.back();
      foreach (var p in answer) p.tryComplete(right);
      if (!right) dialogFactory.createShortInfo("Wrong answer.", "Close", ModalDialog.ButtonColor.ORANGE);
    }

    void finish(bool passed) {
      foreach (var p in pending) p.tryComplete(passed);
      pending = F.none<Promise<bool>>();
    }

    public override bool handleBack() {
      finish(false);
      return false;
    }
  }
}
