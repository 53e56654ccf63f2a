/*
 * Carries one player's unit-spawn requests and message ids through TrueSync's synced input.
 * SetupNewUnitForPlayer and SyncMessage store pending values in fields. OnSyncedInput writes them
 * under the keys from TrueSyncInputMapping and clears the one-shot values. OnSyncedUpdate reads
 * the keys back and asks Level to spawn the unit or show the message. OnSyncedStart assigns the
 * player slot and registers the handler with Level.
 */
using TrueSync;
using UnityEngine;

public class PlayerGlobalInputHandler : TrueSyncBehaviour {
    #region Properties
    public string PlayerName;

    public PlayerSlot PlayerSlot;

    public int UnitWillBeSpawned;

    public string UnitSpawnId;

    public TSVector UnitSpawnPos;

    /// <summary>
    /// Set once a spawn has been handled so that further ticks still reading a spawn flag of 1 do
    /// not spawn again; cleared when a tick reads 0.
    /// </summary>
    public bool AlreadySyncedSpawn;
    
        private int UnitLevel;
        private int UnitMasterId;

    public bool IsSyncing;

    /// <summary>
    /// -1 means no message is pending; OnSyncedInput resets it to -1 after sending.
    /// </summary>
    private int MessageId = -1;
    #endregion

    public override void OnSyncedStart() {
        if(GameManager.IsSinglePlayer) {
            PlayerSlot = PlayerSlot.Player1;
        }
        else {
            PlayerName = owner.Name;

            // The owner whose name matches the local Photon player gets the local faction, and the
            // other owner gets that faction's enemy slot.
            bool isPlayerOne = owner.Name == PhotonNetwork.player.name;
            if(isPlayerOne) {
                PlayerSlot = GameManager.Instance.PlayerFaction;
            } else {
                PlayerSlot = Player.GetEnemySlotForSlot(GameManager.Instance.PlayerFaction);
            }
        }
        if(Level.Instance != null) {
            Level.Instance.RegisterPlayerInputHandler(this);
        }
    }

    /// <summary>
    /// Sets the input keys with necessary information to spawn a new entity when synced ...
    /// </summary>
    public void SetupNewUnitForPlayer(string entityId, Vector3 pos, int level, Entity masterEntity = null) {
        UnitWillBeSpawned = 1;
        UnitSpawnId = entityId;
        UnitSpawnPos = new TSVector((FP)pos.x, (FP)pos.y, (FP)pos.z);
            UnitLevel = level;
            // -1 marks no master entity; otherwise the master's Photon view id is sent.
            UnitMasterId = masterEntity != null ? masterEntity.photonView.viewID : -1;
        IsSyncing = true;
    }

    public void SyncMessage(int msgId) {
        MessageId = msgId;
    }

    public override void OnSyncedInput() {
        // Z is sent as zero because only x and y are used when the spawn is read back.
        TrueSyncInput.SetTSVector(TrueSyncInputMapping.CREATE_UNIT_POS_KEY, new TSVector(UnitSpawnPos.x, UnitSpawnPos.y, (FP)0));

        TrueSyncInput.SetInt(TrueSyncInputMapping.CREATE_UNIT_INPUT_KEY, UnitWillBeSpawned);
        TrueSyncInput.SetString(TrueSyncInputMapping.CREATE_UNIT_ID_KEY, UnitSpawnId);
            TrueSyncInput.SetInt(TrueSyncInputMapping.CREATE_UNIT_LEVEL_KEY, UnitLevel);
            TrueSyncInput.SetInt(TrueSyncInputMapping.CREATE_UNIT_MASTER_ID, UnitMasterId);

        TrueSyncInput.SetInt(TrueSyncInputMapping.SHOW_MSG, MessageId);
        MessageId = -1;

        // The spawn flag is one-shot: it is sent in this input, then cleared so that later inputs
        // carry 0 until a new request.
        UnitWillBeSpawned = 0;
    }

    public override void OnSyncedUpdate() {
        int unitIsStarting = TrueSyncInput.GetInt(TrueSyncInputMapping.CREATE_UNIT_INPUT_KEY);

        if(unitIsStarting == 1) {
            if(!AlreadySyncedSpawn) {
                TSVector posUnit = TrueSyncInput.GetTSVector(TrueSyncInputMapping.CREATE_UNIT_POS_KEY);
                TSVector2 posUnit2 = new TSVector2(posUnit.x, posUnit.y);
                string idUnit = TrueSyncInput.GetString(TrueSyncInputMapping.CREATE_UNIT_ID_KEY);
                int level = TrueSyncInput.GetInt(TrueSyncInputMapping.CREATE_UNIT_LEVEL_KEY);

                    int masterId = TrueSyncInput.GetInt(TrueSyncInputMapping.CREATE_UNIT_MASTER_ID);

                // True when this handler's slot is the local player's faction, passed so Level can
                // tell local units from enemy ones.
                bool isCurrentPlayer = (PlayerSlot == GameManager.Instance.PlayerFaction);
                    Level.Instance.AddEntitiesForPlayerAtPos(idUnit, PlayerSlot, posUnit2.ToVector(), level, isCurrentPlayer, masterId);
                IsSyncing = false;
                AlreadySyncedSpawn = true;
            }
        }
        else {
            AlreadySyncedSpawn = false;
        }

        int msgId = TrueSyncInput.GetInt(TrueSyncInputMapping.SHOW_MSG);
        // Any id other than -1 is shown once, since the sender resets it after each input.
        if(msgId != -1) {
            Level.Instance.ShowPlayerMessage(PlayerSlot, msgId);
        }
    }
}
