// Replaces the maker's helper library com.beltelor.LORVARELLib.Reactive: observables, subjects and
// reactive values (IRxVal/IRxRef) that push each change to their subscribers.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription {
    void unsubscribe();
  }

  public interface IObserver<in A> {
    void push(A a);
  }

  public interface IObservable<out A> {
    ISubscription subscribe(Action<A> onEvent);

    /// <summary>Subscribes until the given engine object is destroyed.</summary>
    ISubscription subscribeWhileAlive(UnityEngine.Object alive, Action<A> onEvent) => whileAlive(this, alive, onEvent);

    internal static ISubscription whileAlive(IObservable<A> o, UnityEngine.Object alive, Action<A> onEvent) {
      ISubscription sub = null;
      sub = o.subscribe(a => {
        if (alive) onEvent(a);
        else sub?.unsubscribe();
      });
      return sub;
    }
  }

  /// <summary>A value that changes; subscribe gets the current value at once, then every change.</summary>
  public interface IRxVal<out A> : IObservable<A> {
    A value { get; }
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
    IRxVal<A> asVal { get; }
  }

  public class Subscription : ISubscription {
    Action onUnsubscribe;
    public Subscription(Action onUnsubscribe) { this.onUnsubscribe = onUnsubscribe; }
    public void unsubscribe() {
      var a = onUnsubscribe;
      onUnsubscribe = null;
      a?.Invoke();
    }
  }

  public class Observable<A> : IObservable<A> {
    readonly List<Action<A>> subscribers = new List<Action<A>>();

    protected void submit(A a) {
      foreach (var s in subscribers.ToArray()) s(a);
    }

    public virtual ISubscription subscribe(Action<A> onEvent) {
      subscribers.Add(onEvent);
      return new Subscription(() => subscribers.Remove(onEvent));
    }

    public ISubscription subscribeWhileAlive(UnityEngine.Object alive, Action<A> onEvent) =>
      IObservable<A>.whileAlive(this, alive, onEvent);
  }

  public class Subject<A> : Observable<A>, IObserver<A> {
    public void push(A a) => submit(a);
  }

  public class RxRef<A> : Observable<A>, IRxRef<A> {
    A _value;
    public RxRef(A value) { _value = value; }

    public A value {
      get => _value;
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        submit(value);
      }
    }

    public IRxVal<A> asVal => this;

    public override ISubscription subscribe(Action<A> onEvent) {
      var s = base.subscribe(onEvent);
      onEvent(_value);
      return s;
    }

    public override string ToString() => $"RxRef({_value})";
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  /// <summary>A value computed from sources, recomputed when any of them changes.</summary>
  class RxValFn<A> : IRxVal<A> {
    readonly RxRef<A> current;

    public RxValFn(Fn<A> compute, IEnumerable<IObservable<object>> sources) {
      current = new RxRef<A>(compute());
      foreach (var s in sources) s.subscribe(_ => current.value = compute());
    }

    public A value => current.value;
    public ISubscription subscribe(Action<A> onEvent) => current.subscribe(onEvent);
    public override string ToString() => $"RxVal({value})";
  }

  public static class RxVal {
    /// <summary>True while any of the values equals searchFor.</summary>
    public static IRxVal<bool> anyOf(IEnumerable<IRxVal<bool>> vals, bool searchFor) {
      var arr = vals.ToArray();
      return new RxValFn<bool>(() => arr.Any(v => v.value == searchFor), arr.Select(boxed));
    }

    internal static IObservable<object> boxed<A>(IObservable<A> o) => new Mapped<A, object>(o, a => a);
  }

  class Mapped<A, B> : IObservable<B> {
    readonly IObservable<A> source;
    readonly Fn<A, B> f;
    public Mapped(IObservable<A> source, Fn<A, B> f) { this.source = source; this.f = f; }
    public ISubscription subscribe(Action<B> onEvent) => source.subscribe(a => onEvent(f(a)));
  }

  public static class RxExts {
    public static IObservable<B> map<A, B>(this IObservable<A> o, Fn<A, B> f) => new Mapped<A, B>(o, f);

    public static IRxVal<B> map<A, B>(this IRxVal<A> rx, Fn<A, B> f) =>
      new RxValFn<B>(() => f(rx.value), new[] { RxVal.boxed(rx) });

    public static IRxVal<Tpl<A, B>> zip<A, B>(this IRxVal<A> a, IRxVal<B> b) =>
      new RxValFn<Tpl<A, B>>(() => F.t(a.value, b.value), new[] { RxVal.boxed(a), RxVal.boxed(b) });

    public static ISubscription subscribeForOneEvent<A>(this IObservable<A> o, Action<A> onEvent) {
      ISubscription sub = null;
      var done = false;
      sub = o.subscribe(a => {
        if (done) return;
        done = true;
        sub?.unsubscribe();
        onEvent(a);
      });
      if (done) sub.unsubscribe();
      return sub;
    }
  }
}
