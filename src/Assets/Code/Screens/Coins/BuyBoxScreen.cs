/*
 * Shows a box that flies in from a given transform to its resting spot, with a free label or the
 * price, and reports clicks on the buy button as a buy-box event.
 */
using Assets.Code.Configuration;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Coins {
  public class BuyBoxScreen : Screen {
    public Transform box;
    public UIClickForwarder buy;
    public Text price;
    public GameObject freeLabel;
    Vector3 home;

    protected override void init() {
      home = box.position;
      buy.onClick.subscribe(_ => eventStream.push(ScreenEventBuyBoxClicked.instance));
      // The price is filled only when the game config is an FKRsGameConfig; otherwise the text
      // stays as it was.
      foreach (var fkr in F.opt(gameConfig as FKRsGameConfig)) price.text = fkr.coins.lottery.boxPrice.ToString();
    }

    public void showAnimated(Transform from, bool freeBox) {
      freeLabel.SetActive(freeBox);
      price.gameObject.SetActive(!freeBox);
      box.position = from.position;
      // The box starts at the source at a fifth of its size and grows to full size over the same
      // half second it moves home.
      box.localScale = Vector3.one * .2f;
      box.DOMove(home, .5f);
      box.DOScale(Vector3.one, .5f);
    }

    /// <summary>Offers buying coins; true when the player wants to.</summary>
    public static Future<bool> notEnoughCoinsDialog(DialogFactory dialogFactory) =>
      dialogFactory.createYesNo("Not enough coins! Do you want to get more?");

    public static void notEnoughCoinsInfo(DialogFactory dialogFactory) =>
      dialogFactory.createShortInfo("Not enough coins!", "Close", ModalDialog.ButtonColor.ORANGE);
  }
}
