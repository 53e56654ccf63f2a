using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the hangar slots above an entity that carries minions.
/// </summary>
public class HangarUIElement : MonoBehaviour
{
  private const int MaxHangarElements = 6;

  public List<GameObject> HangarEmptyElements;

  public Animator HangarSlotAnimator;
  public Vector2 Offset;

  private UIElementToWorldPosMapper WorldPosMapper;
  private Entity TargetEntity;

  public void Setup(Entity targetEntity)
  {
    TargetEntity = targetEntity;
    for (int i = 0; i < MaxHangarElements; i++)
    {
      // Slots past MaxMinions are hidden; a MaxMinions above 6 still shows at most 6.
      bool activationState = i < targetEntity.Model.EntityConfig.MaxMinions;
      HangarEmptyElements[i].SetActive(activationState);
    }

    HangarSlotAnimator.SetInteger("FilledSlots", targetEntity.Model.MinionsInHangar);

    targetEntity.Model.OnMinionsInHangarChanged += HandleMinionAmountChanged;

    /// Shifts Hanger Drones to center because they are always spawned to the right 
    /// screen boundery. If Max minons == 4 nothing is shifted.

    //shift by 7 units for the amount of empty drone cells that are created
    var shiftAmount = (4 - targetEntity.Model.EntityConfig.MaxMinions) * 7;

    Offset.x += shiftAmount;

    WorldPosMapper = new UIElementToWorldPosMapper();
    WorldPosMapper.Setup(TargetEntity.gameObject, this.gameObject, Camera.main, Offset);

    // Runs once at setup so the fill matches the hangar before any change event arrives.
    HandleMinionAmountChanged(targetEntity.Model.MinionsInHangar); ;

    targetEntity.Model.OnDestroyed += HandleEntityDestroyed;
  }

  private void HandleEntityDestroyed(Entity entity)
  {
    // Unsubscribing before destroying stops the model from holding a handler on a destroyed
    // object.
    entity.Model.OnDestroyed -= HandleEntityDestroyed;

    DestroyHangerElement();
  }

  public void DestroyHangerElement()
  {
    Destroy(this.gameObject);
  }

  private void HandleMinionAmountChanged(int newAmount)
  {
    HangarSlotAnimator.SetInteger("FilledSlots", TargetEntity.Model.MinionsInHangar);
  }

  void Update()
  {
    WorldPosMapper.UpdatePosition();
  }
}
