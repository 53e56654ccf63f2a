// Stand-in for TrueSync's FP: a deterministic fixed-point number (Q32.32 on a long), part of the
// TrueSync stand-in that runs the lockstep loop locally.
using System;

namespace TrueSync
{
    [Serializable]
    public struct FP : IEquatable<FP>
    {
        private const int FractionalBits = 32;
        private const long OneRaw = 1L << FractionalBits;

        private long _serializedValue;

        public static readonly FP One = new FP(OneRaw);
        public static readonly FP MaxValue = new FP(long.MaxValue);
        public static readonly FP MinValue = new FP(long.MinValue);

        private FP(long raw)
        {
            _serializedValue = raw;
        }

        public static implicit operator FP(int value) { return new FP((long)value << FractionalBits); }
        public static implicit operator FP(long value) { return new FP(value << FractionalBits); }
        public static implicit operator FP(float value) { return FromDouble(value); }
        public static implicit operator FP(double value) { return FromDouble(value); }

        public static explicit operator float(FP value) { return (float)value.AsDouble(); }
        public static explicit operator double(FP value) { return value.AsDouble(); }
        /// <summary>The integer part, rounded towards minus infinity.</summary>
        public static explicit operator int(FP value) { return (int)(value._serializedValue >> FractionalBits); }
        public static explicit operator long(FP value) { return value._serializedValue >> FractionalBits; }

        private static FP FromDouble(double value)
        {
            if (double.IsNaN(value)) throw new ArgumentException("NaN has no fixed-point value.");
            double raw = Math.Round(value * OneRaw);
            if (raw >= long.MaxValue) return MaxValue;
            if (raw <= long.MinValue) return MinValue;
            return new FP((long)raw);
        }

        public float AsFloat() { return (float)this; }
        private double AsDouble() { return (double)_serializedValue / OneRaw; }

        public static FP operator +(FP a, FP b) { return new FP(a._serializedValue + b._serializedValue); }
        public static FP operator -(FP a, FP b) { return new FP(a._serializedValue - b._serializedValue); }
        public static FP operator -(FP a) { return new FP(-a._serializedValue); }
        public static FP operator *(FP a, FP b) { return new FP(Saturate(((Int128)a._serializedValue * b._serializedValue) >> FractionalBits)); }
        public static FP operator /(FP a, FP b)
        {
            if (b._serializedValue == 0) throw new DivideByZeroException();
            return new FP(Saturate(((Int128)a._serializedValue << FractionalBits) / b._serializedValue));
        }
        public static FP operator %(FP a, FP b) { return new FP(a._serializedValue % b._serializedValue); }

        private static long Saturate(Int128 raw)
        {
            if (raw > long.MaxValue) return long.MaxValue;
            if (raw < long.MinValue) return long.MinValue;
            return (long)raw;
        }

        public static bool operator ==(FP a, FP b) { return a._serializedValue == b._serializedValue; }
        public static bool operator !=(FP a, FP b) { return a._serializedValue != b._serializedValue; }
        public static bool operator <(FP a, FP b) { return a._serializedValue < b._serializedValue; }
        public static bool operator >(FP a, FP b) { return a._serializedValue > b._serializedValue; }
        public static bool operator <=(FP a, FP b) { return a._serializedValue <= b._serializedValue; }
        public static bool operator >=(FP a, FP b) { return a._serializedValue >= b._serializedValue; }

        public bool Equals(FP other) { return _serializedValue == other._serializedValue; }
        public override bool Equals(object obj) { return obj is FP && Equals((FP)obj); }
        public override int GetHashCode() { return _serializedValue.GetHashCode(); }
        public override string ToString() { return AsFloat().ToString(); }
    }
}
