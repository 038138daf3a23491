// Stand-in for the Unity engine's 2D physics (UnityEngine): bodies move by velocity in the fixed step, triggers by bounds overlap.
using System.Collections.Generic;

namespace UnityEngine {
  public enum RigidbodyInterpolation2D { None, Interpolate }

  public static class Physics2D {
    /// <summary>Kept as set; the stand-in pulls nothing with it.</summary>
    public static Vector2 gravity;
    internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

    internal static void simulate(float dt) {
      var bodies = Object.FindObjectsOfType<Rigidbody2D>();
      foreach (var rb in bodies) rb.move(dt);
      var triggers = new List<Collider2D>();
      foreach (var c in Object.FindObjectsOfType<Collider2D>()) if (c.enabled && c.isTrigger) triggers.Add(c);
      var now = new HashSet<(Collider2D, Collider2D)>();
      foreach (var rb in bodies)
        foreach (var own in rb.GetComponentsInChildren<Collider2D>())
          foreach (var trigger in triggers) {
            if (!own.enabled || trigger.attachedRigidbody == rb || !own.overlaps(trigger)) continue;
            now.Add((own, trigger));
            if (!contacts.Contains((own, trigger))) enter(own, trigger);
          }
      // Pairs that stopped overlapping are simply dropped: this stub never sends OnTriggerStay2D
      // or OnTriggerExit2D, which Unity sends while a pair overlaps and after it parts.
      contacts.Clear();
      contacts.UnionWith(now);
    }

    /// <summary>OnTriggerEnter2D on both sides: the body's objects get the trigger, the trigger's objects get the body's collider.</summary>
    static void enter(Collider2D own, Collider2D trigger) {
      send(own.gameObject, trigger);
      var rbGo = own.attachedRigidbody.gameObject;
      if (rbGo != own.gameObject) send(rbGo, trigger);
      send(trigger.gameObject, own);
    }
    static void send(GameObject go, Collider2D other) {
      foreach (var mb in go.GetComponents<MonoBehaviour>()) if (mb.engineOn) mb.engineSend("OnTriggerEnter2D", other);
    }
  }

  public class Rigidbody2D : Component {
    public Vector2 velocity;
    /// <summary>Degrees; turned by AddTorque (unit mass and inertia) in the fixed step.</summary>
    public float rotation, angularVelocity;
    public RigidbodyInterpolation2D interpolation;
    Vector2 force;
    float torque;

    public void AddForce(Vector2 f) => force += f;
    public void AddTorque(float t) => torque += t;

    internal void move(float dt) {
      if (!gameObject.activeInHierarchy) return;
      velocity += force * dt;
      angularVelocity += torque * dt * 180 / (float) System.Math.PI;
      force = Vector2.zero; torque = 0;
      transform.position += (Vector3) (velocity * dt);
      rotation += angularVelocity * dt;
    }
  }

  public class PhysicsMaterial2D : Object {
    public float bounciness;
  }

  public abstract class Collider2D : Behaviour {
    public bool isTrigger;
    public PhysicsMaterial2D sharedMaterial;
    public Rigidbody2D attachedRigidbody {
      get { for (var t = transform; t != null; t = t.parent) if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb; return null; }
    }
    internal abstract Vector2 halfSize { get; }
    Vector2 center => transform.position;
    /// <summary>
    /// Boxes are tested at the transform position on the world axes, so unlike Unity this stub
    /// ignores the collider's rotation.
    /// </summary>
    internal bool overlaps(Collider2D o) {
      Vector2 d = center - o.center, h = halfSize + o.halfSize;
      return System.Math.Abs(d.x) <= h.x && System.Math.Abs(d.y) <= h.y;
    }
  }

  public class BoxCollider2D : Collider2D {
    public Vector2 size = new Vector2(1, 1);
    internal override Vector2 halfSize {
      get { var s = transform.lossyScale; return new Vector2(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y)) / 2; }
    }
  }

  /// <summary>Contact data; the stand-in simulates no contacts, so none is made.</summary>
  public class Collision2D {
    public Rigidbody2D rigidbody;
    public Collider2D collider;
    public Vector2 relativeVelocity;
    public GameObject gameObject => collider ? collider.gameObject : null;
  }
}
