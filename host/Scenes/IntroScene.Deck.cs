// IntroScene's deck part: the deck screen (the active hand, the card list, the selected card, the deck button),
// the card info and card upgrade popups, the commander info and commander select popups, the deck select popup,
// and the popups that hang on UIManager: the new commander, player profile, level-up and arena-up popups, with
// the arena overview that the fight screen's arena name opens.
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static partial class IntroScene
{
	/// <summary>
	/// Builds the deck screen first, because its card info popup is shared by the new commander
	/// popup. The menu popups follow. RaisePopups runs again at the end because every popup added
	/// after DeckScreen's own call becomes a later sibling on the canvas and would otherwise cover
	/// the card info.
	/// </summary>
	static partial void DeckAndCards(UIManager ui, RectTransform canvas, DeckScreenHandler deck)
	{
		CardInfoPopupHandler cardInfo = DeckScreen(canvas, deck);
		Set(ui, "newCommanderPopup", CommanderPopup("NewCommanderPopup", canvas, cardInfo));
		MenuPopups(ui, canvas);
		RaisePopups(cardInfo);
	}

	/// <summary>The deck screen's fields and the popups it opens: the card info with the card upgrade result, the
	/// commander info, commander select and deck select popups. Returns the card info, which other popups open.</summary>
	internal static CardInfoPopupHandler DeckScreen(RectTransform canvas, DeckScreenHandler deck)
	{
		// The upgrade popup is built first, since the card info holds it as upgradePopup.
		// RaisePopups also finds it by the name CardUpgradePopup under the same canvas, so that
		// name must stay.
		CardUpgradePopupHandler upgradePopup = Add<CardUpgradePopupHandler>("CardUpgradePopup", canvas, false);
		Set(upgradePopup, "unitCard", Card("Card", upgradePopup.transform, false));
		Set(upgradePopup, "unitName", Text("Name", upgradePopup.transform));
		Set(upgradePopup, "coreStats", CoreStats(upgradePopup.transform));
		Set(upgradePopup, "weaponDisplayElements", Weapons(upgradePopup.transform));
		// The level display shows the level text and the cards still needed, both as a fill bar
		// and as a count.
		UpgradePopupLevelDisplay level = Add<UpgradePopupLevelDisplay>("Level", upgradePopup.transform);
		Set(level, "levelTF", Text("Text", level.transform));
		Set(level, "cardsNeededFillBar", Add<Image>("Bar", level.transform));
		Set(level, "cardsNeededTF", Text("Cards", level.transform));
		Set(upgradePopup, "levelDisplay", level);
		Button("Close", upgradePopup.transform, upgradePopup.Close, "OK");

		CardInfoPopupHandler cardInfo = Add<CardInfoPopupHandler>("CardInfoPopup", canvas, false);
		Transform info = cardInfo.transform;
		Set(cardInfo, "unitIconHolder", Card("Card", info, false));
		Set(cardInfo, "unitNameTF", Text("Name", info));
		Set(cardInfo, "unitDescriptionTF", Text("Description", info));
		Image rarity = Add<Image>("Rarity", info);
		Set(cardInfo, "rarityColorDisplay", rarity);
		Set(cardInfo, "rarityTF", Text("Text", rarity.transform));
		// Select and upgrade go through OnButtonPressed with string keys. The cost group is a
		// child of the upgrade button and holds the card and coin costs.
		Set(cardInfo, "selectionButton", Button("Select", info, () => cardInfo.OnButtonPressed("select"), "Use"));
		Button upgrade = Button("Upgrade", info, () => cardInfo.OnButtonPressed("upgrade"), "Upgrade");
		Set(cardInfo, "upgradeButton", upgrade);
		GameObject cost = Object("Cost", upgrade.transform, false);
		Set(cardInfo, "upgradeInfoDisplay", cost);
		Set(cardInfo, "upgradeCardCostTF", Text("Cards", cost.transform));
		Set(cardInfo, "upgradeSCCostTF", Text("Coins", cost.transform));
		Set(cardInfo, "coreUnitStatDisplayHandler", CoreStats(info));
		Set(cardInfo, "weaponDisplayElements", Weapons(info));
		Set(cardInfo, "upgradePopup", upgradePopup);
		Button("Close", info, () => cardInfo.OnButtonPressed("close"), "Close");

		// The commander info popup shares the card info popup, as the new commander popup made in
		// DeckAndCards does.
		CommanderInfoPopupHandler commanderInfo = CommanderPopup("CommanderInfoPopup", canvas, cardInfo);

		SelectCommanderPopupHandler selectCommander = Add<SelectCommanderPopupHandler>("SelectCommanderPopup", canvas, false);
		Set(selectCommander, "cardScrollerContent", Add<GridLayoutGroup>("Commanders", selectCommander.transform));
		// The commander card is built clickable, so Card<T> has already added its Button;
		// GetComponent finds that Button and it is stored as selectButton.
		Engine.RegisterPrefab("Scene/CommanderCard", () =>
		{
			CommanderCardHandler card = Card<CommanderCardHandler>("CommanderCard", null, true);
			Set(card, "selectButton", card.GetComponent<Button>());
			Wire(card, 1);
			return card.gameObject;
		});
		Set(selectCommander, "UnitCardPrefab", Resources.Load<CommanderCardHandler>("Scene/CommanderCard"));
		Button("Close", selectCommander.transform, selectCommander.ClosePopup, "Close");

		HandSelectPopupHandler handSelect = Add<HandSelectPopupHandler>("DeckSelectPopup", canvas, false);
		// There are five deck tabs, each with a create tab beside it. Their labels run 01 to 05
		// through ToString("00").
		Button[] tabs = new Button[5], newTabs = new Button[5];
		for (int i = 0; i < tabs.Length; i++)
		{
			// The loop variable is copied so that each lambda keeps its own index. Capturing i
			// itself would give every tab the value 5 once the loop ends.
			int index = i;
			tabs[i] = Button("Deck" + (i + 1), handSelect.transform, () => handSelect.SelectTab(index), (i + 1).ToString("00"));
			newTabs[i] = Button("NewDeck" + (i + 1), handSelect.transform, () => handSelect.CreateNewHand(index), "+");
		}
		Set(handSelect, "handTabs", tabs);
		Set(handSelect, "createHandTabs", newTabs);
		Set(handSelect, "handDisplay", Hand("Hand", handSelect.transform));
		Set(handSelect, "deckDisplay", Text("DeckNumber", handSelect.transform));
		Button("Select", handSelect.transform, handSelect.OnSelectClicked, "OK");

		// The deck screen: the hand on top, the collection below, replaced by the selected card while one is chosen.
		Transform screen = deck.transform;
		// The hand, the collection grid and the selected card view hang on the deck screen, while
		// the popups it opens stay on the canvas.
		Set(deck, "handDisplay", Hand("Hand", screen));
		Set(deck, "cardInfoDisplay", cardInfo);
		Set(deck, "commanderInfoDisplay", commanderInfo);
		Set(deck, "selectCommanderPopup", selectCommander);
		Set(deck, "handSelectPopupHandler", handSelect);
		// The Decks button opens the deck select popup, and the DeckNumber text under it is what
		// the screen stores as currentSelectedDeckTF.
		Set(deck, "currentSelectedDeckTF", Text("DeckNumber", Button("Decks", screen, deck.OpenSelectHandPopup).transform));
		Set(deck, "cardCountTF", Text("CardCount", screen));
		Set(deck, "cardScrollerContent", Add<GridLayoutGroup>("Cards", screen));
		// Collection cards are clickable tiles, registered as a prefab before they are loaded.
		Engine.RegisterPrefab("Scene/DeckCard", () => Card("DeckCard", null, true).gameObject);
		Set(deck, "UnitCardPrefab", Resources.Load<CardHandler>("Scene/DeckCard"));
		GameObject selected = Object("SelectedCard", screen, false);
		Set(deck, "selectedStateUI", selected);
		Set(deck, "selectedUnitDisplay", Card("Card", selected.transform, false));
		Button("Cancel", selected.transform, deck.CloseCardSelectUI, "Cancel");
		// Raised here so that the card info and upgrade popups sit above the commander and deck
		// select popups made earlier in this method.
		RaisePopups(cardInfo);
		return cardInfo;
	}

	/// <summary>The popups that hang on UIManager: player profile, level-up, arena-up and the arena overview.</summary>
	static void MenuPopups(UIManager ui, RectTransform canvas)
	{
		// Text objects are named by Label from their fields, so playerNameTF gives PlayerName and
		// playerIDTF gives PlayerID.
		PlayerProfilePopup profile = Add<PlayerProfilePopup>("ProfilePopup", canvas, false);
		Transform p = profile.transform;
		foreach (string field in new[] { "playerNameTF", "playerIDTF", "clanNameTF", "clanRankTF", "medalsAmountTF", "arenaTF", "campaignTF", "campaignProgressTF" })
			Set(profile, field, Text(Label(field), p));
		Set(profile, "clanEmblemHolder", Add<Image>("ClanEmblem", p));
		Text[] stats = new Text[4];
		for (int i = 0; i < stats.Length; i++) stats[i] = Text("Stat" + (i + 1), p);
		Set(profile, "statsTF", stats);
		Set(profile, "handDisplay", Hand("Hand", p));
		Button("Close", p, profile.Close, "Close");
		Set(ui, "playerProfilePopup", profile);
		// The header's profile summary opens the player's own profile.
		FightScreenHandler fight = canvas.GetComponentInChildren<FightScreenHandler>(true);
		Transform summary = canvas.Find("Header/Profile");
		(summary.GetComponent<Button>() ?? summary.gameObject.AddComponent<Button>()).onClick.AddListener(() => fight.OnButtonPressed("profile"));

		PlayerLevelUpPopupHandler levelUp = Add<PlayerLevelUpPopupHandler>("LevelUpPopup", canvas, false);
		foreach (string field in new[] { "levelTF", "heroUnitLevelTF", "lootChestsPerDayTF", "messageTF" })
			Set(levelUp, field, Text(Label(field), levelUp.transform));
		Button("Close", levelUp.transform, () => levelUp.gameObject.SetActive(false), "OK");
		// UIManager keeps the level-up popup as its GameObject, while the profile and arena-up
		// popups are stored as their handlers.
		Set(ui, "playerLevelUpPopup", levelUp.gameObject);

		ArenaUpPopupHandler arenaUp = Add<ArenaUpPopupHandler>("ArenaUpPopup", canvas, false);
		Transform a = arenaUp.transform;
		foreach (string field in new[] { "arenaTF", "arenaLevelTF", "towerLevelTF", "commonRequestAmountTF", "rareRequestAmountTF",
			"commonDonateAmountTF", "rareDonateAmountTF", "perviousArenaTF", "nextArenaTF" })
			Set(arenaUp, field, Text(Label(field), a));
		Set(arenaUp, "nextArenaMedalIcon", Object("NextArenaMedal", a));
		// The arena-up popup holds four card tiles that are not clickable.
		CardHandler[] newCards = new CardHandler[4];
		for (int i = 0; i < newCards.Length; i++) newCards[i] = Card("NewCard" + (i + 1), a, false);
		Set(arenaUp, "newCards", newCards);
		Button("Close", a, arenaUp.Close, "OK");
		Set(ui, "arenaUpPopupHandler", arenaUp);

		ArenaOverviewPopupHandler overview = Add<ArenaOverviewPopupHandler>("ArenaOverviewPopup", canvas, false);
		Set(overview, "arenaListContainer", Object("Arenas", overview.transform).transform);
		// Each arena row has six texts plus three mode texts created inactive, and gameModesTF
		// holds all three mode texts.
		Engine.RegisterPrefab("Scene/ArenaListElement", () =>
		{
			ArenaListElementsHandler row = Object("Arena", null, true, true).AddComponent<ArenaListElementsHandler>();
			foreach (string field in new[] { "arenaTF", "medalsRequiredTF", "requestCommonTF", "requestRareTF", "donateCommonTF", "donateRareTF" })
				Set(row, field, Text(Label(field), row.transform));
			Text[] modes = new Text[3];
			for (int i = 0; i < modes.Length; i++) (modes[i] = Text("Mode" + (i + 1), row.transform)).gameObject.SetActive(false);
			Set(row, "gameModesTF", modes);
			return row.gameObject;
		});
		Set(overview, "arenaListPrefab", Resources.Load<ArenaListElementsHandler>("Scene/ArenaListElement"));
		Button("Close", overview.transform, () => overview.gameObject.SetActive(false), "Close");
		// The fight screen's Arena object gets a new Button, and clicking it only activates the
		// overview.
		fight.transform.Find("Arena").gameObject.AddComponent<Button>().onClick.AddListener(() => overview.gameObject.SetActive(true));
	}

	/// <summary>The colours of the cards' rarities, the hero and a blocked card.</summary>
	internal static GlobalColors Colors()
	{
		// The rarity colours are a four-entry array in the order given. The hero's colour is
		// orange (1, 0.5, 0) and a blocked card's is red.
		GlobalColors colors = Add<GlobalColors>("GlobalColors");
		colors.blockedColor = Color.red;
		colors.heroUnitColor = new Color(1f, 0.5f, 0f);
		colors.rarityColors = new[] { Color.white, new Color(0f, 0.4f, 1f), new Color(0.6f, 0f, 0.8f), new Color(1f, 0.8f, 0f) };
		return colors;
	}

	/// <summary>The card info opens over the commander popups, the upgrade result over the card info.</summary>
	static void RaisePopups(CardInfoPopupHandler cardInfo)
	{
		// In Unity's UI, later siblings draw over earlier ones. Moving the card info last and then
		// the upgrade popup after it puts the upgrade result above the card info, and both above
		// every other popup on the canvas.
		cardInfo.transform.SetAsLastSibling();
		cardInfo.transform.parent.Find("CardUpgradePopup").SetAsLastSibling();
	}

	/// <summary>A card tile; a clickable one is a button that calls CardHandler.OnClick.</summary>
	static CardHandler Card(string name, Transform parent, bool clickable)
	{
		CardHandler card = Card<CardHandler>(name, parent, clickable);
		Wire(card, 1);
		return card;
	}

	static T Card<T>(string name, Transform parent, bool clickable) where T : CardHandler
	{
		// Every tile has an Image on its own object and an Icon child, but only a clickable one
		// gets a Button, which calls the tile's OnClick. The cost and level groups are made with
		// the false flag and each holds its own text.
		T card = Object(name, parent, true, true).AddComponent<T>();
		card.gameObject.AddComponent<Image>();
		if (clickable) card.gameObject.AddComponent<Button>().onClick.AddListener(card.OnClick);
		Set(card, "iconHolder", Add<Image>("Icon", card.transform));
		GameObject cost = Object("Cost", card.transform, false);
		Set(card, "costDisplay", cost);
		Set(card, "costTF", Text("Text", cost.transform));
		GameObject level = Object("Level", card.transform, false);
		Set(card, "levelDisplay", level);
		Set(card, "levelTF", Text("Text", level.transform));
		Set(card, "levelLocalisation", Entry("level"));
		Set(card, "unlockArenaLocalisation", Entry("arena"));
		return card;
	}

	/// <summary>A text's object name from its field: "playerNameTF" is PlayerName.</summary>
	static string Label(string field)
	{
		// Uppercases the first letter and drops the last two characters. For example, playerNameTF
		// has 12 characters, Substring(1, 9) gives layerName, and the result is PlayerName. A
		// field shorter than three characters makes this throw.
		return char.ToUpperInvariant(field[0]) + field.Substring(1, field.Length - 3);
	}

	/// <summary>A hand: the commander, its hero and special unit, and the eight cards, which pass their slot's index.</summary>
	static HandDisplayHandler Hand(string name, Transform parent)
	{
		HandDisplayHandler hand = Add<HandDisplayHandler>(name, parent);
		// The commander, hero and special slots are clickable tiles. The eight hand cards are
		// named Card1 to Card8, but their index field holds 0 to 7.
		Set(hand, "currentGeneral", Card("Commander", hand.transform, true));
		Set(hand, "currentHeroUnit", Card("Hero", hand.transform, true));
		Set(hand, "currentSpecialUnit", Card("Special", hand.transform, true));
		CardHandler[] cards = new CardHandler[8];
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i] = Card("Card" + (i + 1), hand.transform, true);
			Set(cards[i], "index", i);
		}
		Set(hand, "currentPlayerHand", cards);
		Set(hand, "commanderNameTF", Text("CommanderName", hand.transform));
		Set(hand, "averageCostTF", Text("AverageCost", hand.transform));
		return hand;
	}

	static CommanderInfoPopupHandler CommanderPopup(string name, Transform parent, CardInfoPopupHandler cardInfo)
	{
		CommanderInfoPopupHandler popup = Add<CommanderInfoPopupHandler>(name, parent, false);
		Transform t = popup.transform;
		Set(popup, "commanderDisplay", Card("Commander", t, false));
		Set(popup, "heroUnitDisplay", Card("Hero", t, true));
		Set(popup, "commanderNameTF", Text("Name", t));
		Set(popup, "commanderDescTF", Text("Description", t));
		Set(popup, "commanderAbilityDescTF", Text("Ability", t));
		Set(popup, "changeButton", Button("Change", t, () => popup.OnButtonPressed("select"), "Change"));
		Set(popup, "cardInfoDisplay", cardInfo);
		Button("Close", t, () => popup.OnButtonPressed("close"), "Close");
		return popup;
	}

	static CoreStatsDisplayHandler CoreStats(Transform parent)
	{
		// Builds six stat rows, each made by StatElement from its field name.
		CoreStatsDisplayHandler stats = Add<CoreStatsDisplayHandler>("Stats", parent);
		foreach (string field in new[] { "healthStat", "deployTimeStat", "lifeTimeStat", "speedStat", "countStat", "spawnLevelStat" })
			Set(stats, field, StatElement(field, stats.transform));
		return stats;
	}

	static WeaponDisplayElement[] Weapons(Transform parent)
	{
		// Builds two weapon elements, each made with the false flag, holding a name text and seven
		// stat rows.
		WeaponDisplayElement[] weapons = new WeaponDisplayElement[2];
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i] = Add<WeaponDisplayElement>("Weapon" + (i + 1), parent, false);
			Set(weapons[i], "weaponNameTF", Text("Name", weapons[i].transform));
			foreach (string field in new[] { "rangeStat", "fireRateStat", "damageStat", "towerDamageStat", "areaDamageRadiusStat", "healAmountStat", "DPSStat" })
				Set(weapons[i], field, StatElement(field, weapons[i].transform));
			Wire(weapons[i], 1);
		}
		return weapons;
	}

	/// <summary>Stats shown with their decimals; the others (health, damage, counts) as whole numbers.</summary>
	const string DecimalStats = "deployTimeStat lifeTimeStat speedStat rangeStat fireRateStat areaDamageRadiusStat";

	/// <summary>A stat row named after its field without "Stat" (Health, Damage...), with its value and difference.</summary>
	static StatDisplayElement StatElement(string field, Transform parent)
	{
		// Drops the first character and the last four (Stat), then puts the uppercased first
		// character back. For example, healthStat has 10 characters, Substring(1, 5) gives ealth,
		// and the result is Health; DPSStat gives DPS.
		string name = field.Substring(0, 1).ToUpperInvariant() + field.Substring(1, field.Length - 5);
		StatDisplayElement stat = Add<StatDisplayElement>(name, parent);
		Set(stat, "valueTF", Text("Value", stat.transform));
		Set(stat, "diffTF", Text("Diff", stat.transform));
		// The test is a substring search in the space-separated list. healthStat is absent, so
		// showNoDecimal is true; rangeStat is present, so its value keeps decimals. Any field name
		// contained in a listed one would also count as having decimals.
		Set(stat, "showNoDecimal", !DecimalStats.Contains(field));
		return stat;
	}
}
