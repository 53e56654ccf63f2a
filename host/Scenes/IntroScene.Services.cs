// IntroScene's menu services: the fight screen's buttons for news and inbox, the ladder, achievements, options and
// challenges, with their popups (entries are prefabs built here), the challenge-ended popup and the options screen.
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static partial class IntroScene
{
	/// <summary>
	/// The language dropdown lists these names in this order, so option index i shows Languages[i]:
	/// index 0 is English and index 5 is Русский.
	/// </summary>
	static readonly string[] Languages = { "English", "Deutsch", "Français", "Italiano", "Español", "Русский" };

	/// <summary>
	/// Build calls this after StoreAndBoxes, DeckAndCards and Clans and before MatchAndCampaign,
	/// and only wires the fight screen (Wire(screen, 4)) after all of them, so the fields set here
	/// are in place before then.
	/// </summary>
	static partial void MenuServices(UIManager ui, RectTransform canvas, HeaderHandler header, FightScreenHandler fight)
	{
		// News, Ladder, Achievements and Options all call the fight screen's one OnButtonPressed
		// method, told apart only by the key string each lambda passes.
		Button news = Button("NewsButton", fight.transform, () => fight.OnButtonPressed("news"), "News");
		// The badge is created hidden under the News button, and its Count text becomes the inbox
		// counter the fight screen writes to.
		Set(fight, "inboxMessageCounterTF", Text("Count", Object("Badge", news.transform, false).transform));
		Button("LadderButton", fight.transform, () => fight.OnButtonPressed("ladder"), "Ladder");
		Button achievements = Button("AchievementsButton", fight.transform, () => fight.OnButtonPressed("achievements"), "Achievements");
		Button("OptionsButton", fight.transform, () => fight.OnButtonPressed("options"), "Options");

		// Each popup is added to the canvas after the screens, header and footer, so it draws
		// above them.
		Set(fight, "newsPopup", NewsPopup(canvas));
		Set(fight, "ladderPopup", LadderPopup(canvas));
		// The profile that a ladder row (or a clan member's row) opens lies above the ladder and the clan info.
		canvas.Find("ProfilePopup").SetAsLastSibling();
		// The achievements badge is built the same way as the inbox badge; its Count text goes to
		// the popup as newAchievementTF rather than to the fight screen.
		Set(fight, "achievementPopup", AchievementPopup(canvas, Text("Count", Object("Badge", achievements.transform, false).transform)));
		Set(fight, "challengesPopup", ChallengesPopup(canvas));
		// The fight screen keeps the options popup's GameObject, not its OptionsMenuHandler.
		Set(fight, "optionsPopup", OptionsPopup(canvas).gameObject);

		// The fight screen's conditional tutorial line (ConditionalTutorialData from the server), and the box
		// slot's highlight while the ct_002 tutorial asks to unlock a box.
		Set(fight, "talkingHeadPopup", TalkingHead("TutorialTalkingHead", canvas));
		// Slot1 is the first of the four slots Build adds under LootBoxes, which StoreAndBoxes
		// numbers as slot 0. Its highlight starts hidden, and the list holds this one entry, for
		// ct_002.
		Set(ui, "conditionalTutorialAnims", new System.Collections.Generic.List<ConditionalTutorialAnimHandler>
		{
			new ConditionalTutorialAnimHandler { id = "ct_002", anim = Object("TutorialHighlight", fight.transform.Find("LootBoxes/Slot1"), false) },
		});

		// Both the root and its inner popup start hidden. The root is switched on at the end,
		// after its popup field is set, while the inner popup stays hidden.
		ChallengeEndedPopupHandler ended = Object("ChallengeEnded", canvas, false).AddComponent<ChallengeEndedPopupHandler>();
		GameObject endedPopup = Object("ChallengeEndedPopup", ended.transform, false);
		Text("Text", endedPopup.transform, "Challenge over");
		Button("Close", endedPopup.transform, ended.closeButtonPressed, "Close");
		Set(ended, "popup", endedPopup);
		// Activating the root only after Set(ended, "popup", ...) means its component's Awake and
		// OnEnable already see the popup field filled.
		ended.gameObject.SetActive(true);
	}

	/// <summary>
	/// Each prefab here is registered under a path and then loaded with Resources.Load under the
	/// same path, so the two strings must stay identical.
	/// </summary>
	static NewsPopupHandler NewsPopup(RectTransform canvas)
	{
		NewsPopupHandler popup = Add<NewsPopupHandler>("NewsPopup", canvas, false);
		GameObject content = Object("Content", popup.transform);
		// The vertical layout stacks the news entries the handler puts under Content.
		content.AddComponent<VerticalLayoutGroup>();
		Set(popup, "scrollerContent", content.transform);
		Button("Close", popup.transform, popup.Close, "Close");
		Engine.RegisterPrefab("Scene/NewsEntry", () => NewsEntry<NewsEntryHandler>("NewsEntry").gameObject);
		Set(popup, "newsEntryPrefab", Resources.Load<NewsEntryHandler>("Scene/NewsEntry"));
		Engine.RegisterPrefab("Scene/RewardedNewsEntry", () =>
		{
			// The rewarded entry starts from the same header, body and time texts as a plain news
			// entry. It is named MailEntry and adds reward, claim, claimed, wait and delete parts.
			RewardedNewsEntryHandler entry = NewsEntry<RewardedNewsEntryHandler>("MailEntry");
			Set(entry, "rewardIcon", Add<Image>("RewardIcon", entry.transform));
			Set(entry, "rewardAmountTF", Text("RewardAmount", entry.transform));
			Set(entry, "claimButton", Button("Claim", entry.transform, entry.HandleButtonClicked, "Claim"));
			Set(entry, "claimedDisplay", Text("Claimed", entry.transform, "Claimed").gameObject);
			// The wait display starts hidden; the claimed text and the buttons start visible.
			Set(entry, "waitDisplay", Object("Wait", entry.transform, false));
			Set(entry, "deleteButton", Button("Delete", entry.transform, entry.DeleteButtonPressed, "Delete"));
			return entry.gameObject;
		});
		Set(popup, "rewardedNewsEntryHandler", Resources.Load<RewardedNewsEntryHandler>("Scene/RewardedNewsEntry"));
		return popup;
	}

	/// <summary>
	/// Generic so that NewsEntryHandler and RewardedNewsEntryHandler both get the same three text
	/// fields from one builder.
	/// </summary>
	static T NewsEntry<T>(string name) where T : NewsEntryHandler
	{
		T entry = Object(name, null, true, true).AddComponent<T>();
		Set(entry, "headerTF", Text("Header", entry.transform));
		Set(entry, "bodyTF", Text("Body", entry.transform));
		Set(entry, "timeTF", Text("Time", entry.transform));
		return entry;
	}

	static LadderPopupHandler LadderPopup(RectTransform canvas)
	{
		LadderPopupHandler popup = Add<LadderPopupHandler>("LadderPopup", canvas, false);
		Set(popup, "ladderNameTF", Text("Name", popup.transform));
		Set(popup, "globalTF", Text("Global", popup.transform));
		Set(popup, "friendsTF", Text("Friends", popup.transform));
		Set(popup, "timeRemainingTF", Text("TimeRemaining", popup.transform));
		// Three prize displays, named from 1: i = 0 gives Prize1 and i = 2 gives Prize3. Each gets
		// an icon, name, amount and rank.
		prizeDisplayHandler[] prizes = new prizeDisplayHandler[3];
		for (int i = 0; i < prizes.Length; i++)
		{
			prizes[i] = Add<prizeDisplayHandler>("Prize" + (i + 1), popup.transform);
			Set(prizes[i], "iconHolder", Add<Image>("Icon", prizes[i].transform));
			Set(prizes[i], "prizeNameTF", Text("Name", prizes[i].transform));
			Set(prizes[i], "amountTF", Text("Amount", prizes[i].transform));
			Set(prizes[i], "rankTF", Text("Rank", prizes[i].transform));
		}
		Set(popup, "prizeDisplayElements", prizes);
		// The global and friends rankings fill two separate holders.
		Set(popup, "ladderContentHolder", Object("GlobalList", popup.transform).transform);
		Set(popup, "friendsLadderContentHolder", Object("FriendsList", popup.transform).transform);
		Engine.RegisterPrefab("Scene/LadderEntry", () =>
		{
			LeaderboardDisplayHandler entry = Object("LadderEntry", null, true, true).AddComponent<LeaderboardDisplayHandler>();
			// The whole row is a button that calls OnElementClicked. That is why the profile popup
			// is moved above the ladder in MenuServices.
			entry.gameObject.AddComponent<Button>().onClick.AddListener(entry.OnElementClicked);
			Set(entry, "positionTF", Text("Rank", entry.transform));
			Set(entry, "usernameTF", Text("Name", entry.transform));
			Set(entry, "trophyTF", Text("Trophies", entry.transform));
			Set(entry, "playerLevelTF", Text("Level", entry.transform));
			return entry.gameObject;
		});
		// Both ladder fields get the same loaded LadderEntry prefab, so global rows and friends
		// rows are built alike.
		Set(popup, "ladderEntryPrefab", Resources.Load<LeaderboardDisplayHandler>("Scene/LadderEntry"));
		Set(popup, "friendLadderEntryPrefab", Resources.Load<LeaderboardDisplayHandler>("Scene/LadderEntry"));
		Button("Close", popup.transform, popup.ClosePopup, "Close");
		return popup;
	}

	static AchievementPopupHandler AchievementPopup(RectTransform canvas, Text counter)
	{
		AchievementPopupHandler popup = Add<AchievementPopupHandler>("AchievementPopup", canvas, false);
		Set(popup, "scrollerContent", Object("Content", popup.transform).transform);
		Set(popup, "newAchievementTF", counter);
		Button("Close", popup.transform, popup.Close, "Close");
		Engine.RegisterPrefab("Scene/Achievement", () =>
		{
			AchievementDisplayHandler entry = Object("Achievement", null, true, true).AddComponent<AchievementDisplayHandler>();
			Set(entry, "icon", Add<Image>("Icon", entry.transform));
			Set(entry, "nameTF", Text("Name", entry.transform));
			Set(entry, "descriptionTF", Text("Description", entry.transform));
			GameObject bar = Object("Progress", entry.transform);
			Set(entry, "ProgressBarGO", bar);
			Set(entry, "ProgressBarForeground", Add<Image>("Bar", bar.transform));
			Set(entry, "ProgressStatusText", Text("Status", bar.transform));
			Set(entry, "ClaimButtonGO", Button("Claim", entry.transform, entry.OnCollectRewardClicked, "Claim").gameObject);
			var medals = new System.Collections.Generic.List<MedalsGOMapping>();
			// Three medal mappings, each holding one hidden object: index 0 holds Medal1 and index
			// 2 holds Medal3.
			for (int i = 0; i < 3; i++)
				medals.Add(new MedalsGOMapping { MedalGOs = new System.Collections.Generic.List<GameObject> { Object("Medal" + (i + 1), entry.transform, false) } });
			Set(entry, "MedalsPerLevelMapping", medals);
			Set(entry, "CompletedGO", Text("Completed", entry.transform, "Completed").gameObject);
			GameObject rewards = Object("Rewards", entry.transform);
			Set(entry, "RewardGroupGO", rewards);
			Set(entry, "RewardHCAmount", Text("Gems", rewards.transform));
			Set(entry, "RewardXPAmount", Text("XP", rewards.transform));
			Set(entry, "LoadingSpinner", Object("Spinner", entry.transform, false));
			// HCpos and XPpos are looked up by name among the Rewards children, so they find the
			// Gems and XP texts made just above; renaming those texts would make Find return null.
			Set(entry, "HCpos", rewards.transform.Find("Gems"));
			Set(entry, "XPpos", rewards.transform.Find("XP"));
			return entry.gameObject;
		});
		Set(popup, "achievementPrefab", Resources.Load<AchievementDisplayHandler>("Scene/Achievement"));
		return popup;
	}

	static ChallengesPopupHandler ChallengesPopup(RectTransform canvas)
	{
		ChallengesPopupHandler popup = Add<ChallengesPopupHandler>("ChallengesPopup", canvas, false);
		GameObject list = Object("List", popup.transform, false);
		ScrollRect scroller = Add<ScrollRect>("Scroller", list.transform);
		Set(popup, "eventListRoot", list);
		Set(popup, "scroller", scroller);
		Set(popup, "scrollContent", (RectTransform)Object("Content", scroller.transform).transform);
		Engine.RegisterPrefab("Scene/ChallengeEntry", () =>
		{
			ChallengeButtonHandler entry = Object("ChallengeEntry", null, true, true).AddComponent<ChallengeButtonHandler>();
			entry.gameObject.AddComponent<Button>().onClick.AddListener(entry.OnClick);
			Set(entry, "challengeNameTF", Text("Name", entry.transform));
			Set(entry, "priceDisplay", Object("Price", entry.transform));
			// Find("Price") returns the Price object created on the line above; the price text is
			// put inside it.
			Set(entry, "priceTF", Text("Text", entry.transform.Find("Price")));
			Set(entry, "livesDisplay", new Image[0]);
			return entry.gameObject;
		});
		Set(popup, "scrollerEntry", Resources.Load<ChallengeButtonHandler>("Scene/ChallengeEntry"));

		ChallengeDetailRootHandler detail = Add<ChallengeDetailRootHandler>("Details", popup.transform, false);
		Set(popup, "eventDetailRoot", detail);
		// The detail view reuses ChallengeButtonHandler, the type of the list rows. Its extra
		// fields (progress, wins, lives, bar, timer) are filled here and not in the list prefab.
		ChallengeButtonHandler info = Add<ChallengeButtonHandler>("Info", detail.transform);
		Set(info, "challengeNameTF", Text("Name", info.transform));
		GameObject progress = Object("InProgress", info.transform);
		Set(info, "challengeInProgressRoot", progress);
		Set(info, "winCounterTF", Text("Wins", progress.transform));
		Set(info, "livesDisplayRoot", Object("Lives", progress.transform));
		Image[] lives = new Image[3];
		for (int i = 0; i < lives.Length; i++) lives[i] = Add<Image>("Lost" + (i + 1), progress.transform.Find("Lives"));
		Set(info, "livesDisplay", lives);
		ChallengeProgressBarHandler bar = Add<ChallengeProgressBarHandler>("ProgressBar", progress.transform);
		// Progress blocks are created from the prefab below into Blocks, where the horizontal
		// layout lines them up.
		Set(bar, "progressBarRoot", Add<HorizontalLayoutGroup>("Blocks", bar.transform));
		Set(bar, "missionProgressTF", Text("Text", bar.transform));
		Engine.RegisterPrefab("Scene/ChallengeProgressBlock", () =>
		{
			ChallengeProgressBlockHandler block = Object("Block", null, true, true).AddComponent<ChallengeProgressBlockHandler>();
			Set(block, "activeImage", Object("Active", block.transform));
			Set(block, "inactiveImage", Object("Inactive", block.transform));
			Set(block, "glowHighlight", Object("Glow", block.transform));
			return block.gameObject;
		});
		Set(bar, "progressBarBlockPrefab", Resources.Load<ChallengeProgressBlockHandler>("Scene/ChallengeProgressBlock"));
		Set(info, "progressBar", bar);
		Set(info, "timerTF", Text("Timer", info.transform));
		// The same Info object is given to both the detail root and the popup.
		Set(detail, "eventInfoRoot", info);
		Set(popup, "eventInfoRoot", info);
		// Join, Fight and Back all call popup.OnButtonPress with a key string, much like the fight
		// screen's buttons. The join cost text sits inside the Join button.
		Button join = Button("Join", detail.transform, () => popup.OnButtonPress("join"), "Join");
		Set(detail, "joinButton", join);
		Set(detail, "joinCostTF", Text("Cost", join.transform));
		Set(detail, "fightButton", Button("Fight", detail.transform, () => popup.OnButtonPress("fight"), "Fight"));
		GameObject prizes = Object("Prizes", detail.transform);
		Set(detail, "prizesRoot", prizes);
		// Uses the store part's Contents builder with the names Minimum and Maximum instead of its
		// default name, Contents.
		Set(detail, "minimumPrizeDisplay", Contents(prizes.transform, "Minimum"));
		Set(detail, "maximumPrizeDisplay", Contents(prizes.transform, "Maximum"));
		Button("Back", detail.transform, () => popup.OnButtonPress("back"), "Back");
		Button("Close", popup.transform, popup.Close, "Close");
		return popup;
	}

	static OptionsMenuHandler OptionsPopup(RectTransform canvas)
	{
		GameObject root = Object("OptionsPopup", canvas, false);
		OptionsMenuHandler options = root.AddComponent<OptionsMenuHandler>();
		// The Sound, Credits, Discord and Help buttons get no label. Each gets a child Text that
		// the handler writes into, set as soundTF, showTF, openTF and contactTF.
		Set(options, "soundTF", Text("Text", Button("Sound", root.transform, () => options.OnButtonPressed("sound")).transform));
		GameObject google = Object("GooglePlay", root.transform);
		Set(options, "googleConnectUI", google);
		Button googleButton = Button("Button", google.transform, () => options.OnButtonPressed("googlePlay"));
		Set(options, "googlePlayButton", googleButton);
		Set(options, "googlePlayTF", Text("Text", googleButton.transform));
		// The Game Center group starts hidden, while the Google Play group starts visible.
		GameObject gameCenter = Object("GameCenter", root.transform, false);
		Set(options, "gameCenterConnectUI", gameCenter);
		Button gameCenterButton = Button("Button", gameCenter.transform, () => options.OnButtonPressed("gameCenter"));
		Set(options, "gameCenterButton", gameCenterButton);
		Set(options, "gameCenterTF", Text("Text", gameCenterButton.transform));
		Button facebook = Button("Facebook", root.transform, () => options.OnButtonPressed("facebook"));
		Set(options, "facebookButton", facebook);
		Set(options, "facebookTF", Text("Text", facebook.transform));
		Set(options, "showTF", Text("Text", Button("Credits", root.transform, () => options.OnButtonPressed("credits")).transform));
		Set(options, "openTF", Text("Text", Button("Discord", root.transform, () => options.OnButtonPressed("discord")).transform));
		Set(options, "contactTF", Text("Text", Button("Help", root.transform, () => options.OnButtonPressed("help")).transform));
		Button("Terms", root.transform, () => options.OnButtonPressed("terms"), "Terms");
		GameObject credits = Object("CreditsPopup", root.transform, false);
		Button("Close", credits.transform, () => credits.SetActive(false), "Close");
		Set(options, "creditsPopup", credits);
		Dropdown language = Add<Dropdown>("Language", root.transform);
		// The caption text shows the selected option's name.
		language.captionText = Text("Label", language.transform);
		language.AddOptions(new System.Collections.Generic.List<string>(Languages));
		// The listener ignores the selected index it is given and only calls OnLanguageChanged.
		language.onValueChanged.AddListener(value => options.OnLanguageChanged());
		Set(options, "languageSelection", language);
		Button("Close", root.transform, () => root.SetActive(false), "Close");
		return options;
	}
}
