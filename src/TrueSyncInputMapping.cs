using UnityEngine;

/// <summary>
/// Input keys shared by the writer and reader in PlayerGlobalInputHandler; both sides must use the
/// same value for each key.
/// </summary>
public class TrueSyncInputMapping : MonoBehaviour 
{
	// keys to transfer player data for multiplayer
	public const byte CREATE_UNIT_INPUT_KEY = 1;
	public const byte CREATE_UNIT_POS_KEY = 2;
	public const byte CREATE_UNIT_ID_KEY = 4;
		public const byte CREATE_UNIT_LEVEL_KEY = 5;
		public const byte CREATE_UNIT_MASTER_ID = 6;
	public const byte SHOW_MSG = 10;
}
