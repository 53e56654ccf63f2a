using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for all UI elements that should be placed above an entity.
/// </summary>
public class EntityFollowingUIElement : MonoBehaviour
{
  public Vector2 Offset;
  private Entity TargetEntity;

  protected UIElementToWorldPosMapper WorldPosMapper;

  protected virtual void SetupFollowedEntity(Entity targetEntity)
  {
    TargetEntity = targetEntity;

    WorldPosMapper = new UIElementToWorldPosMapper();
    // Needs TargetEntity alive and Camera.main set; Offset is passed here and again on every
    // update.
    WorldPosMapper.Setup(TargetEntity.gameObject, this.gameObject, Camera.main, Offset);
  }

  protected void UpdateUIElementPosition()
  {
    // Offset is copied on every update so changes made in the inspector at runtime take effect.
    WorldPosMapper.Offset = Offset;
    WorldPosMapper.UpdatePosition();
  }
}
