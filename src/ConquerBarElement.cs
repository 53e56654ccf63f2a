using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Capture bar above a conquerable building. The model's ConquerStatus runs from -1 (taken by the
/// other player) to 1 (taken by the local player); the local fill shows the positive part and the
/// enemy fill the negative part. The bar goes away when its building is removed (not when a switch of owner
/// leaves it destroyed for a while).
/// </summary>
public class ConquerBarElement : EntityFollowingUIElement
{
    [SerializeField]
    private Image localPlayerFill;
    [SerializeField]
    private Image otherPlayerFill;

    private Entity ObservedEntity;

    public void Setup(Entity entity)
    {
        ObservedEntity = entity;
        SetupFollowedEntity(entity);

        entity.Model.OnConquerStatusChanged += HandleConquerStatusChanged;
        entity.Model.OnRemove += HandleEntityDestroyed;

        HandleConquerStatusChanged(entity.Model.ConquerStatus);
        UpdateUIElementPosition();
    }

    private void HandleConquerStatusChanged(float conquerStatus)
    {
        if (localPlayerFill != null)
        {
            localPlayerFill.fillAmount = Mathf.Clamp01(conquerStatus);
        }
        if (otherPlayerFill != null)
        {
            otherPlayerFill.fillAmount = Mathf.Clamp01(-conquerStatus);
        }
    }

    private void HandleEntityDestroyed(Entity entity)
    {
        Destroy(gameObject);
    }

    private void LateUpdate()
    {
        if (ObservedEntity != null)
        {
            UpdateUIElementPosition();
        }
    }

    private void OnDestroy()
    {
        if (ObservedEntity != null)
        {
            ObservedEntity.Model.OnConquerStatusChanged -= HandleConquerStatusChanged;
            ObservedEntity.Model.OnRemove -= HandleEntityDestroyed;
        }
    }
}
