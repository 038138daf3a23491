namespace Assets.Code.Configuration {
  /// <summary>The edition's own config (the second immediate config).</summary>
  public interface IGameSpecificConfig { }

  /// <summary>A config read at start, before the game goes on (from the server, the cache or the defaults).</summary>
  public interface IImmediateConfig { }
}
