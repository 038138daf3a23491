using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// A hill line: the sum of two sine waves, stretched along x by xScale, in height by yScale and
  /// lifted by yOffset.
  /// </summary>
  public class HillGeneratorBase : MonoBehaviour {
    public float xScale = 10, yScale = 5, yOffset;
    public float frequency1 = 1, amplitude1 = 1, frequency2 = .37f, amplitude2 = .5f;

    /// <summary>Unscaled height of the hill at x.</summary>
    public virtual float hillFunction(float x) =>
      amplitude1 * Mathf.Sin(frequency1 * x) + amplitude2 * Mathf.Sin(frequency2 * x);

    public float hillFunctionScaled(float x) => hillFunction(x / xScale) * yScale + yOffset;
  }
}
