using Assets.Code.Sounds;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Models {
  /// <summary>
  /// A drivable car: pushes its body along while the gas is held, turns it by the tilt, and tells
  /// what it hits and drives over. Health, when the world gives one, drops on hard hits; at zero
  /// the car has lost.
  /// </summary>
  public abstract class BaseCar : MonoBehaviour {
    public enum DriveMode { Nothing, AccelerateForward, AccelerateBackward }

    public Rigidbody2D body;
    /// <summary>Shown unless a skin is put on the car.</summary>
    public GameObject defaultLook;
    public float maxSpeed = 20, acceleration = 30, tiltTorque = 10;
    /// <summary>Impact speed from which a hit costs health.</summary>
    public float damageSpeed = 8;
    public bool disableCarAudio;
    /// <summary>While set, the car does not drive (e.g. held on the start line).</summary>
    public bool wheelPositionsLocked;

    [System.NonSerialized] public CarSprites carSprites;
    public Option<IRxRef<int>> healthOpt { get; private set; }
    public bool isPlayer { get; private set; }

    readonly Subject<Unit> _finishTrigger = new Subject<Unit>(), _onFixedUpdate = new Subject<Unit>();
    readonly Subject<Collider2D> _carTrigger = new Subject<Collider2D>();
    readonly Subject<Collision2D> _collisions = new Subject<Collision2D>();
    readonly Subject<Option<Sprite>> _wheelTouch = new Subject<Option<Sprite>>();
    public IObservable<Unit> finishTrigger => _finishTrigger;
    public IObservable<Collider2D> carTrigger => _carTrigger;
    public IObservable<Collision2D> collisions => _collisions;
    /// <summary>The sprite of the surface the car now drives on; None when it leaves it.</summary>
    public IObservable<Option<Sprite>> wheelTouch => _wheelTouch;
    public IObservable<Unit> onFixedUpdate => _onFixedUpdate;
    Option<Sprite> touching = F.none<Sprite>();

    public bool lost => healthOpt.exists(h => h.value <= 0);

    /// <summary>startingHp 0 or less: the car has no health. A skin replaces the default look.</summary>
    public virtual void init(bool isPlayer, int startingHp, Option<Tpl<CarSprites, AudioMixerGroup>> skin) {
      this.isPlayer = isPlayer;
      healthOpt = startingHp > 0 ? F.some(RxRef.a(startingHp)) : F.none<IRxRef<int>>();
      foreach (var s in skin) {
        if (defaultLook) defaultLook.SetActive(false);
        carSprites = Instantiate(s._1, transform);
        if (carSprites.customAudio) carSprites.customAudio.source.outputAudioMixerGroup = s._2;
      }
    }

    public virtual void updatePhysics(DriveMode mode, float tilt) {
      if (!wheelPositionsLocked && mode != DriveMode.Nothing) {
        var angle = body.rotation * Mathf.Deg2Rad;
        var force = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (mode == DriveMode.AccelerateForward ? acceleration : -acceleration);
        var v = body.velocity;
        // The top speed caps speeding up only: a force against the motion always applies.
        if (v.magnitude < maxSpeed || force.x * v.x + force.y * v.y < 0) body.AddForce(force);
      }
      body.AddTorque(-tilt * tiltTorque);
    }

    public float getCurrentSpeedRatio() => Mathf.Clamp01(body.velocity.magnitude / maxSpeed);

    public virtual void FixedUpdate() => _onFixedUpdate.push(F.unit);

    public void OnTriggerEnter2D(Collider2D other) {
      if (other.gameObject.name == "Finish") _finishTrigger.push(F.unit);
      else _carTrigger.push(other);
    }

    public virtual void OnCollisionEnter2D(Collision2D col) {
      _collisions.push(col);
      var sr = col.gameObject ? col.gameObject.GetComponent<SpriteRenderer>() : null;
      if (sr && sr.sprite && !touching.exists(sr.sprite)) {
        touching = F.some(sr.sprite);
        _wheelTouch.push(touching);
      }
      if (col.relativeVelocity.magnitude >= damageSpeed)
        foreach (var h in healthOpt) if (h.value > 0) h.value--;
    }

    public void OnCollisionExit2D(Collision2D col) {
      var sr = col.gameObject ? col.gameObject.GetComponent<SpriteRenderer>() : null;
      if (sr && touching.exists(sr.sprite)) {
        touching = F.none<Sprite>();
        _wheelTouch.push(touching);
      }
    }
  }

  /// <summary>The plain car of the standard and RC editions.</summary>
  public class Car : BaseCar { }

  /// <summary>The look of a car skin (its sprites under this object) with its own sounds.</summary>
  public class CarSprites : MonoBehaviour {
    public SoundInfo carSelectSound;
    /// <summary>Engine sound of this skin; replaces the play screen's engine sound.</summary>
    public CustomCarAudio customAudio;
  }

  /// <summary>Engine sound whose pitch rises while the car drives.</summary>
  public class CustomCarAudio : MonoBehaviour {
    public AudioSource source;
    public float idlePitch = .8f, drivingPitch = 1.3f, pitchChangeSpeed = 2;

    public void fixedUpdate(bool drivingForward) {
      var target = drivingForward ? drivingPitch : idlePitch;
      source.pitch = Mathf.MoveTowards(source.pitch, target, pitchChangeSpeed * Time.fixedDeltaTime);
      if (!source.isPlaying) source.Play();
    }
  }
}
