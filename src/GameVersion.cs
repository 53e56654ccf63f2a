/*
 * Produces version strings from the fixed client version 0.5.11, either as is or for matchmaking.
 * For matchmaking, it looks up the GlobalAppData.instance.versionConfig entry whose platform
 * matches and whose version equals the client version. When no entry matches, it falls back to the
 * client version string.
 */
using UnityEngine;

public static class GameVersion{
	
	public static System.Version ClientGameVersion = new System.Version( 0, 5, 11);
	
	public const int MajorVersion = 0;
	public const int MinorVersion = 5;
	public const int BuildNumber = 11;
	
	public const int BundleVersionCode = 54;
	
	
	public static string GetGameVersionString()
	{
	  return ClientGameVersion.ToString();
		
	
	}
	
	
	public static string GetMatchmakingVersionAsString()
	{
		
		
		string platformString = "";
		
		platformString = "Android";

		if( platformString == string.Empty )
		{
			Debug.LogError( "GameVersion: Couldn't get platform! Using predefined GameVersion." );
			return ClientGameVersion.ToString();			
		}
		
		
		versionConfig matchmakingVersion = FindMatchmakingVersionForPlatform( platformString );
		
		if( matchmakingVersion == null )
		{
			Debug.LogError( "GameVersion: Couldn't find matchmaking version for platform. Using game version instead." );
			return ClientGameVersion.ToString();						
		}
			
		
		string matchmakingVersionString = matchmakingVersion.matchmakingVersion;
		// Without multiplatform matchmaking the platform is appended, e.g. "12" becomes
		// "12_Android".
		matchmakingVersionString += matchmakingVersion.allowMultiplatformMatchmaking ? string.Empty : "_"+platformString;
		
		return matchmakingVersionString;
	}
	
	
	private static versionConfig FindMatchmakingVersionForPlatform( string platformName )
	{
		// Takes the first entry that matches; an entry version that System.Version cannot parse
		// throws instead.
		return GlobalAppData.instance.versionConfig.Find(x => x.platform == platformName && CompareTo(x.version)==0);
	}


	/// <summary>
	/// Negative, zero or positive as the client version is below, equal to or above strVersion;
	/// "0.5.10" gives positive.
	/// </summary>
	public static int CompareTo(string strVersion)
	{
		System.Version v = new System.Version(strVersion);
		return ClientGameVersion.CompareTo(v);
	}
	
}
