/*
 * Holds one hand and the index this selector button is set to. It shows the commander's icon and
 * passes both the hand and the index to the callback on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandSelectorHandler : MonoBehaviour
{
    private HandData data;
    private bool bSelected;
    private System.Action<HandData, int> onClickCallback;

    [SerializeField]
    Image icon;
    [SerializeField]
    int index = 0;
    [SerializeField]
    Image selectedHighlight;

    public void Initialise(HandData data, bool bSelected, System.Action<HandData, int> callback)
    {
        this.data = data;
        this.bSelected = bSelected;
        onClickCallback = callback;

        // A hand with no commander keeps whatever icon was set before.
        if (string.IsNullOrEmpty(data.generalID))
        {
            return;
        }

        icon.sprite = GlobalAppData.instance.GetUnitIcon(data.generalID);
    }

    public void ToggleHighlight(bool bActive)
    {
        selectedHighlight.enabled = bActive;
    }


    public void OnButtonClick()
    {
        if (onClickCallback != null)
        {
            onClickCallback(data, index);
        }
    }
}
