/*
 * Shows a purchase confirmation popup for a store card or crate and, on confirm, hands the item to
 * the callback stored by the Initialise overload that was used. Each overload fills the shared
 * card display, the description and the crate or currency panel, then activates the popup, so one
 * of them must run before OnConfirm. The three callback fields act as a mode switch: OnConfirm
 * checks them in a fixed order and calls the first one that is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseConfirmationHandler : MonoBehaviour
{
  [SerializeField] private PurchasePopupCardInfoHandler cardInfoDisplay;
  [SerializeField] private Text descriptionText;
  [SerializeField] private CrateContentInfoHandler crateInfo;
  [SerializeField] private CurrencyInfoHandler currencyInfo;

  /// <summary>
  /// Item last passed to Initialise; OnConfirm hands it back to the card or crate callback.
  /// </summary>
  StoreItemData data;
  /// <summary>
  /// Set only by the three-argument Initialise; when non-null it makes a crate item display as a
  /// soft currency bundle.
  /// </summary>
  softCurrencyBundleData softCurrencyBundleData;
  System.Action<StoreItemData, bool> callback;
  System.Action<StoreItemData> crateCallback;
  System.Action<softCurrencyBundleData> softCurrencyBundleCallback;

  /// <summary>
  /// Card path uses the localized "&lt;uniqueID&gt;_desc" string as its description; OnConfirm
  /// passes this callback the bool it receives.
  /// </summary>
  public void Initialise(StoreItemData data, System.Action<StoreItemData, bool> callback)
  {
    this.data = data;
    this.callback = callback;
    // Clearing the bundle callback stops OnConfirm from routing to an earlier bundle purchase;
    // crateCallback is left as is, but callback is checked first in OnConfirm, so it takes
    // priority.
    softCurrencyBundleCallback = null;
    currencyInfo.gameObject.SetActive(false);

    //set info based on the item type
    if (data is StoreCardData)
    {
      crateInfo.gameObject.SetActive(false);
      cardInfoDisplay.Initialise(data as StoreCardData, null);
      // Looks up the unit by the card id to build the description key, e.g. uniqueID "archer"
      // gives "archer_desc".
      unitData _unit = GlobalAppData.instance.unitsDictionary[(data as StoreCardData).id];
      descriptionText.text = StringUtility.GetLocalizedString(_unit.uniqueID + "_desc");
    }
    else if (data is StoreCrateData)
    {
      // StoreCrateData selects the crate overload of the card display; the crate contents panel is
      // shown only on this path.
      cardInfoDisplay.Initialise(data as StoreCrateData, null);
      descriptionText.text = string.Empty;
      crateInfo.gameObject.SetActive(true);
      crateInfo.Initialise(data as StoreCrateData);
    }
    else
    {
      // Unknown item types still open the popup, with an empty description and whatever the card
      // display showed before.
      Debug.LogWarning("ERROR UNKNOWN TYPE OF STORE ITEM DATA");
      descriptionText.text = string.Empty;
    }

    this.gameObject.SetActive(true);
  }

  /// <summary>
  /// Same flow as the card-and-bool overload, but a card's description is the unit's desc field and
  /// the stored callback takes only the item.
  /// </summary>
  public void Initialise(StoreItemData data, System.Action<StoreItemData> callback)
  {
    this.data = data;
    crateCallback = callback;
    // Cleared because OnConfirm checks it first; if it stayed set it would take this confirm
    // instead of crateCallback.
    this.callback = null;
    softCurrencyBundleCallback = null;
    currencyInfo.gameObject.SetActive(false);

    //set info based on the item type
    if (data is StoreCardData)
    {
      crateInfo.gameObject.SetActive(false);
      cardInfoDisplay.Initialise(data as StoreCardData, null);
      unitData _unit = GlobalAppData.instance.unitsDictionary[(data as StoreCardData).id];
      descriptionText.text = _unit.desc;
    }
    else if (data is StoreCrateData)
    {
      cardInfoDisplay.Initialise(data as StoreCrateData, null);
      descriptionText.text = string.Empty;
      crateInfo.gameObject.SetActive(true);
      crateInfo.Initialise(data as StoreCrateData);
    }
    else
    {
      Debug.LogWarning("ERROR UNKNOWN TYPE OF STORE ITEM DATA");
      descriptionText.text = string.Empty;
    }

    this.gameObject.SetActive(true);
  }

  /// <summary>
  /// When a soft currency bundle comes with a crate item, the popup shows the bundle and the
  /// currency panel instead of the crate contents, and OnConfirm passes the bundle rather than the
  /// item.
  /// </summary>
  public void Initialise(StoreItemData data, softCurrencyBundleData softCurBundleData, System.Action<softCurrencyBundleData> callback)
  {
    this.data = data;
    this.softCurrencyBundleData = softCurBundleData;
    this.callback = null;
    crateCallback = null;
    softCurrencyBundleCallback = callback;

    //set info based on the item type
    if (data is StoreCardData)
    {
      crateInfo.gameObject.SetActive(false);
      currencyInfo.gameObject.SetActive(false);
      cardInfoDisplay.Initialise(data as StoreCardData, null);
      unitData _unit = GlobalAppData.instance.unitsDictionary[(data as StoreCardData).id];
      descriptionText.text = _unit.desc;
    }
    else if (data is StoreCrateData)
    {
      // A null bundle falls back to the plain crate display, while OnConfirm still calls only the
      // bundle callback.
      if (this.softCurrencyBundleData != null)
      {
        cardInfoDisplay.Initialise(this.softCurrencyBundleData, null);
        currencyInfo.gameObject.SetActive(true);
        crateInfo.gameObject.SetActive(false);
        currencyInfo.Initialise(this.softCurrencyBundleData);
      }
      else
      {
        cardInfoDisplay.Initialise(data as StoreCrateData, null);
        crateInfo.gameObject.SetActive(true);
        currencyInfo.gameObject.SetActive(false);
        crateInfo.Initialise(data as StoreCrateData);
      }

      descriptionText.text = string.Empty;
    }
    else
    {
      Debug.LogWarning("ERROR UNKNOWN TYPE OF STORE ITEM DATA");
    }
    this.gameObject.SetActive(true);
  }

  /// <summary>
  /// Calls the first non-null callback in the order card, crate, bundle; multipleCards reaches only
  /// the card callback.
  /// </summary>
  public void OnConfirm(bool multipleCards)
  {
    if (callback != null)
    {
      callback(data, multipleCards);
      // Returns before ClosePopup, so the popup stays active after the card callback runs.
      return;
    }
    else if (crateCallback != null)
    {
      crateCallback(data);
    }
    else if (softCurrencyBundleCallback != null)
    {
      softCurrencyBundleCallback(softCurrencyBundleData);
    }
    else 
    {
      Debug.LogWarning("NO CALLBACK IN PURCHASE CONFIRM FLOW");
    }

    // Reached after the crate or bundle callback, or when no callback is set.
    ClosePopup();
  }

  public void ClosePopup()
  {
    this.gameObject.SetActive(false);
  }

    
}
