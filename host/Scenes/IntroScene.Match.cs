// The menu's part for the match jobs: the fight screen's Battle button (multiplayer matchmaking, with the NPC
// fallback) and Campaign button (the campaign map), as the inspector's On Click lists bind them.
using static SceneBuilder;

public static partial class IntroScene
{
	static partial void MatchAndCampaign(FightScreenHandler fight)
	{
		Button("BattleButton", fight.transform, fight.OnJoinGame, "Battle");
		Button("CampaignButton", fight.transform, fight.OnStartSinglePlayer, "Campaign");
	}
}
