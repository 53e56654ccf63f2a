// The scene and prefab builders: the Unity player's scenes, built in code, in the order of the build.
using UnityEngine;

public static class Scenes
{
	/// <summary>The tutorial missions' match scene (missionData scene); the match's objects come with the match job.</summary>
	public const string TutorialMatch = "TutorialMatch";

	/// <summary>Registers every scene builder (Engine.RegisterScene, first the splash scene) and prefab builder
	/// (Engine.RegisterPrefab) with the engine.</summary>
	public static void RegisterAll()
	{
		Engine.RegisterScene(SplashScene.Name, SplashScene.Build);
		Engine.RegisterScene(IntroScene.Name, IntroScene.Build);
		Engine.RegisterScene(TutorialMatch, () => { MatchScene.Build(GameMode.Siege); TutorialMatchScene.Build(); });
		MatchScene.RegisterAll();
		Engine.RegisterScene(LoadToMatchScene.Name, LoadToMatchScene.Build);
		Engine.RegisterScene(ReturnFromMatchScene.Name, ReturnFromMatchScene.Build);
		Engine.RegisterScene(MissionMapScene.Name, MissionMapScene.Build);
		Engine.RegisterScene(LuckyBoxScene.Name, LuckyBoxScene.Build);
		Engine.RegisterScene(TutorialScene.Name, TutorialScene.Build);
		Engine.RegisterScene(ToolsScenes.DataTableUpdater, ToolsScenes.BuildDataTableUpdater);
		Engine.RegisterScene(ToolsScenes.SheetImport, ToolsScenes.BuildSheetImport);
		Engine.RegisterScene(ToolsScenes.EntityIntegrationTest, ToolsScenes.BuildEntityIntegrationTest);
		Engine.RegisterScene(ToolsScenes.DroneSwarm, ToolsScenes.BuildDroneSwarm);
		Engine.RegisterScene(ToolsScenes.MechanicsTest, ToolsScenes.BuildMechanicsTest);
	}
}
