// LoadToMatchScene, loaded over the menu or the campaign map while a match is sought or starts: the waiting screen
// (LoadToMatchUIHandler) with its texts, the cancel button and the background's animator. The animator fades in
// (its "Shown" state reports that the screen is covered), waits until a player is found (FoundPlayer), then fades
// out (its "Done" state reports the end).
using UnityEngine;
using static SceneBuilder;

public static class LoadToMatchScene
{
	public const string Name = "LoadToMatchScene";

	public static void Build()
	{
		RectTransform canvas = Canvas("LoadToMatchCanvas");
		LoadToMatchUIHandler handler = canvas.gameObject.AddComponent<LoadToMatchUIHandler>();
		handler.Txt_LoadingText = Text("LoadingText", canvas, "Searching for an opponent...");
		handler.BtnCancelButton = Button("Cancel", canvas, handler.CancelMatchmaking, "Cancel");
		handler.TxtEstimatedTime = Text("EstimatedTime", canvas, "Estimated time:");
		handler.TxtEstimatedTimeValue = Text("EstimatedTimeValue", canvas);
		handler.TxtWaitTime = Text("WaitTime", canvas);
		Set(handler, "startingMatchLocalisation", Entry("ui_loading_startingMatch"));
		Set(handler, "unableToConnectToPhotonLocalisation", Entry("ui_loading_noConnection"));

		Animator background = Add<Animator>("Background", canvas);
		background.AddState("FadeIn", 0.5f, "Shown");
		background.AddState("Shown");
		background.AddState("FadeOut", 0.5f, "Done");
		background.AddState("Done");
		background.AddTransition("Shown", "FadeOut", animator => animator.GetBool("FoundPlayer"));
		background.AddBehaviour(ScriptableObject.CreateInstance<AnimatorEnteredState>(), "Shown");
		background.AddBehaviour(ScriptableObject.CreateInstance<AnimatorFinished>(), "Done");
		handler.BG_Animator = background;
	}
}
