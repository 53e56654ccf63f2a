/*
 * Extends the store card display for the purchase popup by adding the buy-button choice and the
 * prices for the remaining cards. Each override runs the base Initialise first, then chooses
 * between the multi-card buttons, the single buy button and a sold-out message.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasePopupCardInfoHandler : StoreCardHandler
{
  [SerializeField] private Text firstPrizeTF;
  [SerializeField] private Text cardAmountTF;
  [SerializeField] private Text secondPrizeTF;
  [SerializeField] private GameObject cardBuyingButtons;
  [SerializeField] private GameObject noMoreCardsDisplay;
  [SerializeField] private Text noMoreCardsTF;
  [SerializeField] private GameObject singleBuyingButton;

  #region PURCHASE INFO
  /// <summary>
  /// For cards, the buttons depend on stock: remaining cards show the multi-card buttons, no
  /// remaining cards with a positive amount show the single button, and otherwise the localized
  /// maximum-bought message appears. E.g. remainingCards 0 and amount 5 give the single button.
  /// </summary>
  public override void Initialise(StoreCardData data, System.Action<StoreCardData> callback)
  {
    base.Initialise(data, callback);

    //set prices
    if (firstPrizeTF != null)
    {
      firstPrizeTF.text = data.currentCost.ToString();
    }
    // The null checks let prefabs without these elements skip this part.
    if (cardBuyingButtons != null)
    {
      if (data.remainingCards > 0)
      {
        cardBuyingButtons.SetActive(true);
        // noMoreCardsDisplay, singleBuyingButton and noMoreCardsTF are used without checks here,
        // so they must be assigned whenever cardBuyingButtons is.
        noMoreCardsDisplay.SetActive(false);
        singleBuyingButton.SetActive(false);
      }
      else
      {
        if (data.amount > 0)
        {
          cardBuyingButtons.SetActive(false);
          singleBuyingButton.SetActive(true);
        }
        else
        {
          cardBuyingButtons.SetActive(false);
          singleBuyingButton.SetActive(false);
          noMoreCardsDisplay.SetActive(true);
          noMoreCardsTF.text = StringUtility.GetLocalizedString("maximumCardsBought");
        }
      }
    }
    if (cardAmountTF != null)
    {
      // secondPrizeTF is set without a check, so it must be assigned along with cardAmountTF.
      cardAmountTF.text = data.remainingCards.ToString();
      secondPrizeTF.text = data.costForRemainingCards.ToString();
    }
  }

  /// <summary>
  /// Crates are bought one at a time, so only the single buy button shows; the bundle overloads
  /// below do the same.
  /// </summary>
  public override void Initialise(StoreCrateData data, System.Action<StoreCrateData> callback)
  {
    base.Initialise(data, callback);
    // Inside this block noMoreCardsDisplay is used without a null check, so it must be assigned
    // too.
    if (cardBuyingButtons != null & singleBuyingButton != null)
    {
      cardBuyingButtons.SetActive(false);

      singleBuyingButton.SetActive(true);

      noMoreCardsDisplay.SetActive(false);
    }
  }

  public override void Initialise(currencyBundleData data, System.Action<currencyBundleData> callback)
  {
    base.Initialise(data, callback);
    if (cardBuyingButtons != null & singleBuyingButton != null)
    {
      cardBuyingButtons.SetActive(false);

      singleBuyingButton.SetActive(true);

      noMoreCardsDisplay.SetActive(false);
    }
  }

  public override void Initialise(softCurrencyBundleData data, System.Action<softCurrencyBundleData> callback)
  {
    base.Initialise(data, callback);
    if (cardBuyingButtons != null & singleBuyingButton != null)
    {
      cardBuyingButtons.SetActive(false);

      singleBuyingButton.SetActive(true);

      noMoreCardsDisplay.SetActive(false);
    }
  }
    
  #endregion
  
}
