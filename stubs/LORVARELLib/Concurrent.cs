// Replaces the maker's helper library com.beltelor.LORVARELLib.Concurrent (Future, Promise, ASync,
// OnMainThread): futures completed in the engine's frame loop, coroutine helpers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  public static class Future {
    public static Future<A> successful<A>(A a) {
      var f = new Future<A>();
      f.tryComplete(a);
      return f;
    }
    public static Future<A> a<A>(Action<Promise<A>> body) => Future<A>.async(body);
    public static Future<A> async<A>(Action<Promise<A>> body) => Future<A>.async(body);
    public static Future<A> async<A>(Action<Promise<A>, Future<A>> body) => Future<A>.async(body);
    public static Future<A> async<A>(out Promise<A> promise) => Future<A>.async(out promise);

    /// <summary>Runs the coroutine in the frame loop; completes when it ends.</summary>
    public static Future<Unit> fromCoroutine(IEnumerator coroutine) =>
      Future<Unit>.async(p => ASync.StartCoroutine(run(coroutine, p)));

    static IEnumerator run(IEnumerator coroutine, Promise<Unit> p) {
      yield return coroutine;
      p.complete(F.unit);
    }

    /// <summary>Completes with the value of whichever future completes first.</summary>
    public static Future<A> firstOf<A>(IEnumerable<Future<A>> futures) =>
      Future<A>.async(p => { foreach (var f in futures) f.onComplete(a => p.tryComplete(a)); });
  }

  public class Future<A> {
    /// <summary>A future that never completes.</summary>
    public static Future<A> unfulfilled => new Future<A>();

    Option<A> _value;
    List<Action<A>> listeners = new List<Action<A>>();

    internal Future() { }

    public static Future<A> async(Action<Promise<A>> body) {
      var f = new Future<A>();
      body(new Promise<A>(f));
      return f;
    }
    public static Future<A> async(Action<Promise<A>, Future<A>> body) {
      var f = new Future<A>();
      body(new Promise<A>(f), f);
      return f;
    }
    public static Future<A> async(out Promise<A> promise) {
      var f = new Future<A>();
      promise = new Promise<A>(f);
      return f;
    }

    public Option<A> value => _value;
    public bool isCompleted => _value.isSome;

    internal bool tryComplete(A a) {
      if (_value.isSome) return false;
      _value = F.some(a);
      var ls = listeners;
      listeners = null;
      foreach (var l in ls) l(a);
      return true;
    }

    /// <summary>Calls f with the value now if completed, else when it completes.</summary>
    public void onComplete(Action<A> f) {
      if (_value.isSome) f(_value.get);
      else listeners.Add(f);
    }

    public Future<B> map<B>(Fn<A, B> f) => Future<B>.async(p => onComplete(a => p.complete(f(a))));
    public Future<B> flatMap<B>(Fn<A, Future<B>> f) =>
      Future<B>.async(p => onComplete(a => f(a).onComplete(b => p.complete(b))));

    /// <summary>Left(duration) if this has not completed within the duration.</summary>
    public Future<Either<Duration, A>> timeout(Duration duration, ITimeContext tc) =>
      Future<Either<Duration, A>>.async(p => {
        onComplete(a => p.tryComplete(Either<Duration, A>.Right(a)));
        if (!isCompleted) tc.after(duration, () => p.tryComplete(Either<Duration, A>.Left(duration)));
      });

    public override string ToString() => _value.isSome ? $"Future({_value.get})" : "Future(<not completed>)";
  }

  public class Promise<A> {
    public readonly Future<A> future;
    internal Promise(Future<A> future) { this.future = future; }

    public void complete(A a) {
      if (!future.tryComplete(a)) throw new InvalidOperationException($"{future} is already completed, can't complete with {a}");
    }
    public bool tryComplete(A a) => future.tryComplete(a);
  }

  public static class FutureExts {
    /// <summary>Completes with the right value; a left value leaves it uncompleted.</summary>
    public static Future<B> dropError<A, B>(this Future<Either<A, B>> f) =>
      Future<B>.async(p => f.onComplete(e => { foreach (var b in e.rightValue) p.complete(b); }));
  }

  public static class ASync {
    class Behaviour : MonoBehaviour {
      internal readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();
      void Update() { while (mainThreadQueue.TryDequeue(out var a)) a(); }
    }

    static Behaviour _behaviour;
    static Behaviour behaviour { get {
      if (!_behaviour) {
        var go = new GameObject("ASync helper");
        GameObject.DontDestroyOnLoad(go);
        _behaviour = go.AddComponent<Behaviour>();
      }
      return _behaviour;
    } }

    internal static void enqueueForMainThread(Action a) => behaviour.mainThreadQueue.Enqueue(a);

    internal static Coroutine StartCoroutine(IEnumerator coroutine) => behaviour.StartCoroutine(coroutine);

    /// <summary>Runs act after the given seconds, in the frame loop (on behaviour if given).</summary>
    public static Coroutine WithDelay(float seconds, Action act, MonoBehaviour behaviour = null) =>
      (behaviour ? behaviour : ASync.behaviour).StartCoroutine(delayed(seconds, act));

    static IEnumerator delayed(float seconds, Action act) {
      yield return new WaitForSeconds(seconds);
      act();
    }

    /// <summary>Calls f every frame while it returns true.</summary>
    public static Coroutine EveryFrame(Fn<bool> f) => behaviour.StartCoroutine(everyFrame(f));

    static IEnumerator everyFrame(Fn<bool> f) {
      while (f()) yield return null;
    }
  }

  /// <summary>Work from other threads (HTTP callbacks, Java) runs in the next frame of the loop.</summary>
  public static class OnMainThread {
    static int mainThreadId = -1;

    /// <summary>Call from the main thread before other threads queue work.</summary>
    public static void init() {
      mainThreadId = Environment.CurrentManagedThreadId;
      ASync.enqueueForMainThread(() => { });
    }

    public static bool isMainThread => Environment.CurrentManagedThreadId == mainThreadId;

    public static void run(Action a) {
      if (isMainThread) a();
      else ASync.enqueueForMainThread(a);
    }
  }
}
