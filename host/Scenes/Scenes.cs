// The scene and prefab builders: the Unity player's scenes, built in code (filled by a later task).
using UnityEngine;

public static class Scenes
{
	/// <summary>Registers every scene builder (Engine.RegisterScene, first the splash scene) and prefab builder
	/// (Engine.RegisterPrefab) with the engine.</summary>
	public static void RegisterAll()
	{
	}
}
