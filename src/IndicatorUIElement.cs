/*
 * Shows an animated indicator that follows either a world entity, through a
 * UIElementToWorldPosMapper, or a fixed UI RectTransform. One Setup overload must run before the
 * first Update, because Update reads whichever target Setup stored.
 */
using UnityEngine;

public class IndicatorUIElement : MonoBehaviour 
{
    public Animator MainAnimator;

    UIElementToWorldPosMapper PositionMapper;
    RectTransform FollowedRectTrans;
    Entity IndicatedEntity;

    public void Setup(Entity entityToIndicate)
    {
        PositionMapper = new UIElementToWorldPosMapper();
        PositionMapper.Setup(entityToIndicate.gameObject, gameObject, Camera.main, Vector2.zero);
        
        MainAnimator.SetTrigger("Play");

        IndicatedEntity = entityToIndicate;
        // Once the entity's model is destroyed, the indicator removes itself. Remove also
        // unsubscribes, so the entity no longer holds a handler for this indicator.
        entityToIndicate.Model.OnDestroyed += HandleTargetEntityDestroyed;
    }

    public void Setup(RectTransform uiPos)
    {
        FollowedRectTrans = uiPos;
        MainAnimator.SetTrigger("Play");
    }



    void HandleTargetEntityDestroyed(Entity indicatedEntity)
    {
        indicatedEntity.Model.OnDestroyed -= HandleTargetEntityDestroyed;
        Remove();
    }

    public void Remove()
    {
        if (IndicatedEntity != null)
        {
            IndicatedEntity.Model.OnDestroyed -= HandleTargetEntityDestroyed;
            IndicatedEntity = null;
        }
        Destroy(gameObject);
    }

    void Update()
    {
        // Entity targets are repositioned by the mapper each frame; otherwise the indicator copies
        // the RectTransform's position.
        if (PositionMapper != null)
        {
            PositionMapper.UpdatePosition();
        }
        else
        {
            transform.position = FollowedRectTrans.position;
        }
    }
}
