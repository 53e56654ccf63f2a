// The start: plays the Unity player's part for the game's scripts. It sets up the engine stand-in, registers the
// scenes, loads the first one, runs frames and then reads typed commands (see Commands.cs) from standard input.
using System;
using UnityEngine;

public static class Program
{
	/// <summary>Frames run after the first scene is loaded, before the first command is read.</summary>
	const int StartFrames = 30;

	public static int Main(string[] args)
	{
		Engine.Reset();
		Scenes.RegisterAll();
		if (Engine.SceneNames.Count > 0)
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Engine.RunFrames(StartFrames);

		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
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
}
