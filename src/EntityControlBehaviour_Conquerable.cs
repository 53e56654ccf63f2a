/*
 * Turns the entity into a capture point. Units inside ConquerAreaColliderRelay push the model's
 * ConquerStatus toward positive values for the local player and toward negative values for the
 * other player. Each update recomputes who occupies the area, adjusts the status by a signed,
 * speed-scaled step, then derives CurrentConquerOwner from the new status. The model's
 * OnCurrentConquerOwnerChanged handler maps the owner to a player slot and switches the entity to
 * that player.
 */
using UnityEngine;
using Warzone.System;

public class EntityControlBehaviour_Conquerable : EntityBehaviourBase<EntityController>
{
    public Triggerable2DColliderRelay ConquerAreaColliderRelay;
    /// <summary>
    /// GainSpeed applies when the status moves away from zero toward the occupant's side, or when
    /// the area is empty while an owner is set. LooseSpeed applies when the status moves back
    /// toward zero from the opposing side, or decays with no owner.
    /// </summary>
    public float GainSpeed;
    public float LooseSpeed;
    public OccupationType CurrentOccupation;

    public override string BehaviourId
    {
        get
        {
            return "Conquerable";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        this.CurrentOccupation = OccupationType.NoOne;

        this.Model.IsConquerable = true;
        this.Model.OnCurrentConquerOwnerChanged += this.HandleCurrentConquerOwnerChanged;
    }

    private void HandleCurrentConquerOwnerChanged(OwnerType newOwner)
    {
        PlayerSlot newPlayerSlot = this.MapOwnerTypeToPlayerSlot(newOwner);
        this.Model.SwitchPlayer(newPlayerSlot);
    }

    /// <summary>
    /// LocalPlayer maps to the game manager's player faction and OtherPlayer to that faction's
    /// enemy slot. Without a GameManager instance, Player1 and Player2 are used. Any other
    /// OwnerType throws.
    /// </summary>
    private PlayerSlot MapOwnerTypeToPlayerSlot(OwnerType ownerType)
    {
        switch(ownerType)
        {
            case OwnerType.NoOne:
                return PlayerSlot.Neutral;
            case OwnerType.LocalPlayer:
                PlayerSlot mapFirstPlayerTo = PlayerSlot.Player1;

                if(GameManager.Instance != null)
                {
                    mapFirstPlayerTo = GameManager.Instance.PlayerFaction;
                }

                return mapFirstPlayerTo;
            case OwnerType.OtherPlayer:
                PlayerSlot mapSecondPlayerTo = PlayerSlot.Player2;

                if (GameManager.Instance != null)
                {
                    mapSecondPlayerTo = Player.GetEnemySlotForSlot(GameManager.Instance.PlayerFaction);
                }

                return mapSecondPlayerTo;
            default:
                throw new System.Exception("Missing mapping for OwnerType: " + ownerType);
        }
    }

    protected override void UpdateBehaviour()
    {
        this.UpdateCurrentOccupation();
        this.UpdateConquerStatus();
        this.UpdateController(this.Model.ConquerStatus);
    }

    /// <summary>
    /// Any entity not in the local slot, neutral ones included, counts as the other player. Units
    /// of one side give that side's occupation, units of both sides give Both, and an empty area
    /// gives NoOne.
    /// </summary>
    private void UpdateCurrentOccupation()
    {
        OccupationType newOccupation = OccupationType.NoOne;

        foreach(Entity entity in this.ConquerAreaColliderRelay.EntitiesInCollider)
        {
            OwnerType entityOwner = OwnerType.NoOne;

            PlayerSlot localSlot = PlayerSlot.Player1;

            if(GameManager.Instance != null)
            {
                localSlot = GameManager.Instance.PlayerFaction;
            }

            if (entity.Model.PlayerSlotBelongingTo == localSlot)
            {
                entityOwner = OwnerType.LocalPlayer;
            }
            else
            {
                entityOwner = OwnerType.OtherPlayer; 
            }

            switch(entityOwner)
            {
                case OwnerType.LocalPlayer:
                    if(newOccupation == OccupationType.NoOne)
                    {
                        newOccupation = OccupationType.LocalPlayer;
                    }
                    else if(newOccupation == OccupationType.OtherPlayer)
                    {
                        newOccupation = OccupationType.Both;
                    }
    
                    break;
               case OwnerType.OtherPlayer:
                    if (newOccupation == OccupationType.NoOne)
                    {
                        newOccupation = OccupationType.OtherPlayer;
                    }
                    else if (newOccupation == OccupationType.LocalPlayer)
                    {
                        newOccupation = OccupationType.Both;
                    }

                    break;

            }
        }

        this.CurrentOccupation = newOccupation;
    }

    private void UpdateConquerStatus()
    {
        float change = 0;
        switch(this.CurrentOccupation)
        {
            case OccupationType.NoOne:
                if (this.Model.CurrentConquerOwner == OwnerType.NoOne)
                {
                    // With no occupant and no owner the status decays toward zero. Example: at
                    // status 0.3 with LooseSpeed 2 and deltaTime 0.1, change is -0.2. At status
                    // 0.1 that step would be larger than the status, so change becomes -0.1 and
                    // cancels it exactly. At 0, Mathf.Sign returns 1, but the clamp makes change
                    // 0.
                    change = Mathf.Sign(this.Model.ConquerStatus) * -1 * Time.deltaTime * this.LooseSpeed;

                    if (Mathf.Abs(this.Model.ConquerStatus) <= Mathf.Abs(change))
                    {
                        change = -this.Model.ConquerStatus;
                    }
                }
                else
                {
                    // With an owner but no units in the area, the status moves by the owner enum's
                    // integer value times GainSpeed per second.
                    change = (int)this.Model.CurrentConquerOwner * Time.deltaTime * this.GainSpeed;
                }
                
                break;
            // A contested area leaves the status unchanged.
            case OccupationType.Both:
                break;
            case OccupationType.LocalPlayer:
                change = 1 * Time.deltaTime;

                if(this.Model.ConquerStatus < 0)
                {
                    change *= this.LooseSpeed;
                }
                else
                {
                    change *= this.GainSpeed;
                }
                break;
            case OccupationType.OtherPlayer:
                change = -1 * Time.deltaTime;

                if (this.Model.ConquerStatus > 0)
                {
                    change *= this.LooseSpeed;
                }
                else
                {
                    change *= this.GainSpeed;
                }
                break;
        }


        this.Model.AdjustConquerStatus(change);
    }

    /// <summary>
    /// A status of exactly 0, or one on the opposite side of the current owner, clears ownership.
    /// Ownership is granted only at exactly 1 or -1, and any other value keeps the current owner.
    /// </summary>
    private void UpdateController(float conquerFill)
    {
        if (conquerFill == 0)
        {
            Model.CurrentConquerOwner = OwnerType.NoOne;
        }
        else if (conquerFill > 0 && this.Model.CurrentConquerOwner == OwnerType.OtherPlayer)
        {
            Model.CurrentConquerOwner = OwnerType.NoOne;
        }
        else if (conquerFill < 0 && this.Model.CurrentConquerOwner == OwnerType.LocalPlayer)
        {
            Model.CurrentConquerOwner = OwnerType.NoOne;
        }
        else if (conquerFill == 1)
        {
            Model.CurrentConquerOwner = OwnerType.LocalPlayer;
        }
        else if (conquerFill == -1)
        {
            Model.CurrentConquerOwner = OwnerType.OtherPlayer;
        }
    }

    protected override void OnDestroyBehaviour()
    {
        this.Model.OnCurrentConquerOwnerChanged -= this.HandleCurrentConquerOwnerChanged;
    }
}
