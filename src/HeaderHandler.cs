/*
 * Keeps the header's XP, soft currency and hard currency counters in step with the player profile
 * in GlobalAppData. It also spawns floating icons that travel from a screen position toward the
 * matching counter. Initialise seeds the three counters, each Add method forwards an amount to its
 * counter, and the position overloads also call AddFloatingIcon. SetInteractableState covers or
 * uncovers the header with a blocker object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using GameSparks.Analytics;

public class HeaderHandler : MonoBehaviour {

	// UI 
	//-------------

	[SerializeField]
	XPDisplayHandler xpDisplay;
	[SerializeField]
	StatHandler scDisplay;
	[SerializeField]
	StatHandler hcDisplay;

	[SerializeField]
	FloatingElementHandler floatingElementHandler;

	[SerializeField]
	Transform xpTargetPos;
	[SerializeField]
	Transform hcTargetPos;
	[SerializeField]
	Transform scTargetPos;

	[SerializeField]
	Transform canvas;

	[SerializeField]
	GameObject HeaderBlocker;

	[SerializeField]
	float offset = 2;

	public enum rewardIconType{
		xp = 1, sc = 2 , hc = 3
	}


	#region /// Add Update Functions ///
	public void Initialise() {
		xpDisplay.UpdateXPDisplay (-1f);   // No change so it doesn't update the text
		// The profile total is passed as both arguments here, while the Add methods pass the total
		// and the change.
		scDisplay.AddAmount ((int)GlobalAppData.instance.playerProfile.softCurrency, (int)GlobalAppData.instance.playerProfile.softCurrency);
		hcDisplay.AddAmount ((int)GlobalAppData.instance.playerProfile.hardCurrency, (int)GlobalAppData.instance.playerProfile.hardCurrency);
	}

	public void AddXP(int amount) {
		xpDisplay.AddXP(amount);
	}
	public void AddXP(int amount, Vector2 position) {
		xpDisplay.AddXP(amount);
		// The Vector2 converts implicitly to a Vector3 with z = 0 when passed to AddFloatingIcon.
		AddFloatingIcon (rewardIconType.xp, position, amount);
	}

	public void AddSC(int amount) {
		scDisplay.AddAmount ((int)GlobalAppData.instance.playerProfile.softCurrency, amount);
	}
	public void AddSC(int amount, Vector2 position) {
		scDisplay.AddAmount ((int)GlobalAppData.instance.playerProfile.softCurrency, amount);
		AddFloatingIcon (rewardIconType.sc, position, amount);
	}

	public void AddHC(int amount) {
		hcDisplay.AddAmount ((int)GlobalAppData.instance.playerProfile.hardCurrency, amount);
	}
	public void AddHC(int amount, Vector2 position) {
		hcDisplay.AddAmount ((int)GlobalAppData.instance.playerProfile.hardCurrency, amount);
		AddFloatingIcon (rewardIconType.hc, position, amount);
	}
	#endregion
	public void AddFloatingIcon(rewardIconType rewardType, Vector3 position, int amount){
		string iconId = string.Empty;
		Transform targetPos = null;
		// Cache stuff
		if (rewardType == rewardIconType.xp) {
			iconId = "ui_xp_icon";
			targetPos = xpTargetPos;
		} else if (rewardType == rewardIconType.hc) {
			iconId = "ui_gem_icon";
			targetPos = hcTargetPos;
		} else if (rewardType == rewardIconType.sc) {
			iconId = "ui_coin_icon";
			targetPos = scTargetPos;
		} else {
			Debug.LogError("Wrong Icon ID: " + iconId);
		}

		// The icon count grows by one per unit up to 10, then by the rounded square root of the
		// rest: 5 gives 5 icons, and 35 gives 10 + round(sqrt(25)) = 15. Zero or negative amounts
		// spawn none.
		int frac = (amount <= 10) ? amount : 10 + (int)Mathf.Round( Mathf.Sqrt( amount - 10) );
		for(int i = 0; i < frac; i++ ){
			Vector3 newPos = position;
			FloatingElementHandler newFloater = Instantiate (floatingElementHandler);
			// Each floater is parented under the canvas and jittered by up to offset on x and y,
			// so the icons do not sit on one point.
			newFloater.transform.parent = canvas;
			newPos.x += Random.Range (-offset, offset);
			newPos.y += Random.Range (-offset, offset);
			newFloater.transform.position = newPos;
			// Each floater receives its index and the target counter's world position.
			newFloater.Initialise (iconId, i, targetPos.position);
		}
	}

	public void SetInteractableState(bool newState){
		// The blocker is active when newState is false, so passing false makes the header
		// non-interactable.
		HeaderBlocker.SetActive (!newState);
	}
}
