// Stand-in for TrueSync's TSTransform2D: a fixed-point 2D position and rotation (degrees around z)
// that writes each change through to the Unity Transform; part of the TrueSync stand-in.
using UnityEngine;

namespace TrueSync
{
    public class TSTransform2D : MonoBehaviour
    {
        private bool _initialized;
        private TSVector2 _position;
        private FP _rotation;

        /// <summary>Starts from the Unity Transform's position and z angle on first use.</summary>
        private void Init()
        {
            if (_initialized) return;
            _initialized = true;
            Vector3 p = transform.position;
            _position = new TSVector2(p.x, p.y);
            _rotation = transform.eulerAngles.z;
        }

        public TSVector2 position
        {
            get { Init(); return _position; }
            set
            {
                Init();
                _position = value;
                transform.position = new Vector3(value.x.AsFloat(), value.y.AsFloat(), transform.position.z);
            }
        }

        public FP rotation
        {
            get { Init(); return _rotation; }
            set
            {
                Init();
                _rotation = value;
                transform.rotation = Quaternion.Euler(0f, 0f, value.AsFloat());
            }
        }

        /// <summary>Moves by a world-space offset.</summary>
        public void Translate(TSVector2 translation)
        {
            position = position + translation;
        }

        public void Rotate(FP angle)
        {
            rotation = rotation + angle;
        }
    }
}
