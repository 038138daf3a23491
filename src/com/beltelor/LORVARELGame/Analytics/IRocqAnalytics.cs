namespace Analytics {
  /// <summary>The Rocq analytics SDK.</summary>
  public interface IRocqAnalytics {
    void initialize();
  }
}
