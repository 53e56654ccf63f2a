/*
 * Plays a nuke spell. At setup it moves the launch object to the owner's left silo on the main
 * base, sets the animator tier, scales the indicator to the blast radius and builds an area damage
 * handler aimed at the enemy slot. DealDamage applies the spell's weapon effect around the entity
 * and fires NukeImpactDamage; it is public and nothing shown here calls it. When the animator's
 * AnimatorFinished behaviour reports its state, the entity waits DelayBeforeDestroy seconds and
 * then kills itself.
 */
using System.Collections;
using UnityEngine;
using Warzone.DefinitionStructs.Enums;

public class EntityControlBehaviour_NukeHandler : EntityBehaviourBase<EntityController>
{
    public Animator MainAnimator;
    public int NukeLevel;
    public GameObject LaunchNukeObject;
    public float DelayBeforeDestroy;
    public GameObject Indicator;

    private AreaDamageHandler DamageHandler;

    public override string BehaviourId
    {
        get
        {
            return "NukeHandler";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Player player = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
        Entity mainBase = player.MainBase;
        GameObject spawnLeft = mainBase.Model.GenericData.GetFieldValue<GameObject>("LeftSiloSpawnPos");
        Vector3 siloPos = mainBase.transform.position;
        // A base without a left silo field launches from the base position itself. A base with one
        // launches 1.5 units further along z from the silo.
        if (spawnLeft != null)
        {
            siloPos = spawnLeft.transform.position + new Vector3(0, 0, 1.5f);
        }
        LaunchNukeObject.transform.position = siloPos;

        MainAnimator.SetInteger("tier", NukeLevel);
        MainAnimator.SetBool("lock", true);
        MainAnimator.GetBehaviour<AnimatorFinished>().OnStateEntered += Destroy;

        DamageHandler = new AreaDamageHandler(Model.OwnEntity, null, Model.PlayerSlotBelongingTo, Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo));
        float aoeSize = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;
        Indicator.transform.localScale = new Vector3(aoeSize, aoeSize, aoeSize);
    }

    private void Destroy()
    {
        // Unsubscribes first, so entering the finished state again cannot start a second kill
        // coroutine.
        MainAnimator.GetBehaviour<AnimatorFinished>().OnStateEntered -= Destroy;
        StartCoroutine(Co_WaitBeforeKill());
    }

    private IEnumerator Co_WaitBeforeKill()
    {
        yield return new WaitForSeconds(DelayBeforeDestroy);
        
        Model.Kill();
    }

    public void DealDamage()
    {
        DamageHandler.DamageAllEnemyEntitiesAtLocation(Model.EntityConfig.SpellConfig.WeaponEffectDefinition, Model.OwnEntity.transform.position);
        Model.FireGenericEvent("NukeImpactDamage", null);
    }
}
