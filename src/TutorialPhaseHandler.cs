/*
 * Runs one tutorial phase as a chain of stage objects, shown one at a time. Begin greys out the
 * listed buttons and stores the completion callback. It then either completes at once or shows a
 * stage, depending on the configured card or commander and the player's current deck. Each
 * Progress call must report the button of the stage on screen to advance. Completion calls the
 * callback, restores the buttons and deactivates the phase object.
 */
using System;
using UnityEngine;

public class TutorialPhaseHandler : MonoBehaviour {

    public int index;

    /// <summary>
    /// Count of stages shown so far; stages[stageIndex - 1] is the one on screen, and its buttonID
    /// is what advances the phase.
    /// </summary>
    private int stageIndex;

    [SerializeField] private TutorialStageHandler[] stages;

    [SerializeField] private bool bEquipCheck;
    [SerializeField] private string cardID;
    [SerializeField] private string commanderID;

    [SerializeField] private CanvasGroup[] buttonsToGreyOut;

    private Action onCompleteCallback;

    public void Begin(Action callback)
    {
        gameObject.SetActive(true);

        onCompleteCallback = callback;

        ProfileData profile = GlobalAppData.instance.playerProfile;

        ToggleGreyOutButtons(true);

        if (!string.IsNullOrEmpty(cardID))
        {
            if (bEquipCheck)
            {
                // A deck card that is not cardID shows the first stage, and only while no stage
                // has been shown yet.
                foreach (string id in profile.hands[profile.currentHand].unitIDs)
                {
                    if (id == cardID)
                    {
                        if (onCompleteCallback != null)
                        {
                            onCompleteCallback.Invoke();
                            ToggleGreyOutButtons(false);
                            gameObject.SetActive(false);
                            return;
                        }
                    }
                    else if (stageIndex == 0)
                    {
                        Progress(string.Empty);
                    }
                }
            }

            // A card above level 1 completes the phase; otherwise Progress is called with no
            // button.
            CardCollectionInfo cardInfo = profile.cardCollection[cardID];

            if (cardInfo.level > 1)
            {
                if (onCompleteCallback != null)
                {
                    onCompleteCallback.Invoke();
                    ToggleGreyOutButtons(false);
                    gameObject.SetActive(false);
                    return;
                }
            }
            else
            {
                Progress(string.Empty);
            }
        }
        else if (!string.IsNullOrEmpty(commanderID))
        {
            string equippedCommander = profile.hands[profile.currentHand].generalID;

            // A commander other than commanderID completes the phase; the matching one shows a
            // stage.
            if (string.Compare(commanderID, equippedCommander) != 0)
            {
                if (onCompleteCallback != null)
                {
                    onCompleteCallback.Invoke();
                    ToggleGreyOutButtons(false);
                    gameObject.SetActive(false);
                }
            }
            else
            {
                Progress(string.Empty);
            }
        }
        else
        {
            Progress(string.Empty);
        }
    }

    public void Progress(string buttonID)
    {
        if (stages != null && stages.Length > 0)
        {
            // Example with two stages: the first call shows stage 0 whatever the button. Then a
            // call matching stages[0].buttonID shows stage 1. Then a call matching
            // stages[1].buttonID completes the phase, because stageIndex now equals Length.
            string targetButtonID = stageIndex == 0 ? string.Empty : stages[stageIndex - 1].buttonID;

            // At the end, a call completes the phase only when its button matches the last
            // stage's button; a last stage with no button ends at any call.
            if (stageIndex == stages.Length && (string.IsNullOrEmpty(targetButtonID) || string.Compare(buttonID, targetButtonID) == 0))
            {
                if (onCompleteCallback != null)
                {
                    onCompleteCallback.Invoke();
                }

                ToggleGreyOutButtons(false);
                gameObject.SetActive(false);
                return;
            }

            if (string.IsNullOrEmpty(targetButtonID) || string.Compare(buttonID, targetButtonID) == 0)
            {
                for (int i = 0; i < stages.Length; i++)
                {
                    stages[i].gameObject.SetActive(i == stageIndex);
                }

                stageIndex++;

                // The step number is (index + 1) * 2 together with the new stage count, so phase 0
                // showing its first stage posts (2, 1).
                GlobalAnalyticsManager.PostMenuNewUserFlow((index + 1) * 2, stageIndex);
            }
        }
        else
        {
            Debug.LogWarning("NUF PHASE : " + index + " HAS NO ASSIGNED STAGES");
        }
    }

    /// <summary>
    /// The parameter hides the index field, so here it is a position in the current deck's unitIDs.
    /// </summary>
    public void ProgressFromCardClick(int index)
    {
        HandData currentDeck = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand];
        string id = currentDeck.unitIDs[index];

        ProgressFromCardClick(id);
    }

    public void ProgressFromCardClick(string id)
    {
        // Only a click on the configured card advances the phase. It does so as button "unitCard",
        // which must match the buttonID of the stage on screen.
        if (string.Compare(id, cardID) == 0)
        {
            Progress("unitCard");
        }
    }

    private void ToggleGreyOutButtons(bool bGreyOut)
    {
        if (buttonsToGreyOut != null)
        {
            foreach (CanvasGroup cg in buttonsToGreyOut)
            {
                cg.alpha = bGreyOut ? 0.2f : 1f;
            }
        }
    }
}
