// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems): widgets that keep their settings.
namespace UnityEngine.EventSystems {
  public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
  public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

  /// <summary>Routes pointer input to the UI; while the current one is disabled, Host's pointer events are dropped.</summary>
  public class EventSystem : MonoBehaviour {
    /// <summary>The last one enabled (kept while disabled, so it can be turned back on).</summary>
    public static EventSystem current { get; set; }
    void OnEnable() => current = this;
  }
  public class PointerEventData {
    public PointerEventData(EventSystem eventSystem) { }
  }
}

namespace UnityEngine.UI {
  public class Graphic : MonoBehaviour {
    public Color color = Color.white;
  }
  public class Image : Graphic {
    public Sprite sprite;
  }
  public class RawImage : Graphic {
    public Texture2D texture;
  }
  public class Text : Graphic {
    public string text = "";
  }
  public class InputField : MonoBehaviour {
    public string text = "";
  }
}
