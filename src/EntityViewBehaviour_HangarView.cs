/*
 * On drop, asks IngameUI to create a hangar UI element for this entity. IngameUI.Instance must
 * exist at that moment.
 */
using UnityEngine;

public class EntityViewBehaviour_HangarView : EntityBehaviourBase<EntityView>
{
    public override string BehaviourId
    {
        get { return "HangarView"; }
    }



    protected override void HandleEntityDropped()
    {
        IngameUI.Instance.CreateHangarUIElement(Model.OwnEntity);
    }
}
