/*
 * Base for UI scripts, giving them their RectTransform and the nearest Canvas on this object or
 * its parents, looked up on each access.
 */
using UnityEngine;

public class UIMonoBehaviour : MonoBehaviour {

    protected RectTransform RectTransform
    {
        get { return transform as RectTransform; }
    }

    protected Canvas ParentCanvas
    {
        get { return gameObject.GetComponentInParent<Canvas>(); }
    }
}
