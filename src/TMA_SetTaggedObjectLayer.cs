/*
 * Moves every tagged object inside the entities in play to a named layer, and can skip entities
 * that belong to Player1.
 */
using System.Collections.Generic;
using UnityEngine;

public class TMA_SetTaggedObjectLayer : TutorialMatchActionBase
{
    public string Tag_s { get; set; }
    public string LayerId_s { get; set; }
    public bool OnlyUseEnemyGOs_b { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        // Elements 0 to 2 are the tag, the layer name and the enemy-only flag.
        Tag_s = mapping.GetStringAt(0);
        LayerId_s = mapping.GetStringAt(1);
        OnlyUseEnemyGOs_b = mapping.GetBoolAt(2);
    }

    public override void Activate()
    {
        base.Activate();

        List<GameObject> goWithTag = new List<GameObject>();

        // All matching objects are collected before any layer is changed.
        foreach (Entity entity in Level.Instance.EntitiesInPlay)
        {
            if (OnlyUseEnemyGOs_b && entity.Model.PlayerSlotBelongingTo == PlayerSlot.Player1)
            {
                continue;
            }

            List<GameObject> gosWith = GetObjectsWithTagInChildren(entity.gameObject);

            gosWith.ForEach(x => goWithTag.Add(x));
        }

        foreach(GameObject go in goWithTag)
        {
            // The layer name is converted to its index for each object.
            go.layer = LayerMask.NameToLayer(LayerId_s);
        }

        MarkActionAsFinished();
    }

    /// <summary>
    /// Walks the hierarchy depth first and adds tagged children before the object itself, so the
    /// given object comes last in its own result.
    /// </summary>
    public List<GameObject> GetObjectsWithTagInChildren(GameObject go)
	{
        List<GameObject> result = new List<GameObject>();

		foreach (Transform child in go.transform)
		{
            List<GameObject> gosWith = GetObjectsWithTagInChildren(child.gameObject);

            gosWith.ForEach(x => result.Add(x));
		}

        if (go.tag == Tag_s)
        {
            result.Add(go);
        }

		return result;
	}
}
