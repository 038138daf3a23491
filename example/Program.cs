// The example host: starts an edition and plays it from the commands read on stdin, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
  public static class Program {
    const string usage = "usage: dotnet run --project example -- advanced|pony|fkr [--config-url URL]... (default http://127.0.0.1:8000/configs.json)";

    public static int Main(string[] args) {
      string edition = null;
      var urls = new List<string>();
      for (var i = 0; i < args.Length; i++) {
        if (args[i] == "--config-url" && i + 1 < args.Length) urls.Add(args[++i]);
        else if (edition == null) edition = args[i];
        else edition = "";
      }
      if (edition != "advanced" && edition != "pony" && edition != "fkr") { Console.WriteLine(usage); return 1; }

      if (urls.Count == 0) urls.Add("http://127.0.0.1:8000/configs.json");
      var main = Scene.build(edition, urls.ToArray());
      // Until the start screen shows (at most a minute of game time); frames are paced a little so
      // that config answers over HTTP can arrive within the game's wait.
      for (var n = 0; n < 1800 && !main.screens.start.gameObject.activeSelf; n++) {
        Host.step();
        Thread.Sleep(5);
      }
      string line;
      while ((line = Console.ReadLine()) != null) {
        try { run(line.Trim()); }
        catch (Exception e) { Console.WriteLine($"Error: {e}"); }
        // A few frames, so that the game settles before the next command.
        Host.run(.2f);
      }
      return 0;
    }

    static void run(string line) {
      Console.WriteLine($"> {line}");
      var space = line.IndexOf(' ');
      var cmd = space < 0 ? line : line.Substring(0, space);
      var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
      switch (cmd) {
        case "click": case "press": case "release":
          var go = GameObject.Find(arg);
          if (!go) Console.WriteLine($"No active object at '{arg}'");
          else if (cmd == "click") Host.click(go);
          else if (cmd == "press") Host.pointerDown(go);
          else Host.pointerUp(go);
          break;
        case "key":
          if (Enum.TryParse<KeyCode>(arg, true, out var key)) Host.keyDown(key);
          else Console.WriteLine($"Unknown key '{arg}'");
          break;
        case "tilt": case "wait":
          if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var x)) Console.WriteLine($"Not a number: '{arg}'");
          else if (cmd == "tilt") Host.tilt(x);
          else Host.run(x);
          break;
        case "show":
          var root = GameObject.Find(arg);
          if (!root) Console.WriteLine($"No active object at '{arg}'");
          else foreach (var t in root.GetComponentsInChildren<Transform>()) {
            var playing = t.GetComponent<ParticleSystem>()?.isPlaying ?? t.GetComponent<AudioSource>()?.isPlaying;
            var text = t.GetComponent<Text>()?.text ?? t.GetComponent<InputField>()?.text
              ?? (playing == null ? null : playing.Value ? "playing" : "stopped");
            Console.WriteLine(path(t, root.transform) + (text == null ? "" : $": {text}"));
          }
          break;
        case "type":
          var last = arg.LastIndexOf(' ');
          var field = last < 0 ? null : GameObject.Find(arg.Substring(0, last))?.GetComponent<InputField>();
          if (field == null) Console.WriteLine($"No active input field in '{arg}'");
          else field.text = arg.Substring(last + 1);
          break;
        case "console":
          // Shown first, so that the commands registered since the last time are there.
          DConsole.instance.show();
          if (arg == "") foreach (var name in DConsole.instance.commandNames) Console.WriteLine(name);
          else Console.WriteLine(DConsole.instance.run(arg));
          break;
        case "":
          Console.WriteLine("Empty line ignored");
          break;
        default:
          Console.WriteLine($"Unknown command '{cmd}': click|press|release|show PATH, type PATH TEXT, key KEYCODE, tilt X, wait SECONDS, console [GROUP/COMMAND]");
          break;
      }
    }

    /// <summary>The path of t under root, starting with root's name.</summary>
    static string path(Transform t, Transform root) => t == root ? root.name : $"{path(t.parent, root)}/{t.name}";
  }
}
