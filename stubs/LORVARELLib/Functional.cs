// Replaces the maker's helper library com.beltelor.LORVARELLib.Functional (Option, Either, Tpl, Unit,
// These, LazyVal, Try, F helpers, Fn delegates).
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Concurrent;

namespace com.beltelor.LORVARELLib.Functional {
  using System;

  public delegate R Fn<out R>();
  public delegate R Fn<in A, out R>(A a);
  public delegate R Fn<in A, in B, out R>(A a, B b);
  public delegate R Fn<in A, in B, in C, out R>(A a, B b, C c);
  public delegate R Fn<in A, in B, in C, in D, out R>(A a, B b, C c, D d);

  public struct Unit {
    public static readonly Unit instance = new Unit();
    public override string ToString() => "()";
  }

  public struct Option<A> {
    public static readonly Option<A> None = new Option<A>();

    readonly A value;
    public readonly bool isSome;

    public Option(A value) { this.value = value; isSome = true; }

    public bool isDefined => isSome;
    public bool isEmpty => !isSome;
    public A get => isSome ? value : throw new InvalidOperationException("Option#get on None");

    public Option<B> map<B>(Fn<A, B> f) => isSome ? new Option<B>(f(value)) : Option<B>.None;
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) => isSome ? f(value) : Option<B>.None;
    public Option<A> filter(Fn<A, bool> p) => isSome && p(value) ? this : None;
    public bool exists(Fn<A, bool> p) => isSome && p(value);
    public bool exists(A a) => isSome && EqualityComparer<A>.Default.Equals(value, a);
    public B fold<B>(B ifEmpty, Fn<A, B> ifSome) => isSome ? ifSome(value) : ifEmpty;
    public B fold<B>(Fn<B> ifEmpty, Fn<A, B> ifSome) => isSome ? ifSome(value) : ifEmpty();
    public void voidFold(Action ifEmpty, Action<A> ifSome) { if (isSome) ifSome(value); else ifEmpty(); }
    public A getOrElse(A a) => isSome ? value : a;
    public A getOrElse(Fn<A> f) => isSome ? value : f();
    public Option<A> tap(Action<A> f) { if (isSome) f(value); return this; }
    public void voreach(Action<A> f) { if (isSome) f(value); }
    public IEnumerable<A> asEnum() { if (isSome) yield return value; }
    public Future<A> toFuture() => isSome ? Future.successful(value) : Future<A>.unfulfilled;
    public IEnumerator<A> GetEnumerator() => asEnum().GetEnumerator();

    public static bool operator true(Option<A> o) => o.isSome;
    public static bool operator false(Option<A> o) => !o.isSome;
    /// <summary>`a || b`: a if it is Some, else b (b is evaluated only then).</summary>
    public static Option<A> operator |(Option<A> a, Option<A> b) => a.isSome ? a : b;

    public override string ToString() => isSome ? $"Some({value})" : "None";
  }

  public static class OptionExts {
    public static Option<A> some<A>(this A a) => new Option<A>(a);
    public static Option<A> opt<A>(this A a) where A : class => F.opt(a);
    public static Option<A> opt<A>(this bool b, A a) => b ? new Option<A>(a) : Option<A>.None;
    public static Option<A> flatten<A>(this Option<Option<A>> o) => o.isSome ? o.get : Option<A>.None;
  }

  public struct Either<A, B> {
    readonly A left;
    readonly B right;
    public readonly bool isRight;

    Either(A left, B right, bool isRight) { this.left = left; this.right = right; this.isRight = isRight; }
    public static Either<A, B> Left(A a) => new Either<A, B>(a, default, false);
    public static Either<A, B> Right(B b) => new Either<A, B>(default, b, true);

    public bool isLeft => !isRight;
    public Option<A> leftValue => isRight ? Option<A>.None : new Option<A>(left);
    public Option<B> rightValue => isRight ? new Option<B>(right) : Option<B>.None;
    public C fold<C>(Fn<A, C> onLeft, Fn<B, C> onRight) => isRight ? onRight(right) : onLeft(left);
    public void voidFold(Action<A> onLeft, Action<B> onRight) { if (isRight) onRight(right); else onLeft(left); }
    public Either<A, C> map<C>(Fn<B, C> f) => isRight ? Either<A, C>.Right(f(right)) : Either<A, C>.Left(left);
    public Either<A, C> flatMap<C>(Fn<B, Either<A, C>> f) => isRight ? f(right) : Either<A, C>.Left(left);
    public override string ToString() => isRight ? $"Right({right})" : $"Left({left})";
  }

  public struct Tpl<A, B> {
    public readonly A _1;
    public readonly B _2;
    public Tpl(A a, B b) { _1 = a; _2 = b; }
    /// <summary>Unapply: calls f with both parts.</summary>
    public R ua<R>(Fn<A, B, R> f) => f(_1, _2);
    public override string ToString() => $"({_1}, {_2})";
  }

  public struct Tpl<A, B, C, D> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;
    public readonly D _4;
    public Tpl(A a, B b, C c, D d) { _1 = a; _2 = b; _3 = c; _4 = d; }
    public R ua<R>(Fn<A, B, C, D, R> f) => f(_1, _2, _3, _4);
    public override string ToString() => $"({_1}, {_2}, {_3}, {_4})";
  }

  /// <summary>Holds a value of A, of B, or of both.</summary>
  public class These<A, B> {
    public readonly Option<A> thisValue;
    public readonly Option<B> thatValue;
    public These(A a, B b) { thisValue = F.some(a); thatValue = F.some(b); }
    public These(Option<A> a, Option<B> b) { thisValue = a; thatValue = b; }
    public override string ToString() => $"These({thisValue}, {thatValue})";
  }

  public class LazyVal<A> {
    Fn<A> init;
    A value;
    public LazyVal(Fn<A> init) { this.init = init; }
    public A get { get {
      if (init != null) { value = init(); init = null; }
      return value;
    } }
  }

  /// <summary>A computation's result or the exception it threw.</summary>
  public struct Try<A> {
    readonly A value;
    public readonly Exception exception;
    public Try(A value) { this.value = value; exception = null; }
    public Try(Exception e) { value = default; exception = e; }
    public bool isSuccess => exception == null;
    public Option<A> toOption => isSuccess ? new Option<A>(value) : Option<A>.None;
    public override string ToString() => isSuccess ? $"Success({value})" : $"Error({exception.Message})";
  }

  public static class F {
    public static readonly Unit unit = Unit.instance;

    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> none<A>() => Option<A>.None;
    public static Option<A> opt<A>(A a) => a == null ? Option<A>.None : new Option<A>(a);
    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C, D> t<A, B, C, D>(A a, B b, C c, D d) => new Tpl<A, B, C, D>(a, b, c, d);
    public static LazyVal<A> lazy<A>(Fn<A> f) => new LazyVal<A>(f);
    public static A throws<A>(Exception e) => throw e;
    public static A identity<A>(A a) => a;
    public static Try<A> doTry<A>(Fn<A> f) {
      try { return new Try<A>(f()); } catch (Exception e) { return new Try<A>(e); }
    }

    public static ImmutableArray<A> iArrayFill<A>(int size, Fn<int, A> f) {
      var b = ImmutableArray.CreateBuilder<A>(size);
      for (var i = 0; i < size; i++) b.Add(f(i));
      return b.MoveToImmutable();
    }
  }
}

namespace com.beltelor.LORVARELLib.Functional.Matching {
  public static class Match {
    public static Matcher<A> match<A>(A value) => new Matcher<A>(value);
  }

  public struct Matcher<A> {
    readonly A value;
    public Matcher(A value) { this.value = value; }
    public Matcher<A, R> returning<R>() => new Matcher<A, R>(value, Option<R>.None);
  }

  /// <summary>Runs the first `when` whose type the value has.</summary>
  public struct Matcher<A, R> {
    readonly A value;
    readonly Option<R> result;
    public Matcher(A value, Option<R> result) { this.value = value; this.result = result; }

    public Matcher<A, R> when<B>(Fn<B, R> f) where B : A =>
      result.isEmpty && value is B b ? new Matcher<A, R>(value, F.some(f(b))) : this;

    public R getOrElse(Fn<R> f) => result.getOrElse(f);
  }
}
