/*
 * Acts as a layout self-controller that sizes its RectTransform along one chosen axis to its
 * preferred layout size, never below MinSize, and also runs in edit mode. The layout system calls
 * SetLayoutHorizontal and SetLayoutVertical, and each acts only when the chosen axis matches it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class RectSizeFitter : UIBehaviour, ILayoutSelfController
{
	public ControlledAxis ControlledAxis;
	public float MinSize;

	#region ILayoutSelfController implementation

	public void SetLayoutHorizontal()
	{
		if(ControlledAxis == ControlledAxis.Neither)
			return; 

		RectTransform.Axis relevantAxis = GetRectTransAxisForControlledAxis(ControlledAxis);
		if(relevantAxis == RectTransform.Axis.Horizontal)
		{
			UpdateSizeForAxis(RectTransform.Axis.Horizontal);
		}
	}

	public void SetLayoutVertical()
	{
		if(ControlledAxis == ControlledAxis.Neither)
			return; 

		RectTransform.Axis relevantAxis = GetRectTransAxisForControlledAxis(ControlledAxis);
		if(relevantAxis == RectTransform.Axis.Vertical)
		{
			UpdateSizeForAxis(RectTransform.Axis.Vertical);
		}
	}

	#endregion

	private void UpdateSizeForAxis(RectTransform.Axis axis)
	{
		RectTransform rectTrans = transform as RectTransform;

		float size = LayoutUtility.GetPreferredSize(rectTrans, (int)axis);
		// Example: a preferred size of 40 with MinSize 60 gives 60, while a preferred size of 80
		// stays 80.
		float adjustedSize = Mathf.Max(size, MinSize);

		rectTrans.SetSizeWithCurrentAnchors(axis, adjustedSize);
	}


	private RectTransform.Axis GetRectTransAxisForControlledAxis(ControlledAxis controlledAxis)
	{
		// Subtracts 1 from the numeric value, so a ControlledAxis of 1 becomes Horizontal (0) and
		// 2 becomes Vertical (1).
		int num = (int)controlledAxis;
		return (RectTransform.Axis)(num - 1);
	}
}
