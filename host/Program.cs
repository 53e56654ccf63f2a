// The start: plays the Unity player's part for the game's scripts. It sets up the engine stand-in, registers the
// scenes, loads the first one and runs frames in real time (Engine.FrameStep seconds each, so that the server's
// answers arrive as they would on a device), and runs the typed commands (see Commands.cs) from standard input
// as they come; `frames N` runs N frames at that pace too. It prints each scene's name as the scene loads.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		Engine.Reset();
		Scenes.RegisterAll();
		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene: " + scene.name);
		Commands.Register("frames", a => { for (int i = a.Length > 0 ? int.Parse(a[0]) : 1; i > 0; i--) Frame(); });
		if (Engine.SceneNames.Count > 0)
			SceneManager.LoadScene(0);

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

	/// <summary>One frame, then the rest of its FrameStep in real time.</summary>
	static void Frame()
	{
		DateTime end = DateTime.UtcNow.AddSeconds(Engine.FrameStep);
		Engine.Frame();
		TimeSpan left = end - DateTime.UtcNow;
		if (left > TimeSpan.Zero) Thread.Sleep(left);
	}
}
