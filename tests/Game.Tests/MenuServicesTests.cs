// Tests of the menu services (news and inbox, ladder, achievements, challenges, options, navigation): the host's
// scenes from the splash on, through the frame loop, clicks on the built buttons, against the game's server
// stand-in started in-process (as StartTests does) on a clock the test sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using AlmeliaServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class MenuServicesTests : ProgramTestBase
{
    /// <summary>
    /// A fixed UTC start keeps season and challenge times the same on every run; tests move it
    /// forward by changing this field.
    /// </summary>
    DateTime now = new DateTime(2026, 12, 9, 12, 0, 0, DateTimeKind.Utc);

    public MenuServicesTests() : base("menu-services-tests-")
    {
        // The server reads the clock through this lambda each time, so later assignments to now
        // take effect without setting the clock again.
        server.Clock = () => now;
    }

    /// <summary>A player who finished the tutorial, named, with the given xp, at the menu.</summary>
    void ReachMenu(int xp = 0)
    {
        // Challenges need a higher level than a new player has, so tests that use them pass 20 xp.
        MakePlayer("Hero42", profile => profile.xp = xp);
        Restart();
    }

    void Restart()
    {
        StartProgram();
        // The header name is checked, not just a loaded scene, because it appears only after the
        // profile has come back from the server.
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));
        // The frames let start-up popups and requests settle before the test clicks.
        RunFrames(40);
    }

    int WinsOnServer()
    {
        // -1 stays as the result if the server has not answered within the five frames; callers
        // poll this method with RunUntil until it reports the expected wins.
        int wins = -1;
        BackendManager.Instance.GetMyChallenge((challenge, free) => wins = challenge.matchesWon);
        RunFrames(5);
        return wins;
    }

    [Fact]
    public void LadderShowsRanksAndTheSeasonPrizes()
    {
        ReachMenu();
        Click("FightScreen/LadderButton");
        // The popup's title is set once the ladder data has arrived, so it marks the end of the
        // request.
        Assert.True(RunUntil(() => TextAt("LadderPopup/Name") == "Ladder"));
        Assert.Equal("1", TextAt("LadderPopup/GlobalList/LadderEntry(Clone)/Rank"));
        Assert.Equal("Hero42", TextAt("LadderPopup/GlobalList/LadderEntry(Clone)/Name"));
        // The season's prizes (SeasonConfig rewards "1:rw_sc_500|10:rw_sc_200|100:rw_sc_100"): each its amount and ranks.
        Assert.Equal("Coins", TextAt("LadderPopup/Prize1/Name"));
        // The reward string is read in order: rank 1 gets 500, ranks up to 10 get 200 and ranks up
        // to 100 get 100, so each range starts one above the previous cut-off, as in "#2 - #10"
        // and "#11 - #100".
        Assert.Equal("500", TextAt("LadderPopup/Prize1/Amount"));
        Assert.Equal("#1", TextAt("LadderPopup/Prize1/Rank"));
        Assert.Equal("200", TextAt("LadderPopup/Prize2/Amount"));
        Assert.Equal("#2 - #10", TextAt("LadderPopup/Prize2/Rank"));
        Assert.Equal("#11 - #100", TextAt("LadderPopup/Prize3/Rank"));
        // At the fixed start time the season is still running.
        Assert.NotEqual("Season ended", TextAt("LadderPopup/TimeRemaining"));
    }

    [Fact]
    public void NewsIsReadAndTheSeasonPrizeInTheInboxIsClaimedOnceThenDeleted()
    {
        ReachMenu();
        Click("FightScreen/LadderButton");
        // The first ladder request opens the season on the server at the test's start time.
        Assert.True(RunUntil(() => TextAt("LadderPopup/Name") == "Ladder"));
        // The season ends; the next ladder request closes it and the prize for rank 1 goes to the inbox.
        now = now.AddDays(8);
        // A restart makes the client fetch the ladder again, and that request closes the ended
        // season.
        Restart();
        Click("FightScreen/LadderButton");
        Assert.True(RunUntil(() => TextAt("LadderPopup/Name") == "Ladder"));
        Click("LadderPopup/Close");

        Click("FightScreen/NewsButton");
        Assert.True(RunUntil(() => Find("NewsPopup/Content/MailEntry(Clone)") != null));
        Assert.Equal("Welcome", TextAt("NewsPopup/Content/NewsEntry(Clone)/Header"));
        Assert.Equal("Season prize", TextAt("MailEntry(Clone)/Header"));
        Assert.Equal("500", TextAt("MailEntry(Clone)/RewardAmount"));
        // An unclaimed mail with a reward cannot be deleted.
        Assert.False(Find("MailEntry(Clone)/Delete").GetComponent<Button>().interactable);

        Click("MailEntry(Clone)/Claim");
        Assert.True(RunUntil(() => Find("MailEntry(Clone)/Claimed") != null));
        // The 500 prize has been added to the player's 500 starting coins.
        Assert.Equal(1000, (int)GlobalAppData.instance.playerProfile.softCurrency);
        Assert.Null(Find("MailEntry(Clone)/Claim"));
        // A second claim of the same mail is refused by the server.
        string mailId = null;
        // The inbox is read directly from the backend to get the mail's ID for a second claim that
        // bypasses the UI.
        GlobalAppData.instance.GetBackendManager().GetInbox((ok, mails) => mailId = mails[0].GetID());
        Assert.True(RunUntil(() => mailId != null));
        bool? failed = null;
        // The failure callback, not the success one, must fire for a claim of a mail already
        // claimed.
        BackendManager.Instance.ClaimInboxItem(mailId, (type, id) => failed = false, () => failed = true);
        Assert.True(RunUntil(() => failed.HasValue) && failed.Value);

        Click("MailEntry(Clone)/Delete");
        // The entry disappears from the list at once, before the server has answered.
        Assert.Null(Find("MailEntry(Clone)"));
        int? left = null;
        // The frames let the delete reach the server before the inbox status is read.
        RunFrames(10);
        BackendManager.Instance.GetInboxStatus(status => left = status.totalCount);
        Assert.True(RunUntil(() => left.HasValue));
        Assert.Equal(0, left.Value);
    }

    /// <summary>Closes the season on the server: a ladder request after its end sends its prizes to the inbox.</summary>
    void EndTheSeason()
    {
        // The first request runs at the current time; after moving the clock 8 days the second
        // request finds the season over, so each call of this method advances the clock again.
        RequestLadder();
        now = now.AddDays(8);
        RequestLadder();
    }

    void RequestLadder()
    {
        bool? answered = null;
        // Only whether an answer came back is recorded; ok itself is not checked.
        GlobalAppData.instance.RequestLadderData((ok, info) => answered = ok);
        Assert.True(RunUntil(() => answered.HasValue));
    }

    [Fact]
    public void AMailSentWhileTheGameRunsShowsOnReopeningTheInbox()
    {
        ReachMenu();
        EndTheSeason();
        Click("FightScreen/NewsButton");
        // The count shows one mail from the first season's end.
        Assert.True(RunUntil(() => FindAll("NewsPopup/Content/MailEntry(Clone)").Count == 1));
        Click("NewsPopup/Close");

        // A second season end sends another mail while the program keeps running; reopening the
        // popup fetches the inbox again, so both mails show.
        EndTheSeason();
        Click("FightScreen/NewsButton");
        Assert.True(RunUntil(() => FindAll("NewsPopup/Content/MailEntry(Clone)").Count == 2));
    }

    /// <summary>Joins ch_1 and posts its matches' results, as the match's end does.</summary>
    void PlayChallenge(params MatchResultType[] results)
    {
        bool joined = false;
        // ch_1 is read from the client's challenge data, loaded at start-up.
        BackendManager.Instance.JoinChallenge(GlobalAppData.instance.challengeEventDataDictionary["ch_1"], ok => joined = ok);
        Assert.True(RunUntil(() => joined));
        string instance = null;
        // The instance ID of the joined challenge is needed to post each match result.
        BackendManager.Instance.GetMyChallenge((challenge, free) => instance = challenge.challengeInstanceID);
        Assert.True(RunUntil(() => instance != null));
        // Results are posted one at a time, each awaited, so the server sees them in the given
        // order.
        foreach (MatchResultType result in results)
        {
            bool posted = false;
            BackendManager.Instance.PostChallengeMatchResult(result, instance, r => posted = true);
            Assert.True(RunUntil(() => posted));
        }
    }

    [Fact]
    public void AnEndedChallengeSendsTheRewardOfItsWinsToTheInbox()
    {
        ReachMenu(20);
        // One win, then three losses: the reward at one win (ch_1's second, rw_lb_01_1) goes to the inbox.
        PlayChallenge(MatchResultType.Win, MatchResultType.Lose, MatchResultType.Lose, MatchResultType.Lose);

        Click("FightScreen/NewsButton");
        Assert.True(RunUntil(() => Find("NewsPopup/Content/MailEntry(Clone)") != null));
        Assert.Equal("Challenge prize", TextAt("MailEntry(Clone)/Header"));
        Click("MailEntry(Clone)/Claim");
        // Claiming a box prize opens the LuckyBox screen with that box.
        Assert.True(RunUntil(() => TextAt("LuckyBox/BoxName") == "Free box"));
    }

    [Fact]
    public void AnAchievementReachedByTheCardsCollectedIsClaimedForItsReward()
    {
        ReachMenu();
        Restart();   // the second start reads the tracked data the first one stored
        // The badge counts one achievement with a step ready to claim.
        Assert.Equal("1", TextAt("AchievementsButton/Badge/Count"));
        Click("FightScreen/AchievementsButton");
        Assert.True(RunUntil(() => FindAll("AchievementPopup/Content/Achievement(Clone)").Count == 9));
        GameObject collector = FindAll("Achievement(Clone)").First(a => a.transform.Find("Name").GetComponent<Text>().text == "Collector");
        // Ten cards collected against a first step of 5 cards, so the step can be claimed.
        Assert.Equal("10 / 5", collector.transform.Find("Progress/Status").GetComponent<Text>().text);

        // The new player's ten cards reach the first two steps: each claim gives its reward.
        InputSimulator.Click(collector.transform.Find("Claim").gameObject);
        // The first step gives 5 xp and brings the gems to 60.
        Assert.True(RunUntil(() => GlobalAppData.instance.playerProfile.xp == 5));
        Assert.Equal(60, (int)GlobalAppData.instance.playerProfile.hardCurrency);
        InputSimulator.Click(collector.transform.Find("Claim").gameObject);
        // After the second step the Progress bar shows again, because the next step, 20 cards, is
        // not yet reached.
        Assert.True(RunUntil(() => collector.transform.Find("Progress").gameObject.activeSelf));
        // The second step adds 20 gems (60 to 80) and 10 xp (5 to 15).
        Assert.Equal(80, (int)GlobalAppData.instance.playerProfile.hardCurrency);
        Assert.Equal(15, GlobalAppData.instance.playerProfile.xp);
        Assert.Equal("10 / 20", collector.transform.Find("Progress/Status").GetComponent<Text>().text);
        Assert.Equal("Collect 20 cards", collector.transform.Find("Description").GetComponent<Text>().text);
        // With no step left to claim, the badge is removed.
        Assert.False(Find("AchievementsButton/Badge") != null);
    }

    [Fact]
    public void AnAchievementStepAlreadyClaimedOnAnotherDeviceIsRefusedAndTheMenuStaysUsable()
    {
        ReachMenu();
        Restart();
        Click("FightScreen/AchievementsButton");
        Assert.True(RunUntil(() => FindAll("AchievementPopup/Content/Achievement(Clone)").Count == 9));
        GameObject collector = FindAll("Achievement(Clone)").First(a => a.transform.Find("Name").GetComponent<Text>().text == "Collector");
        // The same account claims the first step on another device; the claim here is refused.
        bool claimed = false;
        // The backend call claims step 1 of CardsCollected for the same account, outside this
        // popup, so the popup's claim goes out for a step already taken.
        BackendManager.Instance.CollectAchievementStep("CardsCollected", 1, () => claimed = true, () => { });
        Assert.True(RunUntil(() => claimed));
        InputSimulator.Click(collector.transform.Find("Claim").gameObject);
        // After the refusal the Claim button is shown again.
        Assert.True(RunUntil(() => collector.transform.Find("Claim").gameObject.activeSelf));
        // No input blocker is left behind, so the menu still takes clicks.
        Assert.Null(Find("RaycastBlocker"));
    }

    [Fact]
    public void AChallengeIsJoinedFreeFoughtAndItsProgressAndEndShown()
    {
        ReachMenu(20);
        Click("FightScreen/Challenge");
        Assert.True(RunUntil(() => Find("ChallengesPopup/List/Scroller/Content/ChallengeEntry(Clone)") != null));
        Assert.Equal("Free", TextAt("ChallengeEntry(Clone)/Price/Text"));
        Click("ChallengeEntry(Clone)");
        Assert.Equal("Free", TextAt("ChallengesPopup/Details/Join/Cost"));
        // Fight appears only after joining.
        Assert.Null(Find("ChallengesPopup/Details/Fight"));

        Click("ChallengesPopup/Details/Join");
        Assert.True(RunUntil(() => Find("ChallengesPopup/Details/Fight") != null));
        Assert.Equal("0", TextAt("Details/Info/InProgress/Wins"));
        // The first entry is free, so the gems stay at 50.
        Assert.Equal(50, (int)GlobalAppData.instance.playerProfile.hardCurrency);
        string instance = BackendManager.Instance.MyChallengeManager.GetCurrentChallenge().challengeInstanceID;

        Click("ChallengesPopup/Details/Fight");
        Assert.Equal(MatchType.Challenge, GameManager.Instance.CurrentMatchConfig.MatchType);
        // The match's end posts its result as Level does: one win, then three losses end the challenge.
        GameManager.Instance.LastMatchResult = new MatchResult { Result = MatchResultType.Win };
        GameManager.Instance.AdjustChallengeStatus(instance);
        // WinsOnServer asks again on every poll until the server reports the win.
        Assert.True(RunUntil(() => WinsOnServer() == 1));
        // A restart makes the popup read the challenge state from the server.
        Restart();
        Click("FightScreen/Challenge");
        Assert.True(RunUntil(() => TextAt("Details/Info/InProgress/Wins") == "1"));
        // One win out of six.
        Assert.Equal("1 / 6", TextAt("Details/Info/InProgress/ProgressBar/Text"));

        for (int i = 0; i < 3; i++)
        {
            bool? posted = null;
            // Each answer's ended flag is copied into ChallengeManager, as the match's end would
            // do.
            BackendManager.Instance.PostChallengeMatchResult(MatchResultType.Lose, instance, r => { ChallengeManager.ChallengeEnded = r.ended; posted = true; });
            Assert.True(RunUntil(() => posted.HasValue));
        }
        // After one win and three losses the challenge has ended.
        Assert.True(ChallengeManager.ChallengeEnded);
        GameManager.Instance.GoToChallengeMenu();
        Assert.True(RunUntil(() => Find("ChallengeEnded/ChallengeEndedPopup") != null));
        Click("ChallengeEndedPopup/Close");
        // Closing the ended popup clears the flag, so it is not shown again.
        Assert.False(ChallengeManager.ChallengeEnded);

        // The second entry is not free: it costs the event's gems.
        RunFrames(40);
        Click("FightScreen/Challenge");
        Assert.True(RunUntil(() => Find("ChallengeEntry(Clone)") != null));
        Assert.Equal("10", TextAt("ChallengeEntry(Clone)/Price/Text"));
        Click("ChallengeEntry(Clone)");
        Click("ChallengesPopup/Details/Join");
        Assert.True(RunUntil(() => Find("ChallengesPopup/Details/Fight") != null));
        // The paid entry takes 10 gems: 50 - 10 = 40.
        Assert.True(RunUntil(() => (int)GlobalAppData.instance.playerProfile.hardCurrency == 40));
    }

    [Fact]
    public void ChallengesAreLockedBelowTheirLevel()
    {
        ReachMenu();
        Assert.NotNull(Find("FightScreen/Challenge/Locked"));
        Click("FightScreen/Challenge");
        RunFrames(10);
        Assert.Null(Find("ChallengesPopup"));
    }

    [Fact]
    public void AChallengeThatIsNoLongerFreeNeedsItsGemsElseTheStoreIsOffered()
    {
        ReachMenu(20);
        // The free entry used up and ended.
        PlayChallenge(MatchResultType.Lose, MatchResultType.Lose, MatchResultType.Lose);
        Restart();

        // Only the client's copy is set to 5 gems, below the entry price of 10.
        GlobalAppData.instance.playerProfile.hardCurrency = 5;
        Click("FightScreen/Challenge");
        Assert.True(RunUntil(() => Find("ChallengeEntry(Clone)") != null));
        Assert.Equal("10", TextAt("ChallengeEntry(Clone)/Price/Text"));
        Click("ChallengeEntry(Clone)");
        Click("ChallengesPopup/Details/Join");
        Assert.Equal("Not enough gems.", TextAt("MessagePopup/Body"));
        Click("MessagePopup/OK");
        // OK closes the challenges popup and goes to screen -2, the store screen (the footer's
        // store button leads to the same index).
        Assert.Null(Find("ChallengesPopup"));
        Assert.Equal(-2, UIManager.instance.currentActiveScreen);
    }

    [Fact]
    public void OptionsToggleSoundSwitchLanguageAnswerNotSignedInAndOpenLinks()
    {
        ReachMenu();
        Click("FightScreen/OptionsButton");
        Assert.Equal("Turn on", TextAt("OptionsPopup/Sound/Text"));
        Click("OptionsPopup/Sound");
        Assert.Equal("Turn off", TextAt("OptionsPopup/Sound/Text"));
        // The sound toggle saves MuteSound as 1 and pauses the AudioListener at once.
        Assert.Equal(1, PlayerPrefs.GetInt("MuteSound"));
        Assert.True(AudioListener.pause);

        Click("OptionsPopup/GooglePlay/Button");
        // Without a signed-in account, the connect attempt ends with the button enabled again and
        // still labelled Connect.
        Assert.True(RunUntil(() => Find("OptionsPopup/GooglePlay/Button").GetComponent<Button>().interactable));
        Assert.Equal("Connect", TextAt("OptionsPopup/GooglePlay/Button/Text"));
        Assert.False(GlobalAppData.instance.playerProfile.isSocialAccount);
        Click("OptionsPopup/Facebook");
        Assert.True(RunUntil(() => Find("OptionsPopup/Facebook").GetComponent<Button>().interactable));
        Assert.Equal("Connect", TextAt("OptionsPopup/Facebook/Text"));
        Assert.False(GlobalAppData.instance.playerProfile.isFacebookConnected);

        Click("OptionsPopup/Terms");
        // The engine records each URL the program opens, so the link can be checked without a
        // browser.
        Assert.Contains("http://www.game-studio.example/terms-of-service/", Engine.OpenedUrls);

        Click("OptionsPopup/Language");
        // "Item 1: Deutsch" is the name of the dropdown's generated item for German.
        Click("Item 1: Deutsch");
        // Changing the language rebuilds the menu, so the wait is for the options button to exist
        // again.
        Assert.True(RunUntil(() => Find("FightScreen/OptionsButton") != null));
        // The chosen language is stored as its LanguageCode number under LocalisationID.
        Assert.Equal(LanguageCode.DE, (LanguageCode)PlayerPrefs.GetInt("LocalisationID"));
        RunFrames(20);
        Click("FightScreen/OptionsButton");
        // The reopened options show the German labels, with sound still muted.
        Assert.Equal("Anzeigen", TextAt("OptionsPopup/Credits/Text"));
        Assert.Equal("Ausschalten", TextAt("OptionsPopup/Sound/Text"));
    }

    [Fact]
    public void FooterButtonsSlideTheScreensAndTheHeaderFollowsTheProfile()
    {
        ReachMenu();
        Click("Footer/StoreButton");
        RunFrames(60);
        Assert.Equal(-2, UIManager.instance.currentActiveScreen);
        // The screens' x position is -1000 times the active index: screen -2 puts it at 2000,
        // screen 0 at 0, checked to one decimal place.
        Assert.Equal(2000f, Find("MenuCanvas/Screens").transform.localPosition.x, 1);
        Click("Footer/FightButton");
        RunFrames(60);
        Assert.Equal(0, UIManager.instance.currentActiveScreen);
        Assert.Equal(0f, Find("MenuCanvas/Screens").transform.localPosition.x, 1);
    }

    [Fact]
    public void AfterTheFirstTutorialMissionItsMenuPhaseShowsEachStepAndAdvancesOnItsButton()
    {
        StartProgram();
        // A new player with no finished tutorial goes from the splash straight into the first
        // tutorial match.
        Assert.True(RunUntil(() => loadedScenes.Contains(Scenes.TutorialMatch)));
        // The first mission won with its 3 copies of ud_1_01, the match is cleaned up and ReturnFromMatch sends the
        // player to the tutorial menu.
        GlobalAppData.instance.playerProfile.campaignMissionStats["m_00_001"] = 3;
        GlobalAppData.instance.playerProfile.cardCollection["ud_1_01"].owned = 3;
        bool? saved = null;
        // The profile is saved before cleanup so the tutorial menu reads the finished mission from
        // the server.
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved.HasValue));
        GameManager.Instance.AfterMatchCleanup();
        GameManager.Instance.GoToTutorialMenu();
        Assert.True(RunUntil(() => Find("Phase1/Stage1/DialogueBox") != null));
        Assert.True(TutorialUIManager.bTutorialPhaseActive());
        // While the phase runs, Start is dimmed to 0.2 alpha.
        Assert.Equal(0.2f, Find("MissionInfo/Info/Start").GetComponent<CanvasGroup>().alpha);
        Click("CampaignMap/Deck");
        Assert.NotNull(Find("MenuScreens/DeckScreen"));
        // Opening the deck ends Stage1.
        Assert.Null(Find("Phase1/Stage1"));
        // The frames let Stage2's dialogue appear.
        RunFrames(90);
        Assert.Equal("Tap the Brawler in your collection.", TextAt("Phase1/Stage2/DialogueBox/Message"));
        Assert.Equal(0.2f, Find("MenuScreens/Back").GetComponent<CanvasGroup>().alpha);

        // The card info of the phase's card, its upgrade done, then the card put into a hand slot, each move the phase on.
        InputSimulator.Click(Find("DeckScreen/Cards").transform.GetChild(1).gameObject);
        Assert.Equal("Brawler", TextAt("CardInfoPopup/Name"));
        Assert.NotNull(Find("Phase1/Stage3"));
        Click("CardInfoPopup/Upgrade");
        Assert.True(RunUntil(() => Find("Phase1/Stage4") != null));
        // The upgrade used the three copies set above and raised the card to level 2.
        Assert.Equal("Level 2", TextAt("CardInfoPopup/Card/Level/Text"));
        Click("CardUpgradePopup/Close");
        Click("CardInfoPopup/Select");
        // Card8 is slot index 7, which the server check below reads.
        Click("DeckScreen/Hand/Card8");
        Assert.NotNull(Find("Phase1/Stage5"));
        Assert.True(RunUntil(() => ServerProfile().hands[0].unitIDs[7] == "ud_1_01"));
        // Back is back at full alpha once the phase's last step is done.
        Assert.Equal(1f, Find("MenuScreens/Back").GetComponent<CanvasGroup>().alpha);

        Click("MenuScreens/Back");
        Assert.False(TutorialUIManager.bTutorialPhaseActive());
        Assert.Null(Find("Phase1"));
        // Leaving the deck ends the phase and Start returns to full alpha.
        Assert.Equal(1f, Find("MissionInfo/Info/Start").GetComponent<CanvasGroup>().alpha);
        RunFrames(20);
        Assert.NotNull(Find("Info/Start/Highlight"));
        Click("MissionInfo/Info/Start");
        // A second load of TutorialMatch means Start began the next mission.
        Assert.True(RunUntil(() => loadedScenes.Count(n => n == Scenes.TutorialMatch) == 2));
        Assert.Equal("m_00_002", GameManager.Instance.CurrentMatchConfig.MissionId);
    }

    [Fact]
    public void TheFirstBoxInASlotBringsItsConditionalTutorialOnceUntilTheBoxIsTapped()
    {
        ReachMenu();
        Assert.Null(Find("TutorialTalkingHead"));
        // A box is put into the first slot, which triggers the box tutorial on the next start.
        GlobalAppData.instance.playerProfile.luckyBoxInventory[0] = new LuckyBoxUnlockInfo { luckyBoxID = "lbi_07_1", unlockTimeRaw = "" };
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved.HasValue));
        // The restart lets the menu find the box when it builds, which is when the tutorial checks
        // for it.
        Restart();

        Assert.NotNull(Find("TutorialTalkingHead"));
        // The frames let the talking head's dialogue play in.
        RunFrames(120);
        Assert.Equal("You won a box! Tap it to start unlocking it.", TextAt("TutorialTalkingHead/DialogueBox/Message"));
        Assert.NotNull(Find("LootBoxes/Slot1/TutorialHighlight"));
        // The footer blocker stops other screens from opening during the tutorial.
        Assert.NotNull(Find("MenuCanvas/FooterBlocker"));
        // Only the tutorial's button counts while it runs.
        Click("FightScreen/LadderButton");
        Assert.Null(Find("LadderPopup"));

        // OnClick is called directly on the slot's display, as a tap would.
        Find("LootBoxes/Slot1").GetComponent<LootBoxUnlockDisplay>().OnClick();
        Assert.Null(Find("TutorialTalkingHead"));
        Assert.Null(Find("LootBoxes/Slot1/TutorialHighlight"));
        Assert.Null(Find("MenuCanvas/FooterBlocker"));
        RunFrames(20);
        // After the box has been tapped, the next start does not show the tutorial again.
        Restart();
        Assert.Null(Find("TutorialTalkingHead"));
    }

    [Fact]
    public void TheBackButtonAsksBeforeQuittingWhereCancelStaysAndOkQuits()
    {
        ReachMenu();
        // The back command acts as the device's back button.
        Commands.Run("back");
        Assert.Equal("Do you want to quit the game?", TextAt("MessagePopup/Body"));
        Click("MessagePopup/Cancel");
        Assert.Null(Find("MessagePopup"));
        // Cancel closes the question without asking the engine to quit.
        Assert.False(Engine.QuitRequested);

        Commands.Run("back");
        Click("MessagePopup/OK");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TheBackButtonUnderAnOpenMessageQueuesTheQuitQuestionBehindIt()
    {
        ReachMenu();
        bool? answered = null;
        // The callback records the answer given to this message.
        UIManager.instance.ShowPopup(new PopupData { headerText = "Note", bodyText = "First message", callback = ok => answered = ok });
        Commands.Run("back");
        // The back press does not replace the open message; its quit question waits behind it.
        Assert.Equal("First message", TextAt("MessagePopup/Body"));

        // OK answers the message itself; the quit question comes next and waits for its own answer.
        Click("MessagePopup/OK");
        // OK answers the first message with true and does not count as an answer to the quit
        // question.
        Assert.True(answered);
        Assert.False(Engine.QuitRequested);
        Assert.Equal("Do you want to quit the game?", TextAt("MessagePopup/Body"));
        Click("MessagePopup/Cancel");
        Assert.Null(Find("MessagePopup"));
        Assert.False(Engine.QuitRequested);
    }

    [Fact]
    public void StatsThatFailedToLoadAreNotOverwrittenOnTheServer()
    {
        // The server starts with 5 multiplayer matches in the player's stats.
        MakePlayer("Hero42", profile => profile.playerDataCollection = new Dictionary<string, int> { { "numMultiplayerMatchesPlayed", 5 } });
        // The server fails the next request for the collected stats once, as a dropped connection would.
        var scripts = (Dictionary<string, Func<JsonObject, Dictionary<string, string>, JsonObject>>)typeof(GameServer).GetField("scripts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        Func<JsonObject, Dictionary<string, string>, JsonObject> getStats = scripts["CC_GetCollectedPlayerData"];
        bool failed = false;
        // The wrapper throws a 503 on its first call and passes every later call to the original
        // handler.
        scripts["CC_GetCollectedPlayerData"] = (player, args) =>
        {
            if (failed) return getStats(player, args);
            failed = true;
            throw new ApiError(503, "Service unavailable");
        };
        Restart();
        // The failure happened during start-up, so the client started without the stored stats.
        Assert.True(failed);

        // A local change to the stats gives the save below something to send.
        PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numUpgrades");
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved.HasValue) && saved.Value);
        RunFrames(20);
        // The save keeps the server's count of 5 instead of replacing it with values that never
        // loaded.
        Assert.Equal(5, ServerProfile().playerDataCollection["numMultiplayerMatchesPlayed"]);
    }

    [Fact]
    public void ARestartFromTheDebugMenuIntoAnArenaUpLogsNoException()
    {
        ReachMenu();
        var exceptions = new System.Collections.Generic.List<string>();
        // The handler collects only messages logged as exceptions; errors and warnings are
        // ignored.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
        // The value before the restart, to compare with once the arena-up popup has appeared.
        int reached = PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numAchievementReached");

        // The debug menu sets the trophies of arena 2 on the server and restarts.
        for (int i = 0; i < 5; i++) Commands.Run("back");
        // 300 trophies is the arena 2 requirement, so the restart triggers an arena-up.
        Commands.Run("type MedalsInput 300");
        Click("DebugUI/Panel/SetMedals");
        // The second load of the intro scene marks the restart, and the popup shows that the
        // arena-up was reached.
        Assert.True(RunUntil(() => loadedScenes.Count(n => n == IntroScene.Name) == 2 && Find("ArenaUpPopup") != null));
        // The arena-up's achievement step is counted, and nothing throws.
        Assert.True(RunUntil(() => PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numAchievementReached") > reached));
        Assert.Empty(exceptions);
    }
}
