// The start: plays the Unity player's part for the game's scripts. It sets up the engine stand-in, registers the
// scenes, loads the first one and runs frames in real time (Engine.FrameStep seconds each, so that the server's
// answers arrive as they would on a device), and runs the typed commands (see Commands.cs) from standard input
// as they come; `frames N` runs N frames at that pace too. It prints each scene's name as the scene loads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		Commands.Register("frames", a => { for (int i = a.Length > 0 ? int.Parse(a[0]) : 1; i > 0; i--) Frame(); });
		Start(null);

		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string read;
			while ((read = Console.ReadLine()) != null) lines.Add(read);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (!Engine.QuitRequested && !lines.IsCompleted)
		{
			string line;
			if (!lines.TryTake(out line, TimeSpan.FromSeconds(Engine.FrameStep)))
			{
				Engine.Frame();
				continue;
			}
			try
			{
				if (!Commands.Run(line.Trim())) Console.WriteLine("unknown command: " + line);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		Engine.Quit();
		return 0;
	}

	/// <summary>Starts the program as a new process does: FreshStart, the scenes registered, each scene's name printed as
	/// it loads, and the scene (null: the first of the build) loaded.</summary>
	public static void Start(string scene)
	{
		FreshStart();
		Scenes.RegisterAll();
		SceneManager.sceneLoaded += (loaded, mode) => Console.WriteLine("scene: " + loaded.name);
		if (scene != null) SceneManager.LoadScene(scene);
		else if (Engine.SceneNames.Count > 0) SceneManager.LoadScene(0);
	}

	/// <summary>The engine anew (Engine.Reset) and the game's static state as a new process has it: no singleton
	/// or other engine object held statically, no profile loaded, no maintenance or update flagged, single player,
	/// no store purchase running, no listener of the clan news poll (Engine.Reset destroys the objects without
	/// letting them unregister).</summary>
	public static void FreshStart()
	{
		Engine.Reset();
		const BindingFlags statics = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
		foreach (Type type in typeof(GlobalAppData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			foreach (FieldInfo field in type.GetFields(statics))
				if (!field.IsInitOnly && !field.IsLiteral && typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
					field.SetValue(null, null);
		((List<Action<NewsItem>>)typeof(BackendAPIWrapper).GetField("clanNewsListeners", statics).GetValue(null)).Clear();
		foreach (string flag in new[] { "ProfileIsReady", "IsRunningMaintenance", "IsUpdateAvailable" })
			typeof(BackendManager).GetProperty(flag).SetValue(null, false);
		typeof(StoreScreenHandler).GetField("isRunningIAP", statics).SetValue(null, false);
		typeof(IAPHelper).GetField("instance", statics).SetValue(null, null);
		GameManager.IsSinglePlayer = true;
		ChallengeManager.ChallengeEnded = false;
	}

	/// <summary>One frame, then the rest of its FrameStep in real time.</summary>
	static void Frame()
	{
		DateTime end = DateTime.UtcNow.AddSeconds(Engine.FrameStep);
		Engine.Frame();
		TimeSpan left = end - DateTime.UtcNow;
		if (left > TimeSpan.Zero) Thread.Sleep(left);
	}
}
