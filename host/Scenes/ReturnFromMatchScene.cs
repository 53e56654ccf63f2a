// ReturnFromMatch, loaded when a match is left: the camera (switched off while a box is shown over it) and the
// ReturnFromMatchHandler, which records the match, collects its box or mission rewards and goes on to a menu.
using UnityEngine;
using static SceneBuilder;

public static class ReturnFromMatchScene
{
	public const string Name = "ReturnFromMatch";

	public static void Build()
	{
		Camera camera = Add<Camera>("Main Camera");
		camera.tag = "MainCamera";
		Add<ReturnFromMatchHandler>("ReturnFromMatch").MainCamera = camera;
	}
}
