/*
 * Builds the settings for one match: mission, scene, match mode, game mode, type, enemy info and
 * challenge fields. Each static factory goes through the constructor. When a mission id is given,
 * the constructor reads mission data for the enemy base building HP factor and the campaign level.
 * The factories differ in where scene and game mode come from: mission data, a random arena pick,
 * explicit arguments, or a random challenge game mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Warzone.Helper;

public class MatchConfig
{
	public string MissionId;
	public string MatchScene;
	public MatchMode MatchMode;
    public GameMode GameMode;
	public MatchType MatchType;

	public string ChallengeId;
	public string ChallengeMatchPoolId;

	public int Campaignlevel;

	public MatchPlayerInfo EnemyInfo;

	public bool UseTournamentSettings = false;

	public bool IsChallengeMatch;

	/// <summary>
	/// Stays 1 when no mission id is given; otherwise FillWithAdditionalData copies it from the
	/// mission data.
	/// </summary>
	public float EnemyBaseBuildingHPFactor = 1;

	public MatchConfig( string missionId, string sceneName, MatchMode matchMode, GameMode gameMode, MatchType type )
	{
		MissionId = missionId;
		MatchMode = matchMode;
		MatchScene = sceneName;
        GameMode = gameMode;
		MatchType = type;
		EnemyInfo = new MatchPlayerInfo();
		UseTournamentSettings = false;

		// Runs last so it sees the mission id and match mode assigned above.
		FillWithAdditionalData( this );
	}

	private static void FillWithAdditionalData( MatchConfig config )
	{
		if( !string.IsNullOrEmpty( config.MissionId ) )
		{
			missionData missionData = GlobalAppData.instance.missionDataDictionary[ config.MissionId ];
			config.EnemyBaseBuildingHPFactor = missionData.enemyBBHPFactor;

            if (config.MatchMode == MatchMode.Campaign)
			{
				// An arena value of 0 falls back to level 1.
				config.Campaignlevel = missionData.arena != 0 ? missionData.arena : 1;
			}
		}
	}

	public static MatchConfig GetMatchConfigForTestGroup( string missionId, ABTestManager.TestGroup group, MatchType matchtype = MatchType.MultiPlayer )
	{
	    MatchConfig matchConfig = GetMatchConfig(missionId, matchtype);
		
		// Only group C swaps in the mission's alternate scene.
		if (group == ABTestManager.TestGroup.C)
		{
			matchConfig.MatchScene = GlobalAppData.instance.missionDataDictionary[missionId].sceneC;
		}

		return matchConfig;
	}

	public static MatchConfig GetMatchConfig( string missionId, MatchType matchtype = MatchType.MultiPlayer )
	{
		// Mission-based matches are always Campaign mode, with the mission's game mode string
		// parsed into the enum.
		MatchConfig config = new MatchConfig( missionId, GlobalAppData.instance.missionDataDictionary[missionId].scene, MatchMode.Campaign, 
            EnumHelper.ParseValue< GameMode >( GlobalAppData.instance.missionDataDictionary[ missionId ].gameMode ), matchtype );

		return config;
	}

	public static MatchConfig GetMatchConfig( int arenaLevel, MatchType matchtype = MatchType.MultiPlayer )
	{
		// Scenes and GameModes are colon-separated lists paired by position, so one random index
		// picks both: "a:b" with "x:y" and index 1 gives scene b and mode y.
		string[] spleatedScenes = GlobalAppData.instance.arenaDataDictionary[arenaLevel].Scenes.Split( new char[]{ ":"[0] } );
		string[] spleatedGameModes = GlobalAppData.instance.arenaDataDictionary[arenaLevel].GameModes.Split( new char[]{ ":"[0] } );

		int selectedIndex = UnityEngine.Random.Range( 0, spleatedScenes.Length );
		MatchConfig config = new MatchConfig( string.Empty, spleatedScenes[selectedIndex], MatchMode.PvP, EnumHelper.ParseValue< GameMode >( spleatedGameModes[selectedIndex] ), matchtype );

		return config;
	}

	public static MatchConfig GetMatchConfig( string sceneName, GameMode gameMode, MatchType matchtype = MatchType.MultiPlayer )
	{
		MatchConfig config = new MatchConfig( string.Empty, sceneName, MatchMode.PvP, gameMode, matchtype );

		return config;
	}

	public static MatchConfig GetMatchConfig( List< GameMode > gameModes, ChallengeEventData challengeData, MatchType matchtype = MatchType.MultiPlayer )
	{
		int selectedIndex = UnityEngine.Random.Range( 0, gameModes.Count );
		string sceneName = GameManager.GetSceneNameForGameMode( gameModes[selectedIndex] );

		// Marks the match as a challenge and copies the event's id and matchmaking pool.
		return new MatchConfig( string.Empty, sceneName, MatchMode.PvP, gameModes[selectedIndex], matchtype ) { ChallengeId = challengeData.uniqueID, ChallengeMatchPoolId = challengeData.matchMakingPool, IsChallengeMatch = true };
	}
}

public class FriendlyBattleConfig
{
	public string RoomId;
	public string BattleId { get { return RoomId; } }
	public bool IsHost;
    public GameMode GameMode;
	internal bool Cancelled;
}
