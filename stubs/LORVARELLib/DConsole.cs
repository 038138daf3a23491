// Replaces the maker's helper library com.beltelor.LORVARELLib.Components.DebugConsole (DConsole,
// DConsoleRegistrar): named debug commands, registered when the console is shown, that can be run.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  public class DConsole {
    public static readonly DConsole instance = new DConsole();
    public static readonly bool[] bools = { true, false };

    /// <summary>Handlers that register their commands each time the console is shown.</summary>
    public event Action<DConsole> onShow;

    readonly List<KeyValuePair<string, Fn<object>>> commands = new List<KeyValuePair<string, Fn<object>>>();
    bool shown;

    public DConsoleRegistrar registrarFor(string group) => new DConsoleRegistrar(this, group);

    internal void add(string group, string name, Fn<object> run) =>
      commands.Add(new KeyValuePair<string, Fn<object>>($"{group}/{name}", run));

    /// <summary>Runs the onShow handlers and collects the commands they register.</summary>
    public void show() {
      commands.Clear();
      shown = true;
      onShow?.Invoke(this);
    }

    public IEnumerable<string> commandNames => commands.Select(c => c.Key);

    /// <summary>Runs the command "Group/Command" and gives its result.</summary>
    public string run(string groupSlashCommand) {
      if (!shown) show();
      foreach (var c in commands)
        if (c.Key == groupSlashCommand) return $"{c.Value()}";
      return $"Unknown command: {groupSlashCommand}";
    }
  }

  public class DConsoleRegistrar {
    readonly DConsole console;
    public readonly string group;
    public DConsoleRegistrar(DConsole console, string group) { this.console = console; this.group = group; }

    public void register(string name, Action run) => console.add(group, name, () => { run(); return "done"; });
    public void register<A>(string name, Fn<A> run) => console.add(group, name, () => run());
  }
}
