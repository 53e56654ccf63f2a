// Stand-in for TrueSync's 2D colliders: circle shapes in fixed point whose overlaps the TrueSync
// stand-in's manager checks on each synced tick to send the trigger callbacks.
using UnityEngine;

namespace TrueSync
{
    public class TSCollider2D : MonoBehaviour
    {
        public bool isTrigger;

        private TSTransform2D _tsTransform;

        public TSTransform2D tsTransform
        {
            get
            {
                if (_tsTransform == null)
                {
                    _tsTransform = GetComponent<TSTransform2D>();
                    if (_tsTransform == null)
                    {
                        _tsTransform = gameObject.AddComponent<TSTransform2D>();
                    }
                }
                return _tsTransform;
            }
        }

        /// <summary>Whether the two shapes touch; only circles exist, so other shapes never do.</summary>
        internal virtual bool Overlaps(TSCollider2D other) { return false; }
    }

    public class TSCircleCollider2D : TSCollider2D
    {
        public FP radius = FP.One / 2;

        internal override bool Overlaps(TSCollider2D other)
        {
            var circle = other as TSCircleCollider2D;
            if (circle == null) return false;
            FP reach = radius + circle.radius;
            return (tsTransform.position - circle.tsTransform.position).sqrMagnitude <= reach * reach;
        }
    }
}
