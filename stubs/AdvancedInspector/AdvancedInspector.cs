// Stand-in for the Advanced Inspector editor extension (namespace AdvancedInspector): inspector attributes and help boxes.
using System;

namespace AdvancedInspector {
  /// <summary>Marks a class drawn by Advanced Inspector.</summary>
  public sealed class AdvancedInspectorAttribute : Attribute { }

  /// <summary>Shows the HelpItem that the named member returns under the field.</summary>
  public sealed class HelpAttribute : Attribute {
    public readonly string methodName;
    public HelpAttribute(string methodName) { this.methodName = methodName; }
  }

  /// <summary>Restricts the field in the inspector to [min, max].</summary>
  public sealed class RangeValueAttribute : Attribute {
    public readonly float min, max;
    public RangeValueAttribute(float min, float max) { this.min = min; this.max = max; }
  }

  public enum HelpType { None, Info, Warning, Error }

  public class HelpItem {
    public HelpType Type { get; }
    public string Message { get; }
    public HelpItem(HelpType type, string message) { Type = type; Message = message; }
    public override string ToString() => $"{Type}: {Message}";
  }
}
