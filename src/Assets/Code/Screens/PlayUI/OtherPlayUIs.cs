using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>Race: at the finish, the place is 1 + the racers (tagged "RCRacer") ahead of the car.</summary>
  public class RCPlayUI : StandardPlayUI {
    public readonly Subject<FinishPlace> onRCFinished = new Subject<FinishPlace>();

    public void init(Car car, RxRef<PlayScreen.PlayState> state) =>
      state.subscribeWhileAlive(this, s => {
        if (s != PlayScreen.PlayState.FINISHED) return;
        uint ahead = 0;
        foreach (var racer in GameObject.FindGameObjectsWithTag("RCRacer"))
          if (racer.transform.position.x > car.transform.position.x) ahead++;
        onRCFinished.push(new FinishPlace(ahead + 1));
      });
  }

  /// <summary>Plays the car's effect (a shot, a water jet) while the action button is held.</summary>
  public abstract class ActionPlayUI : StandardPlayUI {
    public HoldButton action;
    public ParticleSystem effectPrefab;
    ParticleSystem effect;

    public void init(BaseCar car) => effect = Instantiate(effectPrefab, car.body.transform, false);

    void Update() {
      if (!effect || !action) return;
      if (action.held && !effect.isPlaying) effect.Play();
      else if (!action.held && effect.isPlaying) effect.Stop();
    }
  }

  public class TankPlayUI : ActionPlayUI { }
  public class FirefighterPlayUI : ActionPlayUI { }
}
