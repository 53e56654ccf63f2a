/*
 * Drives a game entity from its EntityModel. Initialize runs Setup, which attaches behaviours,
 * picks a material, flips player-two sprites and raises a single-player enemy base's health, and
 * then subscribes to damage-over-time ticks. Each frame, Update passes control to the behaviours.
 * DoT ticks and behaviour hits both reach the model through ReceiveWeaponEffect, and OnDestroy
 * removes the tick subscription.
 */
using UnityEngine;

public class EntityController : ModularBehaviour<EntityController>
{
    const string LOG_TAG = "EntityController";

    [SerializeField]
    public EntityModel Model;

    public virtual void Initialize()
    {
        Setup();
        ConnectEvents();
    }

    protected virtual void Setup()
    {
        //setup behaviours
        SetupBehaviours(Model, this);

        //then, decide material for Entity (can be overdone in Behaviours)
        UpdateMaterial();

        //make sure to rotate to correct sprite direction if player 2
        if (Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
        {
            if (Model.RotateForEnemy)
            {
                // A 180-degree turn about the forward axis makes the sprite face the opposite way.
                Model.OwnEntity.transform.Rotate(Vector3.forward, 180f);
            }
        }

        //If we are ghost and have a shadow, turn it off
        if (Model.IsGhost && Model.Shadow != null)
        {
            Model.Shadow.SetActive(false);
        }

        if (Model.EntityConfig.EntityType == EntityType.Base && GameManager.IsSinglePlayer && Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
        {
            var healthFactor = GameManager.Instance.CurrentMatchConfig.EnemyBaseBuildingHPFactor;
            var newHealthMetrics = StatModDefinition.GetPermamentModWithName("MaxHealth", healthFactor, StatModInfluenceType.Multiplicative);
            Model.AddStatMod(newHealthMetrics, OriginDefinition.GetStandardUndefinedOrigin());
            // Health is refilled to the raised maximum so the base starts full; for example, a
            // factor of 2 on a max of 100 gives 200 of 200.
            Model.CurrentHealth = Model.MaxHealth;
        }
    }

    void UpdateMaterial()
    {
        if (Model.IsGhost)
        {
            Model.SetupMaterialForTargetSlot(MaterialTarget.Ghost);
        }
        else
        {
            Model.SetupMaterialForCurrentPlayerSlot();
        }
    }

    protected virtual void ConnectEvents()
    {
        Model.OnDoTTicked += HandleDoT;
    }

    void HandleDoT(WeaponEffect damage, OriginDefinition origin)
    {
        // The origin's entity becomes the source, so ticks pass the same game-over and destroyed
        // checks as direct hits.
        ReceiveWeaponEffect(damage, origin.OriginBehaviourEntity);
    }

    protected virtual void DisconnectEvents()
    {
        Model.OnDoTTicked -= HandleDoT;
    }

    public void Update()
    {
        UpdateController();
    }

    public virtual void UpdateController()
    {
        UpdateBehaviours();
    }

    //sent from proprietary behaviours
    public void ReceiveWeaponEffect(WeaponEffect effect, Entity sourceEntity)
    {
        var isGameOver = Level.Instance != null && Level.Instance.CurrentGameState == GameState.Over;
        var isEntityDestroyed = Model.IsDestroyed;
        // Effects that arrive after game over, or after this entity is destroyed, are dropped
        // before reaching the model.
        if (isGameOver || isEntityDestroyed)
        {
            return;
        }

        Model.ApplyWeaponEffect(effect, sourceEntity);
    }

    void Kill()
    {
        Model.Kill();
    }

    public void OnDestroy()
    {
        // Unsubscribing here keeps the model from calling this handler once the controller is
        // gone.
        DisconnectEvents();
    }
}
