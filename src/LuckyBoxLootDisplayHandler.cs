/*
 * Plays the reveal sequence for an opened lucky box: a coins card, then a gems card, then each
 * unit card, then a summary overview. Initialise picks the box model, resets state and prebuilds
 * one hidden card per reward through SetUpCards. ShowCoins starts the sequence, and each OnClick
 * tap clears the shown item and calls ShowUnit to advance one step. The counter, showedHC,
 * overviewShowing and blockInput fields track progress, and the tap after the overview runs
 * Complete.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LuckyBoxLootDisplayHandler : MonoBehaviour
{
	private Action callback;
	private Action uiCallback;
	private luckyBoxInfo data;

	[SerializeField] private GameObject[] luckyBoxPrefabs;
	[SerializeField] private GameObject cardPrefab;
	[SerializeField] private LootBoxCardHandler scCard;
	[SerializeField] private LootBoxCardHandler hcCard;

	[SerializeField] private Transform cardHolder;
	[SerializeField] private LootBoxCardHandler[] cardOverviewCards;

	[SerializeField] private GameObject cardOverview;
	[SerializeField] private GameObject cardOverviewSCDisplay;
	[SerializeField] private GameObject cardOverviewHCDisplay;
	[SerializeField] private GameObject newCardDisplay;
	[SerializeField] private Text cardOverviewSCTF;
	[SerializeField] private Text cardOverviewHCTF;

	[SerializeField] private Animator boxAnimator;
	[SerializeField] private Animator cardAnimator;
	[SerializeField] private Material CardFrontMaterial;
	[SerializeField] private GameObject UIOverlay;
	[SerializeField] private GameObject UIItemField;
	[SerializeField] private Text boxNameTF;
	[SerializeField] private Text nameTF;
	[SerializeField] private Text amountTF;
	[SerializeField] private AudioSource normalCardSound;
	[SerializeField] private AudioSource rareCardSound;
	[SerializeField] private AudioSource boxSound;
	[SerializeField] private Text bonusTF;
	[SerializeField] private CardUpgradeDisplay upgradeData;

	[SerializeField]
	private LocalisationEntry bonus;

	/// <summary>
	/// Index into cardsToDisplay of the next unit card to reveal; once a card is shown, counter - 1
	/// is the card on screen.
	/// </summary>
	private int counter;
	private Animator luckyBoxAnimator;
	private bool showedHC;
	private bool overviewShowing;
	/// <summary>
	/// True during the 0.5 second wait before the overview, so taps in that window are ignored.
	/// </summary>
	private bool blockInput;

	// data
	private LootBoxCardHandler[] cardsToDisplay;

	/// <summary>
	/// Must run before ShowCoins or OnClick, which rely on the cardsToDisplay array and the
	/// luckyBoxAnimator it sets up.
	/// </summary>
	public void Initialise(luckyBoxInfo data, Action callback)
	{
		this.data = data;
		this.callback = callback;

		ActivateLuckyBox(data.luckyBoxName);

		UIOverlay.SetActive(true);
		UIItemField.gameObject.SetActive(false);
		Sprite icon = GlobalAppData.instance.GetUnitIcon("coins_card", false);
		CardFrontMaterial.SetTexture("_MainTex", icon.texture);
		boxNameTF.text = StringUtility.GetLocalizedString(data.luckyBoxName + "_name");

		counter = 0;

		SetUpCards();
		GameManager.Instance.FireOnMenuLoaded();
	}

	/// <summary>
	/// Activates only the prefab whose name exactly equals id and deactivates the rest; a matching
	/// prefab supplies luckyBoxAnimator and starts the box sound.
	/// </summary>
	private void ActivateLuckyBox(string id)
	{
		bool found = false;
		foreach (GameObject luckyBox in luckyBoxPrefabs)
		{
			if (string.Compare(id, luckyBox.name) == 0)
			{
				luckyBox.SetActive(true);
				luckyBoxAnimator = luckyBox.GetComponent<Animator>();
				boxSound.Play();
				found = true;
			}
			else
			{
				luckyBox.SetActive(false);
			}
		}

		// With no match the prefab named "reward_box" is used; if that is missing too, every
		// prefab ends inactive and luckyBoxAnimator keeps its previous value.
		if(!found)
		{
			foreach (GameObject luckyBox in luckyBoxPrefabs)
			{
				if (string.Compare("reward_box", luckyBox.name) == 0)
				{
					luckyBox.SetActive(true);
					luckyBoxAnimator = luckyBox.GetComponent<Animator>();
					boxSound.Play();
				}
				else
				{
					luckyBox.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// First step of the reveal: Credit slots go straight to gems; with no coins the counter is
	/// reset and gems (no unit cards) or the first ShowUnit step follows.
	/// </summary>
	public void ShowCoins()
	{
		if(data.slotType == LuckyBox.SlotType.Credit)
		{
			ShowGems();
			return;
		}

		if (data.sc == 0)
		{
			counter = 0;
			if(cardsToDisplay.Length == 0)
			{
				ShowGems();
			}
			else
			{
				ShowUnit();
			}
		}
		else
		{
			// Example: bonusRate 0.25 gives "+25% " followed by the localised bonus label; a rate
			// of 0 leaves the field empty.
			bonusTF.text = data.bonusRate > 0 ? "+" + (data.bonusRate * 100f).ToString() + "% " + bonus.localisedString : string.Empty;
			normalCardSound.Play();
			Sprite s = GlobalAppData.instance.GetUnitIcon("coins_card", false);
			scCard.gameObject.SetActive(true);
			scCard.init(s, 0, false);
			scCard.anim.SetTrigger("card_go");
			nameTF.text = StringUtility.GetLocalizedString("sc");
			amountTF.text = "+" + data.sc;
			upgradeData.gameObject.SetActive(false);
			showUnitField();
		}
	}

	public void ShowGems()
	{
		Sprite s = GlobalAppData.instance.GetUnitIcon("gems_card", false);
		hcCard.gameObject.SetActive(true);
		hcCard.init(s, 0, false);
		hcCard.anim.SetTrigger("card_go");
		normalCardSound.Play();
		nameTF.text = StringUtility.GetLocalizedString("hc");
		amountTF.text = "+" + data.hc;
		upgradeData.gameObject.SetActive(false);
		showUnitField();
		showedHC = true;
	}

	/// <summary>
	/// Resets the per-opening flags, then instantiates one hidden card under cardHolder per reward
	/// card. Only the first cardOverviewCards.Length rewards also fill an overview slot.
	/// </summary>
	private void SetUpCards()
	{
		scCard.gameObject.SetActive(false);
		hcCard.gameObject.SetActive(false);
		showedHC = false;
		cardOverview.gameObject.SetActive(false);
		overviewShowing = false;
		blockInput = false;
		for (int i = 0; i < cardOverviewCards.Length; i++)
		{
			cardOverviewCards[i].gameObject.SetActive(false);
		}

		cardsToDisplay = new LootBoxCardHandler[data.cards.Length];
		for (int i = 0; i < data.cards.Length; i++)
		{
			cardsToDisplay[i] = Instantiate(cardPrefab, cardHolder).GetComponent<LootBoxCardHandler>();
			Sprite s = GlobalAppData.instance.GetUnitIcon(data.cards[i].id, false);
			int r = GlobalAppData.instance.unitsDictionary[data.cards[i].id].rarity;
			cardsToDisplay[i].init(s, r, false);
			cardsToDisplay[i].gameObject.SetActive(false);
			if (i < cardOverviewCards.Length)
			{
				UpgradeInformation upgradeInfo = GlobalAppData.instance.GetUpgradeInfo(data.cards[i].id);
				// New means level 1 with the owned count equal to the amount just granted, e.g.
				// owned 3 after receiving 3; owned 5 after receiving 3 is not new.
				bool isNewCard = upgradeInfo.cardInfo.level == 1 && upgradeInfo.cardInfo.owned - data.cards[i].amount == 0;
				cardOverviewCards[i].init(s, r, isNewCard);
				cardOverviewCards[i].setAmount(data.cards[i].amount);
				cardOverviewCards[i].gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Example with sc 100, hc 5 and two cards: successive taps show gems, card 0, card 1, then
	/// schedule the overview.
	/// </summary>
	private void ShowUnit()
	{
		// While the box is still in its opening animation, a tap only triggers the box to open.
		if(luckyBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("lucky_box_ani_01"))
		{
			luckyBoxAnimator.SetTrigger("lucky_box_now");
		}
		else if (data.hc > 0 && !showedHC)
		{
			scCard.anim.SetTrigger("card_die");
			// When gems are the last item, the next tap closes the flow without an overview.
			ShowGems();
		}
		else
		{
			// Without gems the coins card is still visible, so it is removed before the first unit
			// card.
			if(data.hc == 0)
			{
				scCard.anim.SetTrigger("card_die");
			}
			if (counter < cardsToDisplay.Length)
			{
				luckyBoxAnimator.SetTrigger("lucky_box_now");
				if (counter != 0)
				{
					cardsToDisplay[counter - 1].GetComponent<Animator>().SetTrigger("card_die");
				}
				else if (data.hc > 0 && showedHC)
				{
					hcCard.anim.SetTrigger("card_die");
				}
				cardsToDisplay[counter].gameObject.SetActive(true);
				cardsToDisplay[counter].GetComponent<Animator>().SetTrigger("card_go");
				nameTF.text = StringUtility.GetLocalizedString(data.cards[counter].id + "_name");
				amountTF.text = "+" + data.cards[counter].amount;
				upgradeData.gameObject.SetActive(true);
				upgradeData.Initialise(data.cards[counter].id);
				showUnitField();

				UpgradeInformation upgradeInfo = GlobalAppData.instance.GetUpgradeInfo(data.cards[counter].id);
				newCardDisplay.SetActive(upgradeInfo.cardInfo.level == 1 && upgradeInfo.cardInfo.owned - data.cards[counter].amount == 0);
				if (GlobalAppData.instance.unitsDictionary[data.cards[counter].id].rarity == 0)
				{
					normalCardSound.Play();
				}
				else
				{
					rareCardSound.Play();
				}
				counter++;
			}
			else if (data.cards.Length > 0)
			{
				// After the last card, input is blocked until showOverview runs 0.5 seconds later
				// through Invoke by name.
				cardsToDisplay[counter - 1].GetComponent<Animator>().SetTrigger("card_die");
				blockInput = true;
				Invoke("showOverview", 0.5f);
			}
			else
			{
				// Boxes without unit cards end here without an overview.
				Complete();
			}
		}
	}

	private void showUnitField()
	{
		UIItemField.gameObject.SetActive(true);
	}

	/// <summary>
	/// Clears and hides the item text before ShowUnit shows the next item.
	/// </summary>
	private void DestroyOpenCard()
	{
		amountTF.text = string.Empty;
		nameTF.text = string.Empty;
		UIItemField.gameObject.SetActive(false);
		bonusTF.text = string.Empty;
		ShowUnit();
	}

	/// <summary>
	/// Destroys the prebuilt cards, so cardsToDisplay must not be used until SetUpCards rebuilds
	/// it; coin and gem totals appear only when above zero.
	/// </summary>
	private void showOverview()
	{
		blockInput = false;
		for (int i = cardsToDisplay.Length - 1; i >= 0; i--)
		{
			Destroy(cardsToDisplay[i].gameObject);
		}
		scCard.gameObject.SetActive(false);
		hcCard.gameObject.SetActive(false);
		int sc = data.sc;
		int hc = data.hc;
		if (sc > 0)
		{
			cardOverviewSCDisplay.SetActive(true);
			cardOverviewSCTF.text = "+" + sc;
		}
		else
		{
			cardOverviewSCDisplay.SetActive(false);
		}
		if (hc > 0)
		{
			cardOverviewHCDisplay.SetActive(true);
			cardOverviewHCTF.text = "+" + hc;
		}
		else
		{
			cardOverviewHCDisplay.SetActive(false);
		}

		cardOverview.gameObject.SetActive(true);
		overviewShowing = true;
		luckyBoxAnimator.SetTrigger("lucky_box_done");
	}

	private void Complete()
	{
		if (callback != null)
			callback();

		UIOverlay.SetActive(false);
	}

	public void OnClick()
	{
		if (blockInput)
			return;

		if (overviewShowing)
			Complete();
		else
			DestroyOpenCard();
	}
}
