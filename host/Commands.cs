// The host's typed commands: each line of standard input is "name arguments...". Another host file adds its own
// in a static class with a `public static void RegisterCommands()` method (found and called here at start) that
// calls Commands.Register, and adds what `show` prints to Commands.ShowProviders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	static readonly Dictionary<string, Action<string[]>> handlers = new Dictionary<string, Action<string[]>>();

	/// <summary>Each provider returns the lines `show` prints (the UI's texts and buttons, for example).
	/// When they print nothing, `show` prints the hierarchy of the active objects.</summary>
	public static readonly List<Func<IEnumerable<string>>> ShowProviders = new List<Func<IEnumerable<string>>>();

	public static void Register(string name, Action<string[]> handler) { handlers[name] = handler; }

	static Commands()
	{
		Register("frames", args => Engine.RunFrames(args.Length > 0 ? int.Parse(args[0]) : 1));
		Register("show", args => Show());
		Register("quit", args => Application.Quit());
		foreach (var type in typeof(Commands).Assembly.GetTypes())
			type.GetMethod("RegisterCommands", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null)?.Invoke(null, null);
	}

	/// <summary>Runs one typed line; false if the command is unknown.</summary>
	public static bool Run(string line)
	{
		var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return true;
		if (!handlers.TryGetValue(parts[0], out var handler)) return false;
		handler(parts.Skip(1).ToArray());
		return true;
	}

	static void Show()
	{
		var lines = ShowProviders.SelectMany(p => p()).ToList();
		if (lines.Count == 0) lines = Hierarchy().ToList();
		foreach (var line in lines) Console.WriteLine(line);
	}

	static IEnumerable<string> Hierarchy()
	{
		foreach (var root in Engine.Objects().Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
			foreach (var line in Hierarchy(root.transform, "")) yield return line;
	}

	static IEnumerable<string> Hierarchy(Transform t, string indent)
	{
		yield return indent + t.name;
		foreach (Transform child in t)
			if (child.gameObject.activeSelf)
				foreach (var line in Hierarchy(child, indent + "  ")) yield return line;
	}
}
