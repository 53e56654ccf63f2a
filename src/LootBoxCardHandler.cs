/*
 * Sets up one loot box card: the unit icon, a color for the rarity, a "new" marker and a "+amount"
 * quantity label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootBoxCardHandler : MonoBehaviour
{
    public Animator anim;
    public Image unitIconHolder;
    public Image rarityDisplay;
    public Color32[] rarityColors;
    public int rarity;
    public Text quantityTF;
    public GameObject newCardDisplay;

    public void init(Sprite _icon, int _rarity, bool newCard = false)
    {
        if(rarityDisplay != null)
        {
            // rarity indexes rarityColors and is stored only when the card has a rarity display.
            rarity = _rarity;
            rarityDisplay.color = rarityColors[rarity];
        }

        // The marker is only switched on here, never off.
        if(newCard && newCardDisplay != null)
        {
            newCardDisplay.SetActive(true);
        }

        unitIconHolder.sprite = _icon;
    }

    public void setAmount(int amount)
    {
        quantityTF.text = "+" + amount.ToString();
    }
}
