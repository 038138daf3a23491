namespace Assets.Code.Models {
  /// <summary>Level as the player counts it: the first level of a world is 1.</summary>
  public struct LevelNumber {
    public readonly int value;
    public LevelNumber(int value) { this.value = value; }
    public LevelNumber next => new LevelNumber(value + 1);
    public static implicit operator LevelId(LevelNumber n) => new LevelId(n.value - 1);
    public override string ToString() => $"{nameof(LevelNumber)}({value})";
  }

  /// <summary>Zero-based index of a level in its world.</summary>
  public struct LevelId {
    public readonly int value;
    public LevelId(int value) { this.value = value; }
    public override string ToString() => $"{nameof(LevelId)}({value})";
  }
}
