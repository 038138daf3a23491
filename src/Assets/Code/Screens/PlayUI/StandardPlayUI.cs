using Assets.Code.Configuration;
using Assets.Code.Controls;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>
  /// Gas and brake held on screen; with accelerometer controls on (and tilt allowed by the config),
  /// tilting the device leans the car. The controls move up while a banner shows.
  /// </summary>
  public class StandardPlayUI : PlayUI {
    public HoldButton gas, brake;
    public Image goButtonImage;
    public Transform controls;
    public float bannerOffset = 100;
    public Text healthText;
    bool tiltAllowed = true;

    public void init(IGameSpecificConfig gameConfig, WorldBinding world, IRxVal<bool> moveGUIUp, Option<IRxVal<int>> health) {
      foreach (var cfg in F.opt(gameConfig as IConfigWithTilt)) tiltAllowed = cfg.tiltControlSettings.enabled;
      var basePos = controls.localPosition;
      moveGUIUp.subscribeWhileAlive(this, up => controls.localPosition = basePos + (up ? Vector3.up * bannerOffset : Vector3.zero));
      healthText.gameObject.SetActive(health.isSome);
      foreach (var hp in health) hp.subscribeWhileAlive(this, v => healthText.text = v.ToString());
    }

    public override PlayScreen.CarInput fixedUpdateControls() => new PlayScreen.CarInput(
      gas.held ? BaseCar.DriveMode.AccelerateForward : brake.held ? BaseCar.DriveMode.AccelerateBackward : BaseCar.DriveMode.Nothing,
      tiltAllowed && Settings.accelerometerControls.value ? Input.acceleration.x : 0f
    );
  }
}
