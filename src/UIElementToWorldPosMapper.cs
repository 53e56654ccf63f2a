/*
 * Places a UI element over a world object by projecting the object's position through a camera and
 * scaling the viewport result to the parent rect; Setup must run before UpdatePosition.
 */
using UnityEngine;

public class UIElementToWorldPosMapper
{
    public GameObject GameObjectToFollow;
    public Vector2 Offset;
    public Vector3 UnitOffset;
    private RectTransform ThisRectTrans;
    private RectTransform ParentRectTrans;
    private Camera ReferenceCamera;

    public void Setup(GameObject gameObjectToFollow, GameObject uiElement, Camera refCamera,Vector2 offset)
    {
        GameObjectToFollow = gameObjectToFollow;
        Offset = offset;
        ReferenceCamera = refCamera;
        ParentRectTrans = uiElement.transform.parent as RectTransform;
        ThisRectTrans = uiElement.transform as RectTransform;
    }

    public void UpdatePosition()
    {
        // The transform is in world space
        Vector2 ViewportPosition = (Vector2)ReferenceCamera.WorldToViewportPoint(GameObjectToFollow.transform.position + UnitOffset);

        // Example: viewport (0.5, 0.25) in an 800 by 600 parent gives (400, 150), and an Offset of
        // (10, 0) makes it (410, 150).
        Vector2 proportionalPosition = new Vector2(ViewportPosition.x * ParentRectTrans.rect.width, ViewportPosition.y * ParentRectTrans.rect.height);
        proportionalPosition += Offset;
        // Assign the pixel based position of the world object
        ThisRectTrans.anchoredPosition = proportionalPosition;
    }
}
