using System;
namespace Assets.Code.Init {
  /// <summary>
  /// A pair of callbacks to run when a stage starts and when it finishes.
  /// </summary>
  public struct StageReporting<A> {
    public Act<A> start, finish;

    public StageReporting(Act<A> start, Act<A> finish) {
      this.start = start;
      this.finish = finish;
    }
  }
}
