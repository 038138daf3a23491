using Assets.Code.Configuration;

namespace Assets.Code.Controls {
  /// <summary>A game config that says whether tilt controls are offered.</summary>
  public interface IConfigWithTilt {
    TiltControlSettings tiltControlSettings { get; }
  }
}
