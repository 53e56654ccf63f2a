/*
 * Fills one store tile for a card, a crate, a real-money currency bundle or a soft currency
 * bundle, and reports a click to the callback given for that item. Each Initialise overload stores
 * its data and callback in its own pair of fields and sets the icon, name, price, price colour,
 * currency icon and button state. All overloads except the card one hide the level display.
 * OnClick then calls every stored callback that is set, in the order card, crate, bundle, soft
 * bundle.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreCardHandler : MonoBehaviour
{
  /// <summary>
  /// Card data; UpdateLevelDisplay reads only this field, so a level appears only for cards.
  /// </summary>
  StoreCardData data;
  StoreCrateData crateData;
  currencyBundleData bundleData;
  softCurrencyBundleData softCurBundleData;
  /// <summary>
  /// One callback per item kind; OnClick calls each one that is non-null.
  /// </summary>
  System.Action<StoreCardData> callback;
  System.Action<StoreCrateData> crateCallback;
  System.Action<currencyBundleData> bundleCallback;
  System.Action<softCurrencyBundleData> softCurBundleCallback;

  [SerializeField]
  Button button;

  [SerializeField]
  Animator animationHandler;

  //card info
  [SerializeField] Text itemNameTF;


  //card costs
  [SerializeField]
  GameObject costDisplay;
  [SerializeField]
  Text costTF;

  [SerializeField]
  Image iconHolder;


  //item is upgradeable
  [SerializeField]
  CardUpgradeDisplay upgradeDisplay;

  //storePurchaseInfo
  [SerializeField]
  Text priceTF;
  /// <summary>
  /// Indexed by item kind: 0 for cards, 1 for crates and soft currency bundles, 2 for real-money
  /// bundles.
  /// </summary>
  [SerializeField]
  Color[] priceColors;
  /// <summary>
  /// Indexed by the item's currency code cast to int; the loops show only the icon whose index
  /// matches.
  /// </summary>
  [SerializeField]
  Image[] currencyIcons;

  //secondary worth label
  [SerializeField]
  GameObject[] secondaryCurrencyIcons;
  [SerializeField]
  GameObject secondaryLabel;
  [SerializeField]
  Text secondaryTF;
  [SerializeField]
  Text secondaryWorthTF;
  /// <summary>
  /// Like secondaryCurrencyIcons, index 0 serves soft currency bundles and index 1 serves
  /// real-money bundles.
  /// </summary>
  [SerializeField]
  Color[] secondaryWorthTFColors;

  //level info
  [SerializeField] GameObject levelDisplay;
  [SerializeField] Text levelTF;
  [SerializeField]
  Text amountTF;
  [SerializeField]
  Text singleBuyButtonTF;

  #region PURCHASE INFO

  /// <summary>
  /// Card tile: looks up the unit by data.id for its name, icon, upgrade info and rarity, then sets
  /// the price text, button state and price colour from the player's profile.
  /// </summary>
  public virtual void Initialise(StoreCardData data, System.Action<StoreCardData> callback)
  {
    this.data = data;
    this.callback = callback;
    unitData _unitData = GlobalAppData.instance.unitsDictionary[data.id];

    if (itemNameTF != null)
    {
      itemNameTF.text = StringUtility.GetLocalizedString(_unitData.uniqueID + "_name");
    }

    iconHolder.gameObject.SetActive(true);
    iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(_unitData.uniqueID);


    if (costDisplay != null)
    {
      costTF.text = _unitData.cost.ToString();
      costDisplay.gameObject.SetActive(_unitData.cost > 0);
    }

    // E.g. currencyCode 1 activates only currencyIcons[1].
    for (int i = 0; i < currencyIcons.Length;i++ )
    {
      currencyIcons[i].gameObject.SetActive(i == (int)data.currencyCode);
    }

    if (priceTF != null)
    {
      // Sold out once cardsBoughtAmount reaches maxPurchaseAmount; the price then shows the
      // localized soldOut text and every currency icon is hidden.
      if (data.cardsBoughtAmount < data.maxPurchaseAmount)
      {
        priceTF.text = data.currentCost.ToString();

        if (data.amount > 0)
        {
          // amountTF takes precedence; only prefabs without it get the amount in the single buy
          // button label, e.g. amount 3 gives "<Buy> 3 <CardsFor>" with both words localized.
          if (amountTF != null)
          {
            amountTF.text = "x" + data.amount.ToString();
          }
          else if (singleBuyButtonTF != null)
          {
            singleBuyButtonTF.text =  StringUtility.GetLocalizedString("Buy") + " " + data.amount.ToString() + " " + StringUtility.GetLocalizedString("CardsFor") ;
            singleBuyButtonTF.GetComponent<LabelHandler>().enabled = false;
          }
        }
      }
      else
      {
        priceTF.text = StringUtility.GetLocalizedString("soldOut");
        
        for (int i = 0; i < currencyIcons.Length; i++)
        {
          currencyIcons[i].gameObject.SetActive(false);
        }
      }
    }

    // Set after the sold-out branch and before the blocked check below, so an unaffordable price
    // ends up in the blocked colour.
    if (priceColors.Length > 0)
    {
      priceTF.color = priceColors[0];
    }

    if (upgradeDisplay != null)
    {
      upgradeDisplay.Initialise(_unitData.uniqueID);
    }

    //set button interactable
    if (button != null)
    {
      //if player already owns card, check if max level, else its interactable
      if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(data.id))
      {
        // An owned card stays buyable only while its level is below the max level for its rarity;
        // at max level the button is disabled.
        UpgradeInformation _upgradeInfo = GlobalAppData.instance.GetUpgradeInfo(_unitData.uniqueID, -1);

        if (_upgradeInfo.cardInfo.level < GlobalAppData.instance.upgrades[_upgradeInfo.unit.rarity].MaxLevel)
        {
          button.interactable = true;
        }
        else
        {
          button.interactable = false;
        }
      }
      else
      {
        // else if player doesent own card , its interactable
        button.interactable = true;
      }

      //if player does not have enough currency, show the price as blocked
      if (((int)GlobalAppData.instance.playerProfile.softCurrency < data.cost && (int)data.currencyCode == 0) ||
          ((int)GlobalAppData.instance.playerProfile.hardCurrency < data.cost && (int)data.currencyCode == (int)CurrencyType.HardCurrency))
      {
        // Blocked when the balance for the item's currency is below data.cost: code 0 checks soft
        // currency and HardCurrency checks hard currency. E.g. hardCurrency 40 against a
        // hard-currency cost of 50 turns the price blocked. This check runs only when a button is
        // assigned.
        priceTF.color = GlobalColors.instance.blockedColor;
      }
    }

    if (animationHandler != null)
    {
      animationHandler.SetInteger("rarityTrigger", _unitData.rarity);

    }

    // Card tiles show either the level or the localized new label.
    UpdateLevelDisplay();
  }

  /// <summary>
  /// Crate tile: the price comes from data.cost and is compared with the hard currency balance
  /// whatever the crate's currency code is; the button is always interactable, and the crate name
  /// also goes into the secondary label.
  /// </summary>
  public virtual void Initialise(StoreCrateData data, System.Action<StoreCrateData> callback)
  {
    crateData = data;
    crateCallback = callback;

    //set card icon
    iconHolder.gameObject.SetActive(true);
    iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(data.iconId);

    if (itemNameTF != null)
    {
      itemNameTF.text = StringUtility.GetLocalizedString(data.name + "_name");
    }

    for (int i = 0; i < currencyIcons.Length; i++)
    {
      currencyIcons[i].gameObject.SetActive(i == (int)data.currencyCode);
    }

    priceTF.text = data.cost.ToString();
    if (priceColors.Length > 0)
    {
      priceTF.color = priceColors[1];
    }
    if ((int)GlobalAppData.instance.playerProfile.hardCurrency < data.cost)
    {
      priceTF.color = GlobalColors.instance.blockedColor;
    }


    if (costDisplay != null)
    {
      costDisplay.gameObject.SetActive(false);
    }

    if (upgradeDisplay != null)
    {
      upgradeDisplay.gameObject.SetActive(false);
    }

    if (button != null)
    {
      button.interactable = true;
    }

    if (secondaryLabel != null)
    {
      secondaryTF.text = StringUtility.GetLocalizedString(data.name + "_name");
      secondaryLabel.SetActive(true);
    }

    UpdateLevelDisplay(false);
  }

  /// <summary>
  /// Real-money bundle: every currency icon is hidden because the price is the localized price
  /// string; the secondary label shows "x&lt;cashBase&gt;" with secondary icon 1.
  /// </summary>
  public virtual void Initialise(currencyBundleData data, System.Action<currencyBundleData> callback)
  {
    bundleData = data;
    bundleCallback = callback;

    iconHolder.gameObject.SetActive(true);
    iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(data.iconID);

    foreach (Image _image in currencyIcons)
    {
      _image.gameObject.SetActive(false);
    }

    priceTF.text = data.localizedPriceString;
    if (priceColors.Length > 0)
    {
      priceTF.color = priceColors[2];
    }
    if (costDisplay != null)
    {
      costDisplay.gameObject.SetActive(false);
    }

    if (upgradeDisplay != null)
    {
      upgradeDisplay.gameObject.SetActive(false);
    }

    if (button != null)
    {
      button.interactable = true;
    }

    if (secondaryLabel != null)
    {
      for (int i = 0; i < secondaryCurrencyIcons.Length; i++)
      {
        secondaryCurrencyIcons[i].SetActive(i == 1);
      }
      secondaryTF.gameObject.SetActive(false);
      secondaryWorthTF.text = "x" + data.cashBase;

      if (secondaryWorthTFColors.Length > 0)
      {
        secondaryWorthTF.color = secondaryWorthTFColors[1];
      }
      secondaryWorthTF.gameObject.SetActive(true);
      secondaryLabel.SetActive(true);
    }

    UpdateLevelDisplay(false);
  }

  /// <summary>
  /// Soft currency bundle priced in hard currency: only the HardCurrency icon shows, and the price
  /// is priceHC, which turns blocked when hard currency is below it. The secondary label shows
  /// "x&lt;amount&gt;" with secondary icon 0.
  /// </summary>
  public virtual void Initialise(softCurrencyBundleData data, System.Action<softCurrencyBundleData> callback)
  {
    softCurBundleData = data;
    softCurBundleCallback = callback;

    iconHolder.gameObject.SetActive(true);
    iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(data.uniqueID);

    // currencyIcons needs entries at both enum positions used here.
    currencyIcons[(int)CurrencyType.SoftCurrency].gameObject.SetActive(false);
    currencyIcons[(int)CurrencyType.HardCurrency].gameObject.SetActive(true);

    if (itemNameTF != null)
    {
      itemNameTF.text = data.name;
    }

    priceTF.text = data.priceHC.ToString();
    if (priceColors.Length > 0)
    {
      priceTF.color = priceColors[1];
    }
    
    //if player does not have enough currency, show the price as blocked
    if ((int)GlobalAppData.instance.playerProfile.hardCurrency < data.priceHC)
    {
      priceTF.color = GlobalColors.instance.blockedColor;
    }
    

    if (costDisplay != null)
    {
      costDisplay.gameObject.SetActive(false);
    }

    if (upgradeDisplay != null)
    {
      upgradeDisplay.gameObject.SetActive(false);
    }

    if (button != null)
    {
      button.interactable = true;
    }

    if (secondaryLabel != null)
    { 
      for (int i = 0; i < secondaryCurrencyIcons.Length; i++)
      {
        secondaryCurrencyIcons[i].SetActive(i == 0);
      }
      secondaryTF.gameObject.SetActive(false);
      secondaryWorthTF.text = "x" + data.amount.ToString();

      if (secondaryWorthTFColors.Length > 0)
      {
        secondaryWorthTF.color = secondaryWorthTFColors[0];
      }
      secondaryWorthTF.gameObject.SetActive(true);
      secondaryLabel.SetActive(true);
    }

    UpdateLevelDisplay(false);
  }

  #endregion

  #region SHOW LEVEL OF CARD
  /// <summary>
  /// Always hides the display and clears its text first, so with bShow false it simply stays
  /// hidden. With bShow true it needs card data with a non-empty id; owned cards show the localized
  /// level word and the level, e.g. "Level 4", and other cards show the localized new text.
  /// </summary>
  protected void UpdateLevelDisplay(bool bShow = true)
  {
    if (levelDisplay == null)
    {
      Debug.LogWarning("Level display has not been assigned on the store card prefab");
      return;
    }

    levelDisplay.SetActive(false);
    levelTF.text = string.Empty;

    if (bShow)
    {
      if ((data == null) || (string.IsNullOrEmpty(data.id)))
      {
        Debug.LogWarning("STORE DATA NOT ASSIGNED OR ID IS EMPTY");
        return;
      }

      levelDisplay.SetActive(true);

      //if player has card
      if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(data.id))
      {

        CardCollectionInfo _card = GlobalAppData.instance.playerProfile.cardCollection[data.id];

        levelTF.text = StringUtility.GetLocalizedString("level") + " " + _card.level.ToString();
      }
        //else show NEW text
      else
      {
        levelTF.text = StringUtility.GetLocalizedString("new");
      }
    }
   
  }
  


  #endregion

  /// <summary>
  /// Calls every stored callback, not only the one for the last kind initialised, because the
  /// overloads don't clear each other's fields; the soft bundle callback also needs its data to be
  /// non-null.
  /// </summary>
  public void OnClick()
  {
    if (callback != null)
    {
      callback(data);
    }

    if (crateCallback != null)
    {
      crateCallback(crateData);
    }

    if (bundleCallback != null)
    {
      bundleCallback(bundleData);
    }

    if(softCurBundleData != null && softCurBundleCallback != null)
    {
      softCurBundleCallback(softCurBundleData);
    }
  }


}
