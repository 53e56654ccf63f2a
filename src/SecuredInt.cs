using System;

/// <summary>
/// An int that is kept XOR-masked with a key of its own, so the plain value is not in memory.
/// Converts to and from int implicitly.
/// </summary>
[Serializable]
public struct SecuredInt : IEquatable<SecuredInt>
{
    private static readonly Random KeySource = new Random();

    private int key;
    private int maskedValue;

    public SecuredInt(int value)
    {
        lock (KeySource)
        {
            key = KeySource.Next(int.MinValue, int.MaxValue);
        }
        maskedValue = value ^ key;
    }

    public static implicit operator SecuredInt(int value)
    {
        return new SecuredInt(value);
    }

    public static implicit operator int(SecuredInt value)
    {
        return value.maskedValue ^ value.key;
    }

    public bool Equals(SecuredInt other)
    {
        return (int)this == (int)other;
    }

    public override bool Equals(object obj)
    {
        return obj is SecuredInt && Equals((SecuredInt)obj);
    }

    public override int GetHashCode()
    {
        return ((int)this).GetHashCode();
    }

    public override string ToString()
    {
        return ((int)this).ToString();
    }
}
