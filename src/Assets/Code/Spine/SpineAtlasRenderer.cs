using UnityEngine;

namespace Assets.Code.Spine {
  /// <summary>Draws one region of a skeleton atlas, tinted with a dark and a light colour.</summary>
  public class SpineAtlasRenderer : MonoBehaviour {
    public string atlasRegion = string.Empty;
    public Color colorDark = Color.black, colorLight = Color.white;
    public Material materialPrototype;

    /// <summary>Empty string: nothing is drawn.</summary>
    public void setAtlasRegion(string region) => atlasRegion = region ?? string.Empty;

    public void set2Colors(Color dark, Color light) {
      colorDark = dark;
      colorLight = light;
    }

    public void setMaterialPrototype(Material material) => materialPrototype = material;
  }
}
