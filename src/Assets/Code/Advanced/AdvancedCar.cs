using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using PlayState = Assets.Code.Screens.PlayScreen.PlayState;

namespace Assets.Code.Advanced {
  /// <summary>
  /// Car of the advanced edition: counts full turns made in the air (backwards turns are
  /// backflips) and keeps the run perfect until a hard hit, while the level is being played.
  /// </summary>
  public class AdvancedCar : BaseCar {
    public readonly IRxRef<int> backflips = RxRef.a(0), frontflips = RxRef.a(0);
    public readonly IRxRef<bool> perfectRun = RxRef.a(true);
    /// <summary>Set by the first push of the gas.</summary>
    public bool startedDriving { get; private set; }

    IRxVal<PlayState> state;
    bool onGround;
    float lastAngle, turned;

    public void initAdvanced(IRxVal<PlayState> state) {
      this.state = state;
      backflips.value = frontflips.value = 0;
      perfectRun.value = true;
      startedDriving = false;
      lastAngle = body.rotation;
      turned = 0;
      wheelTouch.subscribe(s => { onGround = s.isSome; turned = 0; });
    }

    bool playing => state != null && state.value == PlayState.PLAYING;

    public override void updatePhysics(DriveMode mode, float tilt) {
      if (mode != DriveMode.Nothing) startedDriving = true;
      base.updatePhysics(mode, tilt);
    }

    public override void FixedUpdate() {
      var angle = body.rotation;
      var delta = Mathf.Repeat(angle - lastAngle + 180, 360) - 180;
      lastAngle = angle;
      if (!onGround && playing) {
        turned += delta;
        // Facing right, turning counter-clockwise tips the nose up and over: a backflip.
        if (turned >= 360) { backflips.value++; turned -= 360; }
        else if (turned <= -360) { frontflips.value++; turned += 360; }
      }
      base.FixedUpdate();
    }

    public override void OnCollisionEnter2D(Collision2D col) {
      if (playing && col.relativeVelocity.magnitude >= damageSpeed) perfectRun.value = false;
      base.OnCollisionEnter2D(col);
    }
  }
}
