using System;
using System.IO;
using System.Net;
using System.Reflection;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using System.Text;
using System.Threading;
using Assets.Code.Init;
using UnityEngine;

namespace Game.Tests {
  /// <summary>An edition started through the example host's scene and Main, with its log captured.</summary>
  public sealed class GameRun : IDisposable {
    public static readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-data");
    /// <summary>No config server listens here, so the fetch fails at once.</summary>
    public const string noServer = "http://127.0.0.1:9/configs.json";
    readonly StringWriter output = new StringWriter();
    readonly TextWriter stdout = Console.Out;
    public readonly Main main;

    /// <summary>configUrl: one or more URLs, space-separated, in the order tried; fresh: the saved data
    /// of earlier runs is deleted first.</summary>
    public GameRun(string edition, string configUrl = noServer, bool fresh = true) {
      Host.reset();
      // The console lives as long as the process; its handlers from earlier runs go.
      typeof(DConsole).GetField("onShow", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(DConsole.instance, null);
      if (fresh) clearData();
      Console.SetOut(output);
      main = Example.Scene.build(edition, configUrl.Split(' '));
      // With a config server the frames are paced, so that its answers arrive within the game's wait.
      for (var n = 0; n < 1800 && !main.screens.start.gameObject.activeSelf; n++) {
        Host.step();
        Thread.Sleep(configUrl == noServer ? 1 : 5);
      }
    }

    /// <summary>Deletes the saved data; prefs set after it are what the next run reads.</summary>
    public static void clearData() {
      Application.persistentDataPath = dataDir;
      if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    public string log => output.ToString();
    /// <summary>The screen of the last screen view reported.</summary>
    public string screen {
      get {
        var l = log;
        var i = l.LastIndexOf("AE_ScreenView[screen: ", StringComparison.Ordinal) + 22;
        return l.Substring(i, l.IndexOf(']', i) - i);
      }
    }

    /// <summary>Runs frames, in real time too, until the log says text (a fetch in the background).</summary>
    public GameRun waitFor(string text) {
      for (var n = 0; n < 500 && !log.Contains(text); n++) {
        Host.step();
        Thread.Sleep(10);
      }
      return this;
    }

    public GameObject find(string path) => GameObject.Find(path) ?? throw new Exception($"No active object at {path}");
    public GameRun click(string path) { Host.click(find(path)); Host.run(.2f); return this; }
    public GameRun press(string path) { Host.pointerDown(find(path)); return this; }
    public GameRun wait(float seconds) { Host.run(seconds); return this; }
    public GameRun key(KeyCode k) { Host.keyDown(k); Host.run(.2f); return this; }

    public void Dispose() => Console.SetOut(stdout);
  }

  /// <summary>Serves a config file on this machine, as a config server would.</summary>
  public sealed class ConfigServer : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly string url;

    public ConfigServer(string json) {
      var port = 18000 + Environment.ProcessId % 1000;
      url = $"http://127.0.0.1:{port}/configs.json";
      listener.Prefixes.Add($"http://127.0.0.1:{port}/");
      listener.Start();
      new Thread(() => {
        try {
          while (true) {
            var ctx = listener.GetContext();
            var bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
          }
        } catch (Exception) { }
      }) { IsBackground = true }.Start();
    }

    /// <summary>The example's config with one text replaced.</summary>
    public static string exampleConfig(string from = "{", string to = "{") =>
      File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "configs.json")).Replace(from, to);

    public void Dispose() => listener.Close();
  }
}
