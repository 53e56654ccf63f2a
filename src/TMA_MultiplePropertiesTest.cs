/*
 * Reads one value of each kind straight from the raw step elements.
 */
using UnityEngine;

public class TMA_MultiplePropertiesTest : TutorialMatchActionBase
{
    public float TestFloat { get; set; }
    public int TestInt { get; set; }
    public bool TestBool { get; set; }
    public string TestString { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        TestFloat = mapping.Elements[0].Float;
        // The int is truncated from the float, so 2.7 gives 2, and the bool is true for any
        // non-zero float.
        TestInt = (int)mapping.Elements[1].Float;
        TestBool = (mapping.Elements[2].Float == 0) ? false : true;
        TestString = mapping.Elements[3].String;
    }
}
