// Stand-in for Unity's Android bridge (UnityEngine): Java objects whose calls go to C# stand-ins registered by class name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
  public class AndroidJavaObject {
    /// <summary>Java class name → maker of the C# object that takes that class's calls (given the constructor arguments).</summary>
    public static readonly Dictionary<string, Func<object[], object>> classes = new Dictionary<string, Func<object[], object>>();
    readonly object target;

    public AndroidJavaObject(string className, params object[] args) {
      if (classes.TryGetValue(className, out var make)) target = make(args);
      else Debug.Log($"AndroidJavaObject: no stand-in for {className}");
    }

    public void Call(string methodName, params object[] args) => invoke(methodName, args);
    public T Call<T>(string methodName, params object[] args) => (T) invoke(methodName, args);

    /// <summary>Calls the stand-in's public method of that name with that many arguments
    /// (Java's toString gives the stand-in's ToString when it has none).</summary>
    protected object invoke(string methodName, object[] args) {
      if (target == null) return null;
      foreach (var m in target.GetType().GetMethods())
        if (m.Name == methodName && m.GetParameters().Length == args.Length) return m.Invoke(target, args);
      if (methodName == "toString" && args.Length == 0) return target.ToString();
      Debug.Log($"AndroidJavaObject: {target} has no {methodName}/{args.Length}");
      return null;
    }
  }

  /// <summary>Static side of a Java class: calls go to the stand-in made with no arguments;
  /// a static field reads as a call of the method of that name.</summary>
  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(className) { }
    public T CallStatic<T>(string methodName, params object[] args) => (T) invoke(methodName, args);
    public T GetStatic<T>(string fieldName) => (T) invoke(fieldName, new object[0]);
  }

  /// <summary>A C# implementation of a Java interface; Java calls arrive at Invoke, which calls the method of that name.</summary>
  public class AndroidJavaProxy {
    public AndroidJavaProxy(string javaInterface) { }
    public virtual AndroidJavaObject Invoke(string methodName, object[] args) =>
      GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(this, args) as AndroidJavaObject;
  }
}
