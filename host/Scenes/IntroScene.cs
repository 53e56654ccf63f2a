// IntroScene, the main menu: UIManager with its screens (store, deck, fight, clan, replay) in the scrolling
// container, the header, the footer's navigation buttons, the popups and overlays; the name entry popup and the
// closing tutorial line for a player without a name. Fields that only later jobs read are filled by Wire.
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static partial class IntroScene
{
	public const string Name = "IntroScene";

	/// <summary>Navigation index of each screen, in the canvas group order (index + 2) the scroll manager uses.</summary>
	static readonly string[] ScreenNames = { "Store", "Deck", "Fight", "Clan", "Replay" };

	/// <summary>The footer's strip along the bottom of the screen, up to this corner (fractions of the screen).</summary>
	static readonly Vector2 FooterTop = new Vector2(1f, 0.1f);

	public static void Build()
	{
		Camera backgroundCamera = Add<Camera>("BackgroundCamera");
		Camera mainCamera = Add<Camera>("Main Camera");
		mainCamera.tag = "MainCamera";

		Colors();

		RectTransform canvas = Canvas("MenuCanvas");
		UIManager ui = canvas.gameObject.AddComponent<UIManager>();
		Set(ui, "BackgroundCamera", backgroundCamera);
		Set(ui, "MainCamera", mainCamera);
		Set(ui, "RectMast", canvas.gameObject.AddComponent<RectMask2D>());

		MenuScreenScrollManager navigation = Add<MenuScreenScrollManager>("Screens", canvas, false);
		// The screens' container has the screen's rect, so a drag over the menu reaches it.
		ScreenRect(navigation.transform);
		ScreenHandlerBase[] screens =
		{
			Screen<StoreScreenHandler>(navigation, -2),
			Screen<DeckScreenHandler>(navigation, -1),
			Screen<FightScreenHandler>(navigation, 0),
			Screen<ClanScreenHandler>(navigation, 1),
			Screen<ReplayScreenHandler>(navigation, 2),
		};
		Set(navigation, "screens", screens);
		Set(navigation, "screenAnimCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		// The back button's quit confirmation.
		Set(navigation, "closeGameHeader", Entry("Popup_CloseGameHeader"));
		Set(navigation, "closeGameBody", Entry("Popup_CloseGameBody"));
		Set(ui, "screens", screens);
		Set(ui, "screenNavigationManager", navigation);

		HeaderHandler header = Add<HeaderHandler>("Header", canvas, false);
		XPDisplayHandler xp = Add<XPDisplayHandler>("XP", header.transform);
		Set(xp, "lvlTF", Text("Level", xp.transform));
		Set(xp, "xpTF", Text("Points", xp.transform));
		Set(xp, "xpFillBar", Add<Image>("Bar", xp.transform));
		Set(header, "xpDisplay", xp);
		Set(header, "scDisplay", Stat("Coins", header.transform));
		Set(header, "hcDisplay", Stat("Gems", header.transform));
		Set(header, "canvas", canvas);
		Set(ui, "headerInstance", header);
		// The header's profile summary, which the fight screen fills.
		ProfileInfoHandler profile = Add<ProfileInfoHandler>("Profile", header.transform);
		Set(profile, "nameTF", Text("Name", profile.transform));
		Set(profile, "trophiesCountTF", Text("Trophies", profile.transform));
		Set(profile, "clanNameTF", Text("Clan", profile.transform));
		Set(profile, "clanEmblemHolder", Add<Image>("ClanEmblem", profile.transform));
		Set(screens[2], "profileDisplay", profile);

		Set(screens[2], "arenaNameTF", Text("Arena", screens[2].transform));
		// The fight screen's four box slots.
		LootboxInventoryHandler boxes = Add<LootboxInventoryHandler>("LootBoxes", screens[2].transform);
		LootBoxUnlockDisplay[] slots = new LootBoxUnlockDisplay[4];
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i] = Add<LootBoxUnlockDisplay>("Slot" + (i + 1), boxes.transform);
			Wire(slots[i], 2);
		}
		Set(boxes, "inventory", slots);
		Set(screens[2], "lootBoxInventory", boxes);
		// The fight screen's boxes: the free box and the battle box with its three collectable boxes.
		LootCrateDisplayHandler crates = Add<LootCrateDisplayHandler>("Crates", screens[2].transform);
		Set(crates, "freeChestButton", Button("FreeBox", crates.transform, crates.OnFreeChestClick));
		Set(crates, "freeChestTimeRemainingTF", Text("Timer", crates.transform.Find("FreeBox")));
		LocalisationEntry freeText = ScriptableObject.CreateInstance<LocalisationEntry>();
		freeText.name = "lootbox_free";
		Set(crates, "freeChestLocalisationEntry", freeText);
		Set(crates, "battleChestButton", Button("BattleBox", crates.transform, crates.OnBattleChestClick));
		Set(crates, "battleChestResetTimerTF", Text("Timer", crates.transform.Find("BattleBox")));
		GameObject[] collectable = new GameObject[3], highlights = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			collectable[i] = Object("Box" + (i + 1), crates.transform.Find("BattleBox"));
			highlights[i] = Object("Highlight", collectable[i].transform, false);
		}
		Set(crates, "battleBoxCollectable", collectable);
		Set(crates, "battleBoxHighlights", highlights);
		Wire(crates, 1);
		Set(screens[2], "lootCrateDisplay", crates);
		// The fight screen's challenge button: the current challenge's name, or locked.
		ChallengeButtonHandler challenge = Add<ChallengeButtonHandler>("Challenge", screens[2].transform);
		challenge.gameObject.AddComponent<Button>().onClick.AddListener(challenge.OnClick);
		Set(challenge, "challengeNameTF", Text("Name", challenge.transform));
		Set(challenge, "LockedDisplay", Object("Locked", challenge.transform, false));
		Set(challenge, "lockedTF", Text("Text", challenge.transform.Find("Locked")));
		Set(challenge, "livesDisplay", new Image[0]);
		Set(screens[2], "challengeButton", challenge);
		// The store's card: its currency icons stand in the order of CurrencyType.
		Engine.RegisterPrefab("Scene/StoreCard", () =>
		{
			StoreCardHandler card = Object("StoreCard", null, true, true).AddComponent<StoreCardHandler>();
			Set(card, "currencyIcons", new[] { Add<Image>("Coin", card.transform), Add<Image>("Gem", card.transform) });
			Wire(card, 2);
			return card.gameObject;
		});
		Set(screens[0], "UnitCardPrefab", Resources.Load<StoreCardHandler>("Scene/StoreCard"));
		// The store's first-time buyer pack: coins, gems and its box.
		FirstTimeBuyerPackHandler starterPack = Add<FirstTimeBuyerPackHandler>("StarterPack", screens[0].transform);
		Set(starterPack, "rewardTFs", new[] { Text("Coins", starterPack.transform), Text("Gems", starterPack.transform), Text("Box", starterPack.transform) });
		Set(starterPack, "firstTimeBuyerPackElements", new[] { starterPack.gameObject });
		Button("Buy", starterPack.transform, ((StoreScreenHandler)screens[0]).FirstTimeBuyerButtonClicked, "Buy");
		Wire(starterPack, 0);
		Set(screens[0], "firstTimeBuyerPackHandler", starterPack);

		GameObject footer = Object("Footer", canvas, false);
		Stretch(footer, Vector2.zero, FooterTop);
		FooterButtonHandler[] footerButtons = new FooterButtonHandler[ScreenNames.Length];
		for (int i = 0; i < ScreenNames.Length; i++)
		{
			int index = i - 2;
			footerButtons[i] = Button(ScreenNames[i] + "Button", footer.transform, () => ui.OnButtonPressed(index), ScreenNames[i])
				.gameObject.AddComponent<FooterButtonHandler>();
			Set(footerButtons[i], "animations", new Animator[0]);
		}
		Set(navigation, "footerButtons", footerButtons);
		Set(ui, "footer", footer);
		// The footer lock: an image over the footer's strip that takes its taps and drags.
		GameObject footerBlocker = Object("FooterBlocker", canvas, false);
		Stretch(footerBlocker, Vector2.zero, FooterTop).gameObject.AddComponent<Image>();
		Set(ui, "FooterBlocker", footerBlocker);

		PopupManager popups = Add<PopupManager>("Popups", canvas);
		Set(popups, "overlay", Object("Overlay", popups.transform, false));
		PopupMessageHandler message = Add<PopupMessageHandler>("MessagePopup", popups.transform, false);
		Set(message, "headerTF", Text("Header", message.transform));
		Set(message, "bodyTF", Text("Body", message.transform));
		Button("OK", message.transform, () => message.OnClick(true), "OK");
		Set(message, "cancelButton", Button("Cancel", message.transform, () => message.OnClick(false), "Cancel"));
		Set(popups, "messagePopup", message);
		Set(ui, "popupManager", popups);

		EnterNamePopup namePopup = Add<EnterNamePopup>("EnterNamePopup", canvas, false);
		InputField input = Add<InputField>("NameInput", namePopup.transform);
		input.textComponent = Text("Text", input.transform);
		input.onEndEdit.AddListener(text => namePopup.OnEditComplete());
		Set(namePopup, "input", input);
		Set(namePopup, "nameConfirmButton", Button("Confirm", namePopup.transform, namePopup.SetPlayerName, "OK"));
		Set(ui, "usernameEntryPopup", namePopup);

		Set(ui, "endOfNUFTalkingHead", TalkingHead("TalkingHead", canvas));

		RaycastBlockerHandler blocker = Add<RaycastBlockerHandler>("RaycastBlocker", canvas, false);
		blocker.LoadingSpinner = Object("Spinner", blocker.transform);
		Set(ui, "RaycastBlocker", blocker);
		Set(ui, "loadingOverlay", Object("LoadingOverlay", canvas));

		// Each job's part of the menu, in its own file (IntroScene.<Part>.cs), before the rest is wired.
		StoreAndBoxes(ui, canvas, (StoreScreenHandler)screens[0], (FightScreenHandler)screens[2]);
		DeckAndCards(ui, canvas, (DeckScreenHandler)screens[1]);
		Clans(ui, canvas, (ClanScreenHandler)screens[3]);
		MenuServices(ui, canvas, header, (FightScreenHandler)screens[2]);
		MatchAndCampaign((FightScreenHandler)screens[2]);
		ToolsScenes.DebugMenu(canvas);

		Wire(ui, 2);
		Wire(header, 1);
		foreach (ScreenHandlerBase screen in screens) Wire(screen, 4);
	}

	/// <summary>A hidden talking-head popup: its dialogue box with the message and the button that closes it.</summary>
	static TalkingHeadUIPopupHandler TalkingHead(string name, RectTransform canvas)
	{
		TalkingHeadUIPopupHandler talkingHead = Add<TalkingHeadUIPopupHandler>(name, canvas, false);
		TutorialDialogueBoxHandler dialogueBox = Add<TutorialDialogueBoxHandler>("DialogueBox", talkingHead.transform);
		Set(dialogueBox, "messageTF", Text("Message", dialogueBox.transform));
		Set(talkingHead, "dialogueBox", dialogueBox);
		Set(talkingHead, "closeVolume", Button("Continue", talkingHead.transform, () => talkingHead.ClosePopup()).gameObject);
		return talkingHead;
	}

	static partial void StoreAndBoxes(UIManager ui, RectTransform canvas, StoreScreenHandler store, FightScreenHandler fight);
	static partial void DeckAndCards(UIManager ui, RectTransform canvas, DeckScreenHandler deck);
	static partial void Clans(UIManager ui, RectTransform canvas, ClanScreenHandler clan);
	static partial void MenuServices(UIManager ui, RectTransform canvas, HeaderHandler header, FightScreenHandler fight);
	static partial void MatchAndCampaign(FightScreenHandler fight);

	static T Screen<T>(MenuScreenScrollManager navigation, int index) where T : ScreenHandlerBase
	{
		T screen = Add<T>(ScreenNames[index + 2] + "Screen", navigation.transform);
		screen.gameObject.AddComponent<CanvasGroup>();
		// Each screen has the screen's rect, 1000 units from the next as the scroll manager slides them, with a blank
		// background that takes the drags over it.
		ScreenRect(screen.transform).anchoredPosition = new Vector2(index * 1000f, 0f);
		screen.gameObject.AddComponent<Image>();
		Set(screen, "index", index);
		return screen;
	}

	static RectTransform ScreenRect(Transform transform)
	{
		RectTransform rect = (RectTransform)transform;
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.sizeDelta = Vector2.zero;
		return rect;
	}

	static StatHandler Stat(string name, Transform parent)
	{
		StatHandler stat = Add<StatHandler>(name, parent);
		Set(stat, "textField", Text("Amount", stat.transform));
		return stat;
	}
}
