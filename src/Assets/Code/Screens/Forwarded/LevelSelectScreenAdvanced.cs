/*
 * In the fuel edition, a level click opens the info panel instead of starting the level, and the
 * panel's play button pushes the stored level to levelClick. The three refill buttons push refill
 * events with their mode. initAdvanced ties the fuel text to the model and hides the refill panel
 * whenever fuel is above zero. Back closes whichever panel is open.
 */
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine.UI;
using Mode = Assets.Code.Screens.Events.ScreenEventRefillClicked.Mode;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// Fuel edition level select: a level opens its info panel, whose play button starts it; an
  /// empty tank shows the refill panel (free once the wait is over, else buy or video).
  /// </summary>
  public class LevelSelectScreenAdvanced : LevelSelectScreen, IAdvancedScreenElement {
    public GasRefillPanelBinding refillPanel;
    public LevelInfoPanelBinding levelInfoPanel;
    public Text fuelText;

    AdvancedGameModel model;
    /// <summary>
    /// The level the info panel shows; None while the panel is hidden, so play does nothing then.
    /// </summary>
    Option<LevelNumber> infoLevel = F.none<LevelNumber>();

    protected override void init() {
      base.init();
      var r = refillPanel;
      r.freeRefill.onClick.subscribe(_ => eventStream.push(new ScreenEventRefillClicked(Mode.Free)));
      r.buyRefill.onClick.subscribe(_ => eventStream.push(new ScreenEventRefillClicked(Mode.Buy)));
      r.watchVideo.onClick.subscribe(_ => eventStream.push(new ScreenEventRefillClicked(Mode.WatchAd)));
      r.closeButton.uiClick().subscribe(_ => hideRefillPanel());
      levelInfoPanel.closeButton.uiClick().subscribe(_ => hideLevelInfoPanel());
      levelInfoPanel.playButton.uiClick().subscribe(_ => {
        foreach (var level in infoLevel) {
          hideLevelInfoPanel();
          levelClick.push(level);
        }
      });
      hideRefillPanel();
      hideLevelInfoPanel();
    }

    public void initAdvanced(AdvancedGameModel model) {
      this.model = model;
      model.currentFuel.subscribeWhileAlive(this, fuel => {
        if (fuelText) fuelText.text = fuel.ToString();
        if (fuel > 0) hideRefillPanel();
      });
    }

    protected override void levelClicked(LevelNumber level) => showLevelInfoPanel(level);

    public void showLevelInfoPanel(LevelNumber level) {
      infoLevel = F.some(level);
      levelInfoPanel.setLevel(level, world);
      levelInfoPanel.gameObject.SetActive(true);
    }

    public void hideLevelInfoPanel() {
      infoLevel = F.none<LevelNumber>();
      levelInfoPanel.gameObject.SetActive(false);
    }

    public void showRefillPanel() {
      // Only one panel shows at a time: opening refill closes the info panel.
      hideLevelInfoPanel();
      // Free refill stays off until initAdvanced has set the model.
      refillPanel.freeRefillEnabled(model != null && model.freeRefillAvailable);
      // Minutes and seconds of the wait, e.g. "02:05".
      if (model != null) refillPanel.timeUntilRefill.text = $"{model.timeUntilFreeRefill:mm\\:ss}";
      refillPanel.gameObject.SetActive(true);
    }

    public void hideRefillPanel() => refillPanel.gameObject.SetActive(false);

    /// <summary>Back closes an open panel first.</summary>
    public override bool handleBack() {
      // Read before hiding, so the result says whether back closed a panel; false leaves back
      // unhandled.
      var open = refillPanel.gameObject.activeSelf || levelInfoPanel.gameObject.activeSelf;
      hideRefillPanel();
      hideLevelInfoPanel();
      return open;
    }
  }
}
