/*
 * Renders one card in the player's hand. SetupForData picks an attack-type icon, the cost and the
 * art from the unit data, and SetOverlayFillByEnergyAmount turns the current energy into a blocker
 * fill over a card the player cannot yet afford. When the fill moves between zero and non-zero,
 * the ready highlight is toggled, and CanUse makes each transition fire only once. SetSelectState
 * drives the selection animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameCardHandler : MonoBehaviour {

    public Image Img_AttackTypeBuilding;
    public Image Img_AttackTypeGround;
    public Image Img_AttackTypeAir;
    public Image Img_AttackTypeAirAndGround;

    public Image CardIconBase;
    public Image CardIconOverlay;
    public Image CardIconBlocker;
    public Animator SelectionAnimator;
    public GameObject ReadyHighlight;
    public bool CurrentCardSelectState { get; set; }

    public Text CardCosts;

    unitData UnitData;
    bool Selected;
    /// <summary>
    /// Starts false, so the zero fill applied at the end of SetupForData switches the ready
    /// highlight on for a new card.
    /// </summary>
    bool CanUse;

    public void SetupForData(unitData data) {

        this.UnitData = data;

        Img_AttackTypeBuilding.gameObject.SetActive(false);
        Img_AttackTypeGround.gameObject.SetActive(false);
        Img_AttackTypeAir.gameObject.SetActive(false);
        Img_AttackTypeAirAndGround.gameObject.SetActive(false);

        // Only the first colon-separated attack id decides the icon; a unit with no attacks shows
        // none of the four icons.
        if (!string.IsNullOrEmpty(data.attacks)) {
            // setup card symbols
            string[] separatedAttackIDs = data.attacks.Split(':');
            attackData attack0 = GlobalAppData.instance.weaponsDictionary[separatedAttackIDs[0]];

            AttackIconType iconType = AttackIconType.Building;

            // Air-and-ground takes precedence, and an attack with neither flag falls back to the
            // building icon.
            if (attack0.bAttackAir == true && attack0.bAttackGround == true) {
                iconType = AttackIconType.AirAndGround;
            }
            else if(attack0.bAttackGround == true) {
                iconType = AttackIconType.Ground;
            }
            else if (attack0.bAttackAir == true) {
                iconType = AttackIconType.Air;
            }


            switch (iconType) {
                case AttackIconType.AirAndGround:
                    Img_AttackTypeAirAndGround.gameObject.SetActive(true);
                    break;

                case AttackIconType.Ground:
                    Img_AttackTypeGround.gameObject.SetActive(true);
                    break;

                case AttackIconType.Air:
                    Img_AttackTypeAir.gameObject.SetActive(true);
                    break;

                default:
                    Img_AttackTypeBuilding.gameObject.SetActive(true);
                    break;
            }
        }


        // On a new card the select flag is already false, so this leaves the animator untouched.
        SetSelectState(false);

        CardCosts.text = this.UnitData.cost.ToString();

        // load image
        CardIconBase.sprite = GlobalAppData.instance.GetUnitIcon(data.uniqueID, false);
        CardIconOverlay.sprite = GlobalAppData.instance.GetUnitIcon(data.uniqueID, false);

        SetCooldownOverlayFill(0f);
    }

    public void SetOverlayFillByEnergyAmount(float energy) {

        // Example: a cost of 4 with energy 1 gives 1 − 0.25 = 0.75 blocked; energy of 4 or more
        // clamps to 0 and the card is usable.
        float fill = 1f - (energy/ this.UnitData.cost);
        fill = Mathf.Clamp(fill, 0f, 1f);

        // represents a falling/building up action which
        // either shows or hides the cooldown fill
        SetCooldownOverlayFill(fill);
    }



    void SetCooldownOverlayFill(float fillValue) {
        CardIconBlocker.fillAmount = fillValue;

        // inverse process
        if(fillValue <= 0f && CanUse == false) {
            // process of the cooldown overlay falling out has finished
            HandleCardNowAvailable();
            CanUse = true;
        }
        else if(fillValue > 0f && CanUse == true) {
            // process of the cooldown overlay building up has finished
            HandleCardNoLongerAvailable();
            CanUse = false;
        }

    }

    void HandleCardNoLongerAvailable() {
        if(ReadyHighlight != null) {
            ReadyHighlight.SetActive(false);
        }
    }


    void HandleCardNowAvailable() {
        if (ReadyHighlight != null) {
            ReadyHighlight.SetActive(true);
        }
    }


    public void SetSelectState(bool newState) {
        // The animator only hears about real changes, so repeated calls with the same state do not
        // restart the transition.
        if (CurrentCardSelectState != newState) {
            SelectionAnimator.SetBool("Selected", newState);
        }
        CurrentCardSelectState = newState;
    }
}
