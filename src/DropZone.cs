/*
 * Decides which players may drop onto a map zone and shows or hides the zone's block meshes for
 * the local player. Bound entities are registered through SetupForEntity, then AddEntity, and the
 * zone listens to their side-switch and destruction events. On a side switch it recounts the bound
 * entities by owner and rewrites PlayersAllowedToDrop according to Type. On a destruction it
 * counts down kills per player. Each change raises OnPlayersAllowedToDropChanged. Level events
 * about held entities and selected cards re-evaluate mesh visibility, and linked zones are taken
 * into account there.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropZone : MonoBehaviour
{

    public Collider2D Collider { get; set; }    // The actual collider
    public bool AllowMesh;

    public List<InitialWaypointsForPlayer> InitialWaypointsPerPlayer;

    public event System.Action OnPlayersAllowedToDropChanged = delegate { };

    public DropZoneType Type;
    public PlayerSlot SpecificPlayerToUnlockZone;
    /// <summary>
    /// Number of bound entities one player must own, or must destroy, before the zone goes to that
    /// player.
    /// </summary>
    public int EntityCountNeededToWinZone = 1;
    /// <summary>
    /// When true, the owner of each entity passed to SetupForEntity is allowed to drop here
    /// straight away, unless that owner is Neutral.
    /// </summary>
    public bool AllowForPlayerOnEntitySetup = true;

    /// <summary>
    /// Null until SetupForEntity runs, so readers such as LocalPlayerCanDropHere must handle null.
    /// </summary>
    public List<PlayerSlot> PlayersAllowedToDrop { get; set; }

    /// <summary>
    /// If the local player may drop on any linked zone, this zone's mesh stays hidden.
    /// </summary>
    public List<DropZone> LinkedDropZones;

    private List<Entity> EntitiesBoundTo;
    private List<MeshRenderer> DropBlockMeshes;
    /// <summary>
    /// Built in step with DropBlockMeshes and holds one entry per renderer, which is null where
    /// that object has no Animator.
    /// </summary>
    private List<Animator> DropBlockMeshAnimators;
    /// <summary>
    /// Countdown of kills each player still needs. It is seeded only for Player1 and Player2.
    /// </summary>
    private Dictionary<PlayerSlot, int> EntitiesAmountLeftToWinZone;


    public bool LocalPlayerCanDropHere
    {
        get
        {
            if (PlayersAllowedToDrop == null)
            {
                return false;
            }

            // Compares against the local faction that GameManager reports, not against a player
            // passed in.
            return PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction);
        }
    }


    public void Start()
    {
        Collider = GetComponentInChildren<Collider2D>();

        // The null check means the meshes and animators are collected only once, even if Start is
        // called again.
        if (DropBlockMeshes == null)
        {
            var dropblockMeshes = GetComponentsInChildren<MeshRenderer>();
            
            DropBlockMeshes = new List<MeshRenderer>(dropblockMeshes);
            DropBlockMeshAnimators = new List<Animator>();

            foreach (var mesh in DropBlockMeshes)
            {
                var animator = mesh.gameObject.GetComponent<Animator>();
                DropBlockMeshAnimators.Add(animator);
            }
        }

        if (AllowMesh)
        {
            Hide();
        }
    }

    public void SetupForEntity(Entity entity)
    {
        // Each collection is created lazily, so SetupForEntity can be called once per entity on
        // the same zone without resetting earlier state.
        if (EntitiesBoundTo == null)
        {
            EntitiesBoundTo = new List<Entity>();
        }

        if (PlayersAllowedToDrop == null)
        {
            PlayersAllowedToDrop = new List<PlayerSlot>();
        }

        if (EntitiesAmountLeftToWinZone == null)
        {
            EntitiesAmountLeftToWinZone = new Dictionary<PlayerSlot, int>();
            // The seeding happens on the first call only. Changing EntityCountNeededToWinZone
            // later does not reset the countdown.
            EntitiesAmountLeftToWinZone.Add(PlayerSlot.Player1, EntityCountNeededToWinZone);
            EntitiesAmountLeftToWinZone.Add(PlayerSlot.Player2, EntityCountNeededToWinZone);
        }

        // if entity is defined also to unlock its zone
        if (entity != null)
        {
            EntitiesBoundTo.Add(entity);
            if (AllowForPlayerOnEntitySetup && !PlayersAllowedToDrop.Contains(entity.Model.PlayerSlotBelongingTo) && entity.Model.PlayerSlotBelongingTo != PlayerSlot.Neutral)
            {
                PlayersAllowedToDrop.Add(entity.Model.PlayerSlotBelongingTo);
            }

            entity.Model.OnDestroyed += HandleBoundEntityDestroyed;
            entity.Model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
        }

        // Show only for the player
        if (AllowMesh)
        {
            // Removing each handler before adding it keeps repeated SetupForEntity calls from
            // registering it twice.
            Level.Instance.OnEntitiesInHandAmountChanged -= HandleEntitiesInHandAmountChanged;
            Level.Instance.OnEntitiesInHandAmountChanged += HandleEntitiesInHandAmountChanged;

            Level.Instance.OnCardsSelectedAmountChanged -= HandleCardsSelectedAmountChanged;
            Level.Instance.OnCardsSelectedAmountChanged += HandleCardsSelectedAmountChanged;
        }
    }


    /// <summary>
    /// This expects SetupForEntity to have run first, because EntitiesBoundTo must exist. Unlike
    /// setup, it never adds the entity's owner to PlayersAllowedToDrop.
    /// </summary>
    public void AddEntity(Entity entity)
    {
        EntitiesBoundTo.Add(entity);

        entity.Model.OnDestroyed += HandleBoundEntityDestroyed;
        entity.Model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
    }


    private void HandlePlayerSideSwitched()
    {
        // The result is a player id, or -1 when no player owns enough bound entities. It is cast
        // straight to PlayerSlot below.
        int amountOfEntities = GetPlayerSlotIdWithEnoughEntities();

        switch (Type)
        {
            case DropZoneType.SetToVictorOnSwitchPlayer:

                // The winner replaces everyone else. With no winner, nobody may drop here.
                PlayersAllowedToDrop.Clear();
                if (amountOfEntities != -1)
                {
                    PlayerSlot playerSlot = (PlayerSlot) amountOfEntities;
                    PlayersAllowedToDrop.Add(playerSlot);
                }

                OnPlayersAllowedToDropChanged();
                break;

            case DropZoneType.UnlockForSpecificVictorOnSwitchPlayer:

                // Only SpecificPlayerToUnlockZone can hold this zone. Any other winner leaves the
                // list empty.
                PlayersAllowedToDrop.Clear();
                if (amountOfEntities != -1)
                {
                    PlayerSlot playerSlot = (PlayerSlot) amountOfEntities;
                    if (playerSlot == SpecificPlayerToUnlockZone)
                    {
                        PlayersAllowedToDrop.Add(playerSlot);
                    }
                }
                // Always raised, as in the other two cases.
                OnPlayersAllowedToDropChanged();

                break;

            case DropZoneType.AddSpecificVictorOnSwitchPlayer:

                // Other players already in the list are kept, and only the specific player's entry
                // is recomputed.
                PlayersAllowedToDrop.Remove(SpecificPlayerToUnlockZone);

                if (amountOfEntities != -1)
                {
                    PlayerSlot playerSlot = (PlayerSlot) amountOfEntities;
                    if (playerSlot == SpecificPlayerToUnlockZone)
                    {
                        PlayersAllowedToDrop.Add(playerSlot);
                    }
                }
                OnPlayersAllowedToDropChanged();

                break;
        }
    }


    /// <summary>
    /// Player1 is checked first, so if both players reach the threshold, 0 is returned. Example
    /// with a threshold of 2: owners P1, P1, P2 give counts 2 and 1, so the result is 0.
    /// </summary>
    private int GetPlayerSlotIdWithEnoughEntities()
    {
        int amountPlayer1 = 0;
        int amountPlayer2 = 0;

        foreach (var entity in EntitiesBoundTo)
        {
            if (entity.Model.PlayerSlotBelongingTo == PlayerSlot.Player1)
            {
                amountPlayer1++;
            }
            else if (entity.Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
            {
                amountPlayer2++;
            }
        }

        if (amountPlayer1 >= EntityCountNeededToWinZone)
        {
            return 0;
        }
        if (amountPlayer2 >= EntityCountNeededToWinZone)
        {
            return 1;
        }

        return -1;
    }


    public void UpdateVisibilityAfterOwnerChange()
    {
        if (LocalPlayerCanDropHere)
        {
            SetMeshVisibility(false);
        }
        else
        {
            // The zone can only show while the local player holds a card or an entity.
            bool playerHoldsBuilding = Level.Instance.CardsSelectedByLocalPlayer.Count != 0 || Level.Instance.EntitiesHeldByLocalPlayer.Count != 0;
            bool zoneIsCurrentPlayersZone = false;

            if (PlayersAllowedToDrop != null)
            {
                zoneIsCurrentPlayersZone = PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction);
            }

            // If any of the linked dropzones is allowed to drop, this dropzone should not appear
            foreach (var dropzone in LinkedDropZones)
            {
                zoneIsCurrentPlayersZone = zoneIsCurrentPlayersZone || dropzone.PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction);
            }

            bool holdingSpell = Level.Instance.PlayerIsHoldingSpell;
            // The mesh appears when holding something, when neither this zone nor a linked zone is
            // the local player's, and when no spell is held.
            SetMeshVisibility(playerHoldsBuilding && !zoneIsCurrentPlayersZone && !holdingSpell);
        }
    }


    private void HandleBoundEntityDestroyed(Entity entity)
    {
        switch (Type)
        {
            // We assume we have control over the zone, if we lose an entity we are checking if we should take control over the zone
            case DropZoneType.SetToVictorOnSwitchPlayer:
            {
                // Check how many entities of each playerSlot are left, if they are less than needed then they lost this zone
                PlayerSlot killerPlayerSlot = entity.Model.LastPlayerDealingDamage;
                // Needs the killer to be Player1 or Player2, the only keys in the dictionary. With
                // a threshold of 2, the first kill goes 2→1 and the second 1→0.
                EntitiesAmountLeftToWinZone[killerPlayerSlot]--;

                // The slot is added only on the exact step to 0. Later kills push the count
                // negative and do not add it again.
                if (EntitiesAmountLeftToWinZone[killerPlayerSlot] == 0)
                {
                    PlayersAllowedToDrop.Add(killerPlayerSlot);
                    OnPlayersAllowedToDropChanged();
                }
            }
            break;
        }
    }

    private void HandleEntitiesInHandAmountChanged(int newAmount, int ignoredCosts)
    {
        // The event's new count decides whether anything is held, and the cost argument is not
        // used.
        bool playerHoldsEntity = newAmount != 0;
        bool zoneIsCurrentPlayersZone = PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction);

        // If any of the linked dropzones is allowed to drop, this dropzone should not appear
        foreach (var dropzone in LinkedDropZones)
        {
            zoneIsCurrentPlayersZone = zoneIsCurrentPlayersZone || dropzone.PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction);
        }

        bool holdingSpell = Level.Instance.PlayerIsHoldingSpell;
        SetMeshVisibility(playerHoldsEntity && !zoneIsCurrentPlayersZone && !holdingSpell);
    }

    private void HandleCardsSelectedAmountChanged(int newAmount, int ignoredCost)
    {
        // Same visibility rule as for held entities, driven by the number of selected cards
        // instead.
        bool playerHoldsEntity = newAmount != 0;
        bool zoneIsCurrentPlayersZone = PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction);

        // If any of the linked dropzones is allowed to drop, this dropzone should not appear
        foreach (var dropzone in LinkedDropZones)
        {
            zoneIsCurrentPlayersZone = zoneIsCurrentPlayersZone || dropzone.PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction);
        }

        bool holdingSpell = Level.Instance.PlayerIsHoldingSpell;
        SetMeshVisibility(playerHoldsEntity && !zoneIsCurrentPlayersZone && !holdingSpell);
    }

    public void Show()
    {
        SetMeshVisibility(true);
    }

    public void Hide()
    {
        SetMeshVisibility(false);
    }

    private void SetMeshVisibility(bool newState)
    {
        foreach (var animator in DropBlockMeshAnimators)
        {
            // Visibility goes through each animator's "visible" bool, so the animator controller
            // decides how showing and hiding look.
            animator.SetBool("visible", newState);
        }
    }


    private void OnDestroy()
    {
        // Level's events outlive this zone, so the handlers are removed here.
        Level.Instance.OnEntitiesInHandAmountChanged -= HandleEntitiesInHandAmountChanged;
        Level.Instance.OnCardsSelectedAmountChanged -= HandleCardsSelectedAmountChanged;

        if (EntitiesBoundTo != null)
        {
            foreach (var entity in EntitiesBoundTo)
            {
                entity.Model.OnDestroyed -= HandleBoundEntityDestroyed;
                entity.Model.OnSwitchPlayerSide -= HandlePlayerSideSwitched;
            }
        }
    }
}
