// Stand-in for TrueSync's TSVector and TSVector2: vectors of fixed-point FP components, part of the
// TrueSync stand-in that runs the lockstep loop locally.
using System;
using UnityEngine;

namespace TrueSync
{
    [Serializable]
    public struct TSVector
    {
        public FP x;
        public FP y;
        public FP z;

        public TSVector(FP x, FP y, FP z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 ToVector() { return new Vector3(x.AsFloat(), y.AsFloat(), z.AsFloat()); }
    }

    [Serializable]
    public struct TSVector2
    {
        public FP x;
        public FP y;

        public TSVector2(FP x, FP y)
        {
            this.x = x;
            this.y = y;
        }

        public FP sqrMagnitude { get { return x * x + y * y; } }

        public static TSVector2 operator +(TSVector2 a, TSVector2 b) { return new TSVector2(a.x + b.x, a.y + b.y); }
        public static TSVector2 operator -(TSVector2 a, TSVector2 b) { return new TSVector2(a.x - b.x, a.y - b.y); }
        public static TSVector2 operator *(TSVector2 v, FP f) { return new TSVector2(v.x * f, v.y * f); }

        public Vector2 ToVector() { return new Vector2(x.AsFloat(), y.AsFloat()); }
    }

    public static class TSVectorExtensions
    {
        public static TSVector ToTSVector(this Vector3 v) { return new TSVector(v.x, v.y, v.z); }
    }
}
