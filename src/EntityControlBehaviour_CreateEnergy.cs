/*
 * Gives the owning entity's player one energy point every EnergyGenerationSpeed seconds, starting
 * when the entity is dropped. Setup resolves the player from the owner's slot, while a neutral
 * entity only logs an error and gets no target player.
 */
using UnityEngine;

public class EntityControlBehaviour_CreateEnergy : EntityBehaviourBase<EntityController>
{
    Player TargetPlayer;
    float TimeSinceLastEngeryGenerated;
    bool GenerateEnergy;

    float EnergyGenerationSpeed = 0.5f;

    public override string BehaviourId
    {
        get
        {
            return "CreateEnergy";
        }
    }

    protected override void Setup(EntityModel model, EntityController controller)
    {
        base.Setup(model, controller);

        if (Model.PlayerSlotBelongingTo != PlayerSlot.Neutral)
        {
            TargetPlayer = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
        }
        else
        {
            Debug.LogError("CreateEnegery: Behaviour not allowed on neutral entity!");
        }
    }

    protected override void UpdateBehaviour() 
    {
        if(!GenerateEnergy)
        {
            return;
        }

        TimeSinceLastEngeryGenerated += Time.deltaTime;

        // Subtracting the interval keeps the remainder. For example, 0.48 plus a 0.05 frame
        // reaches 0.53, grants one point and leaves 0.03. At most one point is granted per update,
        // even after a long frame.
        if(TimeSinceLastEngeryGenerated >= EnergyGenerationSpeed)
        {
            TimeSinceLastEngeryGenerated -= EnergyGenerationSpeed;
            GiveEnergyToPlayer();
        }
    }

    private void GiveEnergyToPlayer()
    {
        TargetPlayer.AdjustEnergyPoints(1f);
    }

    protected override void OnDestroyBehaviour() 
    {
        
    }

    protected override void HandleEntityDropped() 
    {
        TimeSinceLastEngeryGenerated = 0;
        GenerateEnergy = true;
    }

    protected override void HandleEntityDeployed() 
    {
        
    }
}
