using Assets.Code.Screens.Coins;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Unlock {
  public interface IHasBuyWholeGameButton {
    Component buyAllContent { get; }
  }

  /// <summary>A locked item for money; the purchases part wires buy, or hides it without billing.</summary>
  public class ItemUnlockScreen : Screen, IHasBuyWholeGameButton {
    public UIClickForwarder buy;
    public Text price;
    public RectTransform buyAll;

    public Component buyAllContent => buyAll;

    /// <summary>Whether there is anything to press; a screen without it is not worth showing.</summary>
    public virtual bool hasActiveButtons => active(buy);

    protected static bool active(Component c) => c && c.gameObject.activeSelf;
  }

  /// <summary>Also for a rewarded video: the ads part pushes watchedIncentivized once it was watched.</summary>
  public class ItemUnlockScreenWithAds : ItemUnlockScreen {
    public UIClickForwarder watchVideo;
    public readonly Subject<Unit> watchedIncentivized = new Subject<Unit>();

    public override bool hasActiveButtons => base.hasActiveButtons || active(watchVideo);
  }

  public class WorldUnlockScreen : ItemUnlockScreenWithAds, IHasBuyWithCoinsButton {
    public UIClickForwarder buyWithCoins;
    public Text coinPrice;
    UIClickForwarder IHasBuyWithCoinsButton.buyWithCoins => buyWithCoins;

    public override bool hasActiveButtons => base.hasActiveButtons || active(buyWithCoins);
  }

  public class CarUnlockScreen : ItemUnlockScreen, IHasBuyWithCoinsButton {
    public UIClickForwarder buyWithCoins;
    public Text coinPrice;
    public Image ChestImage;
    UIClickForwarder IHasBuyWithCoinsButton.buyWithCoins => buyWithCoins;

    public override bool hasActiveButtons => base.hasActiveButtons || active(buyWithCoins);

    public void setItemPrice(IRxVal<string> price) => this.price.text = price.value;
  }
}
