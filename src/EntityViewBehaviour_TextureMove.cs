/*
 * Scrolls the main texture offset of one material on a renderer every update while MoveTexture is
 * on. The flag is set at setup for Always, follows the Moving action state for OnEntityMove, and
 * is turned on by every player-side switch unless the new side is Neutral.
 */
using UnityEngine;

public class EntityViewBehaviour_TextureMove : EntityBehaviourBase<EntityView>
{
	#region fields
	public MoveTextureCondition MoveCondition;
	public Renderer TargetRenderer;
	public int MaterialIndex;
	public float Speed;

	[Range(-1f, 1f)]
	public float OffsetX;
	[Range(-1f, 1f)]
	public float OffsetY;

	/// <summary>
	/// Gates UpdateTexturePos; every handler in this behaviour writes to it.
	/// </summary>
	private bool MoveTexture;
	#endregion

	#region properties

	public override string BehaviourId { get { return "MoveTexture"; } }
	#endregion

	#region methods

	protected override void Setup(EntityModel model, EntityView behaviourHandler) {
		base.Setup(model, behaviourHandler);

		Model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
		MoveTexture = false;
		if (MoveCondition == MoveTextureCondition.Always) {
			MoveTexture = true;
		}
		Model.OnCurrentActionStateChanged += HandleActionStateChanged;
	}

	void HandleActionStateChanged (EntityActionState newState) {
		if (newState == EntityActionState.Moving) {
			if (MoveCondition == MoveTextureCondition.OnEntityMove) {
				MoveTexture = true;
			}
		} else {
			if (MoveCondition == MoveTextureCondition.OnEntityMove) {
				MoveTexture = false;
			}
		}
	}
	protected override void UpdateBehaviour () {
		if (MoveTexture) {
			UpdateTexturePos();
		}
	}
	void UpdateTexturePos () {
		// The offset is scaled by frame time. For example, OffsetX 0.5, Speed 2 and deltaTime 0.02
		// shift x by 0.02 on that frame.
		float offsetX = OffsetX * Time.deltaTime * Speed;
		float offsetY = OffsetY * Time.deltaTime * Speed;

		// The read and the write both go through the same material index, so the offset
		// accumulates frame by frame on that slot.
		Vector2 textureOffset = TargetRenderer.materials[MaterialIndex].GetTextureOffset("_MainTex");
		Vector2 newOffset = new Vector2 (textureOffset.x + offsetX, textureOffset.y + offsetY);
		TargetRenderer.materials[MaterialIndex].SetTextureOffset("_MainTex", newOffset);
	}

	void HandlePlayerSideSwitched () {
		MoveTexture = true;
		// A side switch turns scrolling on regardless of MoveCondition, so even an OnEntityMove
		// unit scrolls while standing until its next action-state change.
		if (Model.PlayerSlotBelongingTo == PlayerSlot.Neutral) {
			MoveTexture = false;
		}
	}
	#endregion

	#region event handling

	/// <summary>
	/// Only the side-switch handler is removed here; the action-state handler stays attached.
	/// </summary>
	protected override void HandleUnitDesroyed (Entity obj) {
		Model.OnSwitchPlayerSide -= HandlePlayerSideSwitched;
	}
	#endregion
}
