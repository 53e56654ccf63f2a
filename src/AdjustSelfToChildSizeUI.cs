/*
 * Each frame, in the editor as well as in play mode, resizes this object's RectTransform to
 * Target's rect size plus Margin, on the axes chosen by SizeAdjustType.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AdjustSelfToChildSizeUI : MonoBehaviour {

	public RectTransform Target;

	public SizeAdjustType SizeAdjustType;

	public Vector2 Margin;

	private void Update()
	{
		// Both sizes are computed every frame even if unused; for example, a Target 200 wide with
		// Margin.x 20 gives a width of 220.
		float height = Target.rect.height + Margin.y;
		float width = Target.rect.width + Margin.x;

		switch (SizeAdjustType)
		{
			case SizeAdjustType.Horizontal:
				RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
				break;
			case SizeAdjustType.Vertical:
			RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
				break;
			case SizeAdjustType.All:
				RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
				RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
				break;
			case SizeAdjustType.None:
			default:
			break;
		}
	}

	/// <summary>
	/// The `as` cast yields null if this object's transform is not a RectTransform.
	/// </summary>
	private RectTransform RectTransform
	{
		get
		{
			return this.transform as RectTransform;
		}
	}

}
