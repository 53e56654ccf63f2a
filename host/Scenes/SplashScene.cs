// The splash scene, the first of the build: the objects that stay across scenes (GlobalAppData with its
// GameDataLoader, BackendManager and GameManager, NetLauncher, SoundManager, LuckyBoxProvider, the achievement
// and player data collectors) and the splash UI, whose SplashScreenHandler loads the data, logs in and picks the next scene.
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class SplashScene
{
	public const string Name = "SplashScene";

	public static void Build()
	{
		BuildLasting();

		RectTransform canvas = Canvas("SplashCanvas");
		SplashScreenHandler splash = canvas.gameObject.AddComponent<SplashScreenHandler>();
		Set(splash, "gameVersionTF", Text("Version", canvas));
		Set(splash, "playerIDTF", Text("PlayerID", canvas));

		SystemPopup popup = Add<SystemPopup>("ErrorPopup", canvas, false);
		Set(popup, "headerTF", Text("Header", popup.transform));
		Set(popup, "bodyTF", Text("Body", popup.transform));
		Set(popup, "confirmBtn", Button("OK", popup.transform, popup.OnOK, "OK"));
		Set(popup, "cancelBtn", Button("Cancel", popup.transform, null, "Cancel"));
		Set(splash, "popupWindow", popup);
	}

	/// <summary>The objects that stay across scenes: GlobalAppData, whose GameDataLoader loads the data tables, with its
	/// BackendManager and GameManager (returned), and the others that the later scenes read.</summary>
	public static GameManager BuildLasting()
	{
		GlobalAppData appData = Add<GlobalAppData>("GlobalAppData");
		Set(appData, "dataLoader", appData.gameObject.AddComponent<GameDataLoader>());
		Set(appData, "clanBadges", new System.Collections.Generic.List<Sprite> { new Sprite(), new Sprite(), new Sprite(), new Sprite() });
		// Switched on by GlobalAppData once the tables are ready.
		Set(appData, "onlineServices", Add<BackendManager>("BackendManager", null, false));
		GameManager gameManager = Add<GameManager>("GameManager", appData.transform);
		Add<NetLauncher>("NetLauncher").WaitTimeBeforeCancellingAcceptedFriendlyBattle = 30;
		SoundManager sound = Add<SoundManager>("SoundManager");
		Set(sound, "MenuBackgroundMusic", sound.gameObject.AddComponent<AudioSource>());
		Add<LuckyBoxProvider>("LuckyBoxProvider");
		Add<AchievementDataCollectorHandler>("AchievementDataCollector");
		Add<PlayerDataCollectorHandler>("PlayerDataCollector");
		return gameManager;
	}
}
