// The host's typed lines for the touch screen and the UI: `click PATH`, `type PATH TEXT`,
// `drag X Y X Y` (screen pixels, origin bottom-left), and what `show` prints: the texts and buttons, and the world
// objects a player would see.
// PATH is a hierarchy path (Canvas/Menu/PlayButton) or its end (PlayButton), of an active object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class InputCommands
{
	/// <summary>Steps between press and release of a `drag`, one frame each.</summary>
	const int DragSteps = 6;

	/// <summary>Called by Commands at start.</summary>
	public static void RegisterCommands()
	{
		Commands.Register("click", Click);
		Commands.Register("type", Type);
		Commands.Register("drag", Drag);
		Commands.ShowProviders.Add(ShowUi);
		Commands.ShowProviders.Add(ShowWorld);
	}

	static void Click(string[] args)
	{
		GameObject go = Find(string.Join(" ", args));
		if (go == null) return;
		InputSimulator.Click(go);
		Console.WriteLine("clicked " + PathOf(go.transform));
	}

	static void Type(string[] args)
	{
		GameObject go = args.Length > 0 ? Find(args[0]) : null;
		if (go == null) return;
		var field = go.GetComponentInChildren<InputField>();
		if (field == null) Console.WriteLine("no input field at " + args[0]);
		else if (!InputSimulator.Type(field, string.Join(" ", args.Skip(1))))
			Console.WriteLine("input field not interactable: " + PathOf(go.transform));
	}

	static void Drag(string[] args)
	{
		float[] v;
		try { v = args.Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray(); }
		catch (FormatException) { v = new float[0]; }
		if (v.Length != 4) { Console.WriteLine("usage: drag X Y X Y"); return; }
		InputSimulator.Drag(new Vector2(v[0], v[1]), new Vector2(v[2], v[3]), DragSteps);
	}

	static IEnumerable<string> ShowUi()
	{
		foreach (var t in ActiveTransforms().Where(Visible))
		{
			var text = t.GetComponent<Text>();
			if (text != null && text.isActiveAndEnabled) yield return "text " + PathOf(t) + ": \"" + text.text + "\"";
			var button = t.GetComponent<Button>();
			if (button != null && button.isActiveAndEnabled)
				yield return "button " + PathOf(t) + (button.IsInteractable() ? " [interactable]" : " [not interactable]");
		}
	}

	/// <summary>The world objects a player would see (those with an enabled renderer): path, position, and the health
	/// of the entity they belong to.</summary>
	static IEnumerable<string> ShowWorld()
	{
		foreach (var t in ActiveTransforms())
		{
			var renderer = t.GetComponent<Renderer>();
			if (renderer == null || !renderer.enabled) continue;
			var entity = t.GetComponentInParent<Entity>();
			yield return "object " + PathOf(t) + " at " + string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", t.position.x, t.position.y)
				+ (entity != null && entity.Model != null ? string.Format(CultureInfo.InvariantCulture, " health {0:0.#}", entity.Model.CurrentHealth.AsFloat()) : "");
		}
	}

	/// <summary>False under a canvas group that is faded out (alpha 0), as the menu hides its screens off view.</summary>
	static bool Visible(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			var group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha <= 0f) return false;
		}
		return true;
	}

	/// <summary>The active object whose path is PATH or ends with it (PATH#N: the Nth of several, in hierarchy
	/// order); prints why when there is none or more than one.</summary>
	public static GameObject Find(string path)
	{
		int hash = path.LastIndexOf('#'), nth;
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash); else nth = 0;
		var matches = ActiveTransforms().Where(t => PathOf(t) == path || PathOf(t).EndsWith("/" + path)).ToList();
		if (nth > 0 && nth <= matches.Count) return matches[nth - 1].gameObject;
		if (matches.Count == 1) return matches[0].gameObject;
		var exact = matches.Where(t => PathOf(t) == path).ToList();
		if (exact.Count == 1) return exact[0].gameObject;
		Console.WriteLine(matches.Count == 0 ? "no active object " + path
			: "several objects match " + path + ": " + string.Join(", ", matches.Select(PathOf)));
		return null;
	}

	/// <summary>Active objects, depth first from the roots, in hierarchy order.</summary>
	static IEnumerable<Transform> ActiveTransforms()
	{
		var stack = new Stack<Transform>(Engine.Objects().Where(g => g.transform.parent == null && g.activeInHierarchy)
			.Select(g => g.transform).Reverse());
		while (stack.Count > 0)
		{
			var t = stack.Pop();
			yield return t;
			for (int i = t.childCount - 1; i >= 0; i--)
				if (t.GetChild(i).gameObject.activeSelf) stack.Push(t.GetChild(i));
		}
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }
}
