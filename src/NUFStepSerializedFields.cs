using System;
using System.Collections.Generic;

/// <summary>
/// The serialized parameters of a tutorial match action. Each element holds a number in Float
/// (ints and bools too: nonzero is true) or a text in String.
/// </summary>
[Serializable]
public class NUFStepSerializedFields
{
    [Serializable]
    public class Element
    {
        public float Float;
        public string String;
    }

    public List<Element> Elements = new List<Element>();

    public int GetIntAt(int index)
    {
        return (int)Elements[index].Float;
    }

    public bool GetBoolAt(int index)
    {
        return Elements[index].Float != 0f;
    }

    public string GetStringAt(int index)
    {
        return Elements[index].String;
    }
}
