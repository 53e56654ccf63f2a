// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the UI components.
// A layout controller asks for a layout pass when it is enabled or disabled.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { MarkLayout(); }
        protected virtual void OnDisable() { MarkLayout(); }

        public virtual bool IsActive() { return isActiveAndEnabled; }

        private void MarkLayout()
        {
            var rt = transform as RectTransform;
            if (this is ILayoutController && rt != null) LayoutRebuilder.MarkLayoutForRebuild(rt);
        }
    }
}
