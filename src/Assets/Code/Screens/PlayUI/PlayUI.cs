using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>A level's on-screen controls; PlayScreen reads them every physics step.</summary>
  public abstract class PlayUI : MonoBehaviour {
    public abstract PlayScreen.CarInput fixedUpdateControls();

    /// <summary>The level was finished in levelTime seconds: the controls go away.</summary>
    public virtual void completedLevel(float levelTime) => gameObject.SetActive(false);

    public virtual bool handleBack() => false;
  }

  public class HoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public bool held { get; private set; }
    public void OnPointerDown(PointerEventData e) => held = true;
    public void OnPointerUp(PointerEventData e) => held = false;
  }
}
