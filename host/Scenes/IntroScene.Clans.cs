// IntroScene's clan part: the clan screen's three views (locked, join or create, the player's clan with its header,
// news feed, chat field and gift and friendly battle buttons), the create/edit, search, info, emblem, gift card and
// global ladder popups, the friendly battle popup, and the prefabs of their rows and news entries.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static partial class IntroScene
{
	/// <summary>
	/// Fills the ClanScreenHandler built elsewhere in IntroScene. The popups are created on the
	/// canvas before any field points at them, because several parts share them: the header, the
	/// global ladder and the info popup all use one ClanInfoPopup, and the info popup reuses the
	/// create popup for editing.
	/// </summary>
	static partial void Clans(UIManager ui, RectTransform canvas, ClanScreenHandler clan)
	{
		Transform screen = clan.transform;
		GameObject locked = Object("Locked", screen, false);
		Set(clan, "lockedDisplay", locked);
		Set(clan, "ClanScreenLockedTF", Text("Text", locked.transform));

		GameObject joinCreate = Object("JoinCreate", screen, false);
		// These buttons are not stored on the handler. Each one passes a string key to
		// ClanScreenHandler.OnButtonPress, and the ladder key is used again on the player's clan
		// view.
		Button("Create", joinCreate.transform, () => clan.OnButtonPress("create"), "Create");
		Button("Join", joinCreate.transform, () => clan.OnButtonPress("join"), "Join");
		Button("Ladder", joinCreate.transform, () => clan.OnButtonPress("ladder"), "Ladder");
		Set(clan, "joinCreateDisplay", joinCreate);

		// The popups the clan screen opens, each with its own close button.
		ClanInfoPopup info = Add<ClanInfoPopup>("ClanInfoPopup", canvas, false);
		// The popups are children of the canvas rather than the clan screen, so whether the clan
		// screen's object is active does not decide whether they can be shown.
		ClanCreatePopup create = Add<ClanCreatePopup>("ClanCreatePopup", canvas, false);
		ClanSelectPopup select = Add<ClanSelectPopup>("ClanSelectPopup", canvas, false);
		ClanCardSelectForGifting gifting = Add<ClanCardSelectForGifting>("GiftCardPopup", canvas, false);
		GlobalClanLeaderboard ladder = Add<GlobalClanLeaderboard>("ClanLadderPopup", canvas, false);
		Set(clan, "clanInfoPopup", info);
		Set(clan, "createClanPopup", create);
		Set(clan, "selectClan", select);
		Set(clan, "giftCardSelectionPopup", gifting);
		Set(clan, "globalClanLadderPopup", ladder);

		// One row prefab serves both the clan search list and the global clan ladder, through
		// their scrollerPrefab fields. Each row's button calls that row's OnClick, and its four
		// texts are named after the fields they fill.
		ClanScrollerEntry clanRow = ClanPrefab("Scene/ClanRow", () =>
		{
			ClanScrollerEntry row = Object("ClanRow", null, true, true).AddComponent<ClanScrollerEntry>();
			row.gameObject.AddComponent<Button>().onClick.AddListener(row.OnClick);
			foreach (string field in new[] { "clanNameTF", "clanTrophiesTF", "clanMemberTF", "clanRankTF" }) Set(row, field, Text(field, row.transform));
			return row;
		});

		// The player's clan.
		GameObject main = Object("ClanMain", screen, false);
		Set(clan, "clainMainScreen", main);
		ClanInfoHeader header = Add<ClanInfoHeader>("ClanHeader", main.transform);
		Set(header, "clanNameTF", Text("Name", header.transform));
		Set(header, "clanTrophiesTF", Text("Trophies", header.transform));
		Set(header, "clanEmblem", Add<Image>("Emblem", header.transform));
		Set(header, "friendlyBattleTF", Text("FriendlyBattle", header.transform));
		// The header holds the same ClanInfoPopup as the screen, and the Info button below calls
		// the header's ShowClanInfo, so both paths reach that one popup.
		Set(header, "clanInfo", info);
		Set(clan, "clanHeader", header);
		Set(clan, "BtnClanInfo", Button("Info", main.transform, header.ShowClanInfo, "Info"));
		Button("Ladder", main.transform, () => clan.OnButtonPress("ladder"), "Ladder");
		// The input field gets a Text child as its textComponent; ClanField below does the same
		// for the popups' fields.
		InputField message = Add<InputField>("MessageInput", main.transform);
		message.textComponent = Text("Text", message.transform);
		Set(clan, "clanMessageIF", message);
		Button("Send", main.transform, clan.PostMessage, "Send");
		// The request button goes through OnButtonPress with the requestGift key. It and the
		// cooldown text are stored on the handler.
		Set(clan, "giftRequestButton", Button("RequestCards", main.transform, () => clan.OnButtonPress("requestGift"), "Request"));
		Set(clan, "CooldownTimerTF", Text("Cooldown", main.transform));

		// The FriendlyBattle button on the clan view opens this popup through Initialise. Its
		// Close button only deactivates the object and does not call into the handler.
		FriendlyBattlePopupHandler battlePopup = Add<FriendlyBattlePopupHandler>("FriendlyBattlePopup", canvas, false);
		foreach (string field in new[] { "headerTF", "selectionTF", "infoTF" }) Set(battlePopup, field, Text(field, battlePopup.transform));
		Dropdown maps = Add<Dropdown>("Map", battlePopup.transform);
		maps.captionText = Text("Caption", maps.transform);
		Set(battlePopup, "mapSelection", maps);
		// The Fight button's own Text child is what the popup stores as fightButtonTF.
		Set(battlePopup, "fightButtonTF", Text("Text", Button("Fight", battlePopup.transform, battlePopup.OnFightButtonPressed).transform));
		Button("Close", battlePopup.transform, () => battlePopup.gameObject.SetActive(false), "Close");
		Set(clan, "BtnFriendlyBattleReuqest", Button("FriendlyBattle", main.transform, battlePopup.Initialise, "Friendly battle"));

		// The news feed: chat lines, card requests and friendly battles.
		ClanNewsDisplay news = Add<ClanNewsDisplay>("News", main.transform);
		// The scroll view is added to the news object itself. The cast requires the Content object
		// to carry a RectTransform; otherwise it throws InvalidCastException.
		ScrollRectEx scroll = news.gameObject.AddComponent<ScrollRectEx>();
		Transform content = Object("Content", news.transform).transform;
		scroll.content = (RectTransform)content;
		Set(news, "scrollRect", scroll);
		Set(news, "scrollerContent", content);
		Set(news, "loadingOverlay", Object("Loading", news.transform, false));
		// Each news kind (chat, gift request, friendly battle) has its own prefab path and
		// builder, and ClanPrefab registers each builder before loading it.
		Set(news, "newsPrefab", ClanPrefab("Scene/ClanChatEntry", () => NewsEntry<NewsEntryHandler>("ChatEntry")));
		Set(news, "giftPrefab", ClanPrefab("Scene/ClanGiftEntry", () =>
		{
			// The gift entry shows the request's progress as a fill image and a text, plus the
			// unit's icon and the owned amount, with a Gift button that calls the entry's own
			// handler.
			GiftItemNewsEntry gift = NewsEntry<GiftItemNewsEntry>("GiftEntry");
			Set(gift, "fillbar", Add<Image>("Fill", gift.transform));
			Set(gift, "giftProgressTF", Text("Progress", gift.transform));
			Set(gift, "giftButton", Button("Gift", gift.transform, gift.OnGiftButtonPress, "Gift"));
			Set(gift, "unitIcon", Add<Image>("Icon", gift.transform));
			Set(gift, "amountTF", Text("Owned", gift.transform));
			return gift;
		}));
		// The battle entry's builder is the ClanBattleEntry method below, passed as a method
		// group.
		Set(news, "friendlyBattleRequestPrefab", ClanPrefab("Scene/ClanBattleEntry", ClanBattleEntry));
		Set(clan, "clanNewsDisplay", news);

		// Create and edit.
		Set(create, "headerTF", Text("Header", create.transform));
		// The same popup serves creating and editing, since the info popup's clanPreferencesPopup
		// points at it too.
		Set(create, "clanNameIF", ClanField("NameInput", create.transform));
		Set(create, "clanDescriptionIF", ClanField("DescriptionInput", create.transform));
		Set(create, "ClanEmblem", Add<Image>("Emblem", create.transform));
		Set(create, "trophiesRequiredTF", Text("Trophies", create.transform));
		// The slider is not stored; each change of its value calls UpdateTrophiesNeeded with the
		// new float.
		Add<Slider>("TrophiesSlider", create.transform).onValueChanged.AddListener(create.UpdateTrophiesNeeded);
		Button("Create", create.transform, () => create.OnButtonPress("create"), "OK");
		Button("ChooseEmblem", create.transform, () => create.OnButtonPress("emblem"), "Emblem");
		Button("Close", create.transform, () => create.OnButtonPress("close"), "Close");
		// The emblem picker is another canvas popup. Each emblem item uses an Image on its own
		// object as iconHolder, and clicking the item calls its OnClick.
		ClanIconSelectPopup emblems = Add<ClanIconSelectPopup>("EmblemPopup", canvas, false);
		Set(emblems, "scrollerContent", Object("Content", emblems.transform).transform);
		Set(emblems, "prefab", ClanPrefab("Scene/ClanEmblem", () =>
		{
			ClanEmblemDisplayItem item = Object("Emblem", null, true, true).AddComponent<ClanEmblemDisplayItem>();
			item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnClick);
			Set(item, "iconHolder", item.gameObject.AddComponent<Image>());
			return item;
		}));
		Set(create, "emblemSelectPopup", emblems);

		// Search and join.
		Set(select, "contentHolder", Object("Content", select.transform).transform);
		// Search results reuse the shared clan row prefab built above.
		Set(select, "scrollerPrefab", clanRow);
		Set(select, "clanSearchField", ClanField("SearchInput", select.transform));
		Button("Search", select.transform, () => select.OnButtonPress("search"), "Search");
		Button("Close", select.transform, () => select.OnButtonPress("close"), "Close");

		// A clan's info and its members' ladder.
		foreach (string field in new[] { "clanNameTF", "clanDescriptionTF", "clanRankTF", "clanTrophiesTF", "clanTrophiesNeededTF", "membersCountTF", "clanTypeTF" })
			Set(info, field, Text(field, info.transform));
		Set(info, "clanEmblem", Add<Image>("Emblem", info.transform));
		Set(info, "joinButton", Button("Join", info.transform, () => info.OnButtonPress("join"), "Join"));
		Set(info, "editButton", Button("Edit", info.transform, () => info.OnButtonPress("edit"), "Edit"));
		// Leave calls ClanScreenHandler.LeaveClan directly, while Join, Edit and Close go through
		// the popup's OnButtonPress.
		Set(info, "leaveButton", Button("Leave", info.transform, clan.LeaveClan, "Leave"));
		Button("Close", info.transform, () => info.OnButtonPress("close"), "Close");
		Set(info, "scrollerContent", Object("Members", info.transform).transform);
		Set(info, "ladderLoadingDisplay", Object("Loading", info.transform, false));
		// Member rows are leaderboard rows showing position, name, trophies and level, each
		// clickable through OnElementClicked.
		Set(info, "ladderEntryPrefab", ClanPrefab("Scene/ClanMemberRow", () =>
		{
			LeaderboardDisplayHandler row = Object("MemberRow", null, true, true).AddComponent<LeaderboardDisplayHandler>();
			row.gameObject.AddComponent<Button>().onClick.AddListener(row.OnElementClicked);
			foreach (string field in new[] { "positionTF", "usernameTF", "trophyTF", "playerLevelTF" }) Set(row, field, Text(field, row.transform));
			return row;
		}));
		Set(info, "clanPreferencesPopup", create);

		// The cards the player may ask the clan for.
		Set(gifting, "cardScrollerContent", Object("Content", gifting.transform).transform);
		Set(gifting, "UnitCardPrefab", ClanPrefab("Scene/ClanGiftCard", () =>
		{
			CardHandler card = Object("Card", null, true, true).AddComponent<CardHandler>();
			card.gameObject.AddComponent<Button>().onClick.AddListener(card.OnClick);
			Wire(card, 1);
			return card;
		}));
		Button("Close", gifting.transform, gifting.Close, "Close");

		// The global clan ladder.
		Set(ladder, "scrollerContent", Object("Content", ladder.transform).transform);
		Set(ladder, "scrollerPrefab", clanRow);
		// The ladder shares the clan row prefab and holds the same info popup as the header and
		// the screen.
		Set(ladder, "clanInfoPopup", info);
		Button("Close", ladder.transform, ladder.Close, "Close");
	}

	/// <summary>
	/// Registers the builder under the path before calling Resources.Load with that same path, so
	/// the path is known when it is loaded.
	/// </summary>
	static T ClanPrefab<T>(string path, System.Func<T> build) where T : Component
	{
		Engine.RegisterPrefab(path, () => build().gameObject);
		return Resources.Load<T>(path);
	}

	static InputField ClanField(string name, Transform parent)
	{
		InputField field = Add<InputField>(name, parent);
		field.textComponent = Text("Text", field.transform);
		return field;
	}

	/// <summary>A friendly battle's news entry: one group of objects per battle status.</summary>
	static FriendlyBattleRequestNewsEntry ClanBattleEntry()
	{
		FriendlyBattleRequestNewsEntry entry = NewsEntry<FriendlyBattleRequestNewsEntry>("BattleEntry");
		// The four text lists must exist before the loop, which fills them by Add for each status.
		entry.VisibleGroupPerActivation = new List<FriendlyBattleRequestNewsEntry.FriendlyBattleStatusToObjectGroupMapping>();
		entry.TxtsChallengerLabel = new List<Text>();
		entry.TxtsChallengerNames = new List<Text>();
		entry.TxtsSelectedMapLabel = new List<Text>();
		entry.TxtsSelectedMapNames = new List<Text>();
		// Each status gets a group named after its enum value. Finished gets no challenger or map
		// texts, and CurrentlyPlaying gets no map texts. So the challenger lists end with three
		// entries (WaitingForPlayer, CurrentlyPlaying, Cancelled) and the map lists with two
		// (WaitingForPlayer, Cancelled).
		foreach (FriendBattleStatus status in new[] { FriendBattleStatus.WaitingForPlayer, FriendBattleStatus.CurrentlyPlaying, FriendBattleStatus.Finished, FriendBattleStatus.Cancelled })
		{
			Transform group = Object(status.ToString(), entry.transform).transform;
			entry.VisibleGroupPerActivation.Add(new FriendlyBattleRequestNewsEntry.FriendlyBattleStatusToObjectGroupMapping { Status = status, Group = group.gameObject });
			if (status == FriendBattleStatus.Finished) continue;
			entry.TxtsChallengerLabel.Add(Text("ChallengerLabel", group));
			entry.TxtsChallengerNames.Add(Text("Challenger", group));
			if (status == FriendBattleStatus.CurrentlyPlaying) continue;
			entry.TxtsSelectedMapLabel.Add(Text("MapLabel", group));
			entry.TxtsSelectedMapNames.Add(Text("Map", group));
		}
		// The groups are found again by the enum names used above. Renaming a status or its group
		// would leave these lookups null, and the lines below would then throw.
		Transform waiting = entry.transform.Find("WaitingForPlayer"), finished = entry.transform.Find("Finished");
		// Accept and cancel exist only in the waiting group, and their label texts are stored
		// apart from the buttons.
		entry.BtnAcceptChallenge = Button("Accept", waiting, entry.OnAcceptChallengeBtnClicked);
		entry.TxtAcceptChallenge = Text("Text", entry.BtnAcceptChallenge.transform);
		entry.BtnCancelChallenge = Button("Cancel", waiting, entry.OnCancelChallengeBtnClicked);
		entry.TxtCancelChallenge = Text("Text", entry.BtnCancelChallenge.transform);
		// The opponent's name lives only in CurrentlyPlaying and the cancelled text only in
		// Cancelled. The finished group holds winner, loser, their names, their points and the
		// draw text.
		entry.TxtOpposerName = Text("Opponent", entry.transform.Find("CurrentlyPlaying"));
		entry.TxtCancelled = Text("Cancelled", entry.transform.Find("Cancelled"));
		entry.TxtWinner = Text("Winner", finished);
		entry.TxtLoser = Text("Loser", finished);
		entry.TxtWinnerName = Text("WinnerName", finished);
		entry.TxtLoserName = Text("LoserName", finished);
		entry.TxtWinnerBPPoints = Text("WinnerPoints", finished);
		entry.TxtLoserBPPoints = Text("LoserPoints", finished);
		entry.TxtDraw = Text("Draw", finished);
		return entry;
	}
}
