using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one PopupData. A click passes control back to the manager first, which can show the next
/// queued popup, and then runs the popup's own callback.
/// </summary>
public class PopupMessageHandler : MonoBehaviour
{
    [SerializeField]
    Text headerTF;
    [SerializeField]
    Text bodyTF;
    [SerializeField]
    Button cancelButton;

    PopupData data;
    System.Action popupCallback;

    public void Initialise(PopupData data, System.Action popupManagerCallback)
    {
        this.data = data;
        this.popupCallback = popupManagerCallback;
        headerTF.text = data.headerText;
        bodyTF.text = data.bodyText;
        cancelButton.gameObject.SetActive(data.bCancel);
    }

    public void OnClick(bool bConfirm)
    {
        PopupData clickedData = data;
        if(popupCallback != null)
        {
            // The manager's callback runs first, so the next popup can already be initialised on
            // this handler before data.callback runs. The clicked popup's data is kept before it.
            popupCallback();
        }

        if(clickedData.callback != null)
        {
            clickedData.callback(bConfirm);
        }
    }
}
