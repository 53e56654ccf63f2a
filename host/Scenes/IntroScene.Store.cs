// IntroScene's store and loot boxes: the store's item lists, its purchase confirmation popup and error texts, the
// store card's button; the fight screen's battle box gauge, its box slots (each its own slot number and button, its
// state objects) and the box info and unlock popup they share.
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static partial class IntroScene
{
	static partial void StoreAndBoxes(UIManager ui, RectTransform canvas, StoreScreenHandler store, FightScreenHandler fight)
	{
		// The store's lists, one content object each.
		Set(store, "cardStoreContent", Object("Cards", store.transform).transform);
		Set(store, "chestStoreContent", Object("Crates", store.transform).transform);
		Set(store, "IAPStoreContent", Object("GemBundles", store.transform).transform);
		Set(store, "softCurrencyStoreContent", Object("CoinBundles", store.transform).transform);
		Set(store, "cardOffersContent", Object("Offers", store.transform).transform);
		Set(store, "cardOfferObjects", new[] { Text("OffersTitle", store.transform, "Special offers").gameObject });
		Set(store, "remainingCardOffersTimeTF", Text("OffersTime", store.transform));
		Set(store, "remainingTimeTF", Text("ResetTime", store.transform));
		Set(store, "messagePopup", canvas.Find("Popups/MessagePopup").GetComponent<PopupMessageHandler>());
		Set(store, "errorMessageHeader", Entry("Err_header"));
		Set(store, "errorMessageStoreLoad", Entry("store_loadFailed"));
		Set(store, "errorMessagePurchaseFail", Entry("store_purchaseFailed"));
		Set(store, "errorMessageNotEnoughCurrency", Entry("store_notEnoughCurrency"));

		// A store card is tapped on its button.
		StoreCardHandler card = Resources.Load<StoreCardHandler>("Scene/StoreCard");
		card.transform.Find("button").GetComponent<Button>().onClick.AddListener(card.OnClick);

		// The purchase confirmation: the item, its description and contents, one card or all the remaining cards.
		PurchaseConfirmationHandler confirm = Add<PurchaseConfirmationHandler>("PurchasePopup", canvas, false);
		PurchasePopupCardInfoHandler info = Add<PurchasePopupCardInfoHandler>("Item", confirm.transform);
		Set(info, "currencyIcons", new[] { Add<Image>("Coin", info.transform), Add<Image>("Gem", info.transform) });
		Set(info, "priceTF", Text("Price", info.transform));
		Set(info, "itemNameTF", Text("Name", info.transform));
		GameObject cardButtons = Object("CardButtons", info.transform);
		Button("BuyOne", cardButtons.transform, () => confirm.OnConfirm(false), "Buy");
		Set(info, "firstPrizeTF", Text("Price", cardButtons.transform.Find("BuyOne")));
		Button("BuyAll", cardButtons.transform, () => confirm.OnConfirm(true), "Buy all");
		Set(info, "secondPrizeTF", Text("Price", cardButtons.transform.Find("BuyAll")));
		Set(info, "cardAmountTF", Text("Amount", cardButtons.transform.Find("BuyAll")));
		Set(info, "cardBuyingButtons", cardButtons);
		Set(info, "singleBuyingButton", Button("Buy", info.transform, () => confirm.OnConfirm(false), "Buy").gameObject);
		GameObject soldOut = Object("SoldOut", info.transform, false);
		Set(info, "noMoreCardsTF", Text("Text", soldOut.transform));
		Set(info, "noMoreCardsDisplay", soldOut);
		Wire(info, 1);
		Set(confirm, "cardInfoDisplay", info);
		Set(confirm, "descriptionText", Text("Description", confirm.transform));
		CrateContentInfoHandler crateInfo = Contents(confirm.transform);
		Set(confirm, "crateInfo", crateInfo);
		CurrencyInfoHandler coins = Add<CurrencyInfoHandler>("CoinAmount", confirm.transform);
		Set(coins, "softCurrencyAmountTF", Text("Amount", coins.transform));
		Set(confirm, "currencyInfo", coins);
		Button("Close", confirm.transform, confirm.ClosePopup, "Close");
		Set(store, "purchaseConfirmPopup", confirm);

		// The box slots' popup: start the unlock, or rush (or open) a box that is unlocking.
		LootBoxInfoAndUnlockPopupHandler boxPopup = Add<LootBoxInfoAndUnlockPopupHandler>("BoxPopup", canvas, false);
		Set(boxPopup, "luckyBoxNameTF", Text("Name", boxPopup.transform));
		GameObject startRoot = Object("Start", boxPopup.transform);
		Button("Unlock", startRoot.transform, boxPopup.OnButtonPressed, "Unlock");
		Set(boxPopup, "startOpenRoot", startRoot);
		GameObject rushRoot = Object("Rush", boxPopup.transform);
		Set(boxPopup, "timeRemainingTF", Text("Time", rushRoot.transform));
		Set(boxPopup, "costTF", Text("Cost", Button("Open", rushRoot.transform, boxPopup.OnButtonPressed).transform));
		Set(boxPopup, "rushRoot", rushRoot);
		Set(boxPopup, "crateContentDisplay", Contents(boxPopup.transform));
		Button("Close", boxPopup.transform, boxPopup.Close, "Close");
		Wire(boxPopup, 0);

		BattleBoxGauge(fight.transform.Find("Crates/BattleBox"), fight.transform.Find("Crates").GetComponent<LootCrateDisplayHandler>());

		Transform slots = fight.transform.Find("LootBoxes");
		for (int i = 0; i < slots.childCount; i++)
		{
			LootBoxUnlockDisplay slot = slots.GetChild(i).GetComponent<LootBoxUnlockDisplay>();
			Set(slot, "slot", i);
			slot.transform.Find("button").GetComponent<Button>().onClick.AddListener(slot.OnClick);
			UnityEngine.Object.Destroy(slot.transform.Find("startUnlockPopup").gameObject);
			Set(slot, "startUnlockPopup", boxPopup);
			// The box's icon and arena, its unlock time, its rush price: each in its root, as the slot shows them. The
			// time shows only with a box, so its root lies in the box's display, which an empty slot hides.
			Under(slot.transform, "timeRemainingRoot", "timeRemainingTF");
			Under(slot.transform, "boxDisplayRoot", "iconHolder", "luckyBoxArenaTF", "timeRemainingRoot");
			GameObject rush = Under(slot.transform, "rushDisplayRoot", "currencyIcon", "unlockAmountTF");
			rush.SetActive(false);
			Set(slot, "emptyStateObjects", new[] { State("Empty", slot.transform, "Empty") });
			Set(slot, "requestStateObjects", new[] { State("TapToUnlock", slot.transform, "Tap to unlock") });
			Set(slot, "progressStateObjects", new[] { State("Unlocking", slot.transform, "Unlocking"), rush });
			Set(slot, "readyStateObjects", new[] { State("Ready", slot.transform, "Open"), rush });
			Set(slot, "blockedStateObjects", new[] { State("Waiting", slot.transform, "Waiting") });
		}
	}

	/// <summary>The battle box gauge (a point a tower destroyed today, 5 a box), and each box's ready and taken icons.</summary>
	static void BattleBoxGauge(Transform battleBox, LootCrateDisplayHandler crates)
	{
		GameObject gauge = Object("Gauge", battleBox);
		ToggleGameObject[] points = new ToggleGameObject[3 * LuckyBox.LuckyBoxStatus.BattleBoxGaugePerBox];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = Add<ToggleGameObject>("Point" + (i + 1), gauge.transform);
			Set(points[i], "activeIcon", Object("On", points[i].transform, false));
			Set(points[i], "inactiveIcon", Object("Off", points[i].transform));
		}
		Set(crates, "battleChestCounters", points);
		Image[] ready = new Image[3], taken = new Image[3];
		for (int i = 0; i < 3; i++)
		{
			Transform box = battleBox.Find("Box" + (i + 1));
			ready[i] = Add<Image>("Ready", box, false);
			taken[i] = Add<Image>("Taken", box, false);
		}
		Set(crates, "battleBoxReadyIcons", ready);
		Set(crates, "battleBoxTakenIcons", taken);
	}

	static GameObject State(string name, Transform parent, string label)
	{
		GameObject state = Text(name, parent, label).gameObject;
		state.SetActive(false);
		return state;
	}

	/// <summary>Moves the named children of parent under its child root; returns the root.</summary>
	static GameObject Under(Transform parent, string root, params string[] children)
	{
		Transform rootTransform = parent.Find(root);
		foreach (string child in children) parent.Find(child).SetParent(rootTransform, false);
		return rootTransform.gameObject;
	}

	static CrateContentInfoHandler Contents(Transform parent, string name = "Contents")
	{
		CrateContentInfoHandler contents = Add<CrateContentInfoHandler>(name, parent);
		Set(contents, "softCurrencyAmountTF", Text("Coins", contents.transform));
		Set(contents, "cardAmountTF", Text("Cards", contents.transform));
		Set(contents, "guaranteedRarityDisplay", Object("Guaranteed", contents.transform));
		Set(contents, "rareCardsAmountTF", Text("Amount", Object("Rare", contents.transform).transform));
		Set(contents, "epicCardsAmountTF", Text("Amount", Object("Epic", contents.transform).transform));
		Set(contents, "legendaryCardsAmountTF", Text("Amount", Object("Legendary", contents.transform).transform));
		return contents;
	}
}
