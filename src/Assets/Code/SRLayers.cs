/// <summary>The project's physics/render layers, by their index in the layer settings.</summary>
public struct SRLayer {
  public readonly int index;
  public SRLayer(int index) { this.index = index; }
  /// <summary>Bit mask with only this layer set, as culling and raycast masks take it.</summary>
  public int mask => 1 << index;
}

public static class SRLayers {
  public static readonly SRLayer Menu = new SRLayer(8);
}

/// <summary>Scenes by their build index.</summary>
public enum SRScenes { Main = 0, Empty = 1 }
