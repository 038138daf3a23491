/*
 * Pairs two callbacks that run at a stage's start and finish, each taking a value of type A.
 */
using System;
namespace Assets.Code.Init {
  public struct StageReporting<A> {
    public Action<A> start, finish;

    public StageReporting(Action<A> start, Action<A> finish) {
      this.start = start;
      this.finish = finish;
    }
  }
}
