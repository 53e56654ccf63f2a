/*
 * A system popup that sets header and body text, shows or hides itself, and stores callbacks for
 * its buttons. OK runs the stored callback; when none was given, it restarts the app through
 * AlmeliaUtility.RestartApp.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemPopup : MonoBehaviour 
{
	[SerializeField] Text headerTF;
	[SerializeField] Text bodyTF;
	[SerializeField] Button confirmBtn;
	[SerializeField] Button cancelBtn;

	public void ShowPopup(bool bShow, string strHeader, string strBody, System.Action okFunc = null, System.Action cancelFunc = null)
	{		
		// Text fields are optional, and an unassigned one is skipped.
		if(headerTF)
		{
			headerTF.text = strHeader;
		}

		if(bodyTF){
			bodyTF.text = strBody;
		}

		gameObject.SetActive(bShow);

        // Each call replaces the callbacks of the previous one.
        callbackOK = okFunc;
        callbackCancel = cancelFunc;

        // The cancel button is shown only when a cancel callback is given.
        if (cancelFunc == null)
        {
            cancelBtn.gameObject.SetActive(false);
        }
        else
        {
            cancelBtn.gameObject.SetActive(true);
        }
    }
    
    public void OnOK()
    {
        if (callbackOK != null)
        {
            callbackOK();
        }
        else
        {
            // Without an OK callback, confirming restarts the app.
            AlmeliaUtility.RestartApp(false);
        }
    }
    System.Action callbackOK;
    System.Action callbackCancel;
}
