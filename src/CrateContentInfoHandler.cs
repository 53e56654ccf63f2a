/*
 * Fills a crate's content panel from a StoreCrateData in one Initialise call: a soft currency
 * range, a card count, and a guaranteed-rarity block whose rare, epic and legendary rows each
 * appear only when that minimum is nonzero. Nothing is kept between calls, so calling again with
 * other data redraws the whole panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrateContentInfoHandler : MonoBehaviour
{
    [SerializeField]
    GameObject guaranteedRarityDisplay;
    [SerializeField]
    Text softCurrencyAmountTF;
    [SerializeField]
    Text cardAmountTF;
    [SerializeField]
    Text rareCardsAmountTF;
    [SerializeField]
    Text epicCardsAmountTF;
    [SerializeField]
    Text legendaryCardsAmountTF;

    public void Initialise(StoreCrateData data)
    {
        // Shows the range as min, spaced dash, max; scMin 100 and scMax 250 give "100 - 250".
        softCurrencyAmountTF.text = data.scMin.ToString() + " - " + data.scMax.ToString();
        cardAmountTF.text = "x" + data.cardCount.ToString();
        // The guaranteed block hides only when all three minimums are zero; one nonzero minimum is
        // enough to show it.
        if(data.minRareCount == 0 && data.minEpicCount == 0 && data.minLegendaryCount == 0)
        {
            guaranteedRarityDisplay.gameObject.SetActive(false);
        }
        else
        {
            guaranteedRarityDisplay.gameObject.SetActive(true);
        }

        // Each row toggles the Text's parent object, so the label and whatever shares that parent
        // hide together; a hidden row keeps its old text. For example, minRareCount 3 shows "x3".
        if (data.minRareCount != 0)
        {
            rareCardsAmountTF.text = "x" + data.minRareCount.ToString();
            rareCardsAmountTF.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            rareCardsAmountTF.transform.parent.gameObject.SetActive(false);
        }

        if (data.minEpicCount != 0)
        {
            epicCardsAmountTF.text = "x" + data.minEpicCount.ToString();
            epicCardsAmountTF.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            epicCardsAmountTF.transform.parent.gameObject.SetActive(false);
        }

        if (data.minLegendaryCount != 0)
        {
            legendaryCardsAmountTF.text = "x" + data.minLegendaryCount.ToString();
            legendaryCardsAmountTF.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            legendaryCardsAmountTF.transform.parent.gameObject.SetActive(false);
        }
    }
}
