// Replaces the maker's helper library com.beltelor.LORVARELLib.Components (UIClickForwarder, the IMB_*
// engine-message interfaces, FieldValidations).
using AdvancedInspector;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>Pushes the engine's pointer clicks on its object to onClick.</summary>
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    readonly Subject<Unit> _onClick = new Subject<Unit>();
    public IObservable<Unit> onClick => _onClick;

    public void OnPointerClick(PointerEventData eventData) => _onClick.push(F.unit);
  }
}

namespace com.beltelor.LORVARELLib.Components.Interfaces {
  public interface IMB_Awake { void Awake(); }
  public interface IMB_Start { void Start(); }
  public interface IMB_OnEnable { void OnEnable(); }
  public interface IMB_FixedUpdate { void FixedUpdate(); }
  public interface IMB_OnValidate { void OnValidate(); }
}

namespace com.beltelor.LORVARELLib.Components.Validation {
  public static class FieldValidations {
    /// <summary>Inspector help for a string field: an error when empty (if required) or too long.</summary>
    public static HelpItem strHelp(Fn<string> value, int maxLength, bool required) {
      var s = value() ?? "";
      if (required && s.Trim().Length == 0) return new HelpItem(HelpType.Error, "Can't be empty!");
      if (s.Length > maxLength) return new HelpItem(HelpType.Error, $"Too long: {s.Length} > {maxLength} characters!");
      return new HelpItem(HelpType.None, $"{s.Length}/{maxLength} characters");
    }
  }
}
