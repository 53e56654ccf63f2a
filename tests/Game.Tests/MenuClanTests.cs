// Tests of the menu's clan jobs (create, edit, search and join, info with the member ladder, leave, chat, card
// gifts, the global clan ladder, friendly battles): the host's scenes from the splash on, through the frame loop,
// against the game's server stand-in started in-process; the other clan members play through the server's own
// endpoints.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests in the "Engine" xUnit collection never run in parallel with each other, which these tests
/// rely on because they all drive the same shared statics, GlobalAppData.instance and
/// GameManager.Instance.
/// </summary>
[Collection("Engine")]
public class MenuClanTests : ProgramTestBase
{
    public MenuClanTests() : base("clan-tests-") { }

    /// <summary>
    /// Looks the object up by path and types into its InputField. If the path finds nothing,
    /// GetComponent is called on null and the test stops with an exception instead of typing
    /// nowhere.
    /// </summary>
    static void Type(string path, string text) { InputSimulator.Type(Find(path).GetComponent<InputField>(), text); }

    /// <summary>The local player past the tutorial (level 2, where clans open), in the menu on the clan screen.</summary>
    void StartOnClanScreen(int trophies = 300, int xp = 30)
    {
        // The profile is shaped before the program starts. The xp value decides whether clans are
        // open: the default of 30 reaches level 2, and the locked-screen test passes 10. The three
        // owned copies of ud_1 are what the gift tests count from: receiving one makes 4, and
        // sending one leaves 2.
        MakePlayer("Hero42", profile =>
        {
            profile.xp = xp;
            profile.trophies = trophies;
            profile.cardCollection["ud_1"].owned = 3;
        });
        OpenMenuOnClanScreen();
    }

    void OpenMenuOnClanScreen()
    {
        StartProgram();
        // Waits until the header shows the player's name, so the profile has loaded before the
        // footer button is pressed.
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));
        Click("Footer/ClanButton");
        // The screen slides in (0.5 s) and is set up again when it stands.
        for (int i = 0; i < 20; i++) Engine.Frame();
        // Any of the three states counts here: no clan yet, already in a clan, or locked below
        // level 2. Each test then checks which one it expects.
        Assert.True(RunUntil(() => Find("ClanScreen/JoinCreate") != null || Find("ClanScreen/ClanMain") != null || Find("ClanScreen/Locked") != null));
    }

    // ---- the other players, through the server's endpoints ----

    JsonObject Handle(string endpoint, JsonObject body)
    {
        // The server takes the endpoint name and the request body as a JSON string, and answers
        // with an object that carries code, status and data.
        JsonObject reply = server.Handle(endpoint, body.ToJsonString());
        // Any code other than 200 fails the test, and the failure message names the endpoint and
        // the server's status.
        Assert.True((int)reply["code"] == 200, endpoint + ": " + reply["status"]);
        // Gives back only the payload, or null when data is not a JSON object.
        return reply["data"] as JsonObject;
    }

    /// <summary>Another player with a name, trophies and two copies of ud_1; returns the session ticket.</summary>
    string OtherPlayer(string name, int trophies)
    {
        // Logging in with the name as the custom ID yields the session ticket. Every later call
        // made for this player carries that ticket.
        string ticket = Handle("LoginWithCustomID", new JsonObject { ["customID"] = name })["sessionTicket"].ToString();
        // Writes the profile the clan scripts read. The two copies of ud_1 are what the gift tests
        // trace: the rival sending one goes from 2 to 1, and receiving one goes from 2 to 3.
        Handle("UpdateUserData", new JsonObject
        {
            ["sessionTicket"] = ticket,
            ["userData"] = new JsonObject
            {
                ["username"] = name, ["trophies"] = trophies, ["xp"] = 30,
                ["cardCollection"] = new JsonObject { ["ud_1"] = new JsonObject { ["uniqueID"] = "ud_1", ["level"] = 1, ["owned"] = 2 } },
            },
        });
        return ticket;
    }

    JsonObject Call(string ticket, string script, JsonObject param = null)
    {
        // Cloud scripts run through the CallCloudCode endpoint. A missing param becomes an empty
        // object, so the script always receives an object.
        JsonObject data = Handle("CallCloudCode", new JsonObject { ["sessionTicket"] = ticket, ["scriptName"] = script, ["param"] = param ?? new JsonObject() });
        // The script's result comes back as a JSON string in rawResult and is parsed a second
        // time. A result that is not an object comes back as null.
        return JsonNode.Parse(data["rawResult"].ToString()) as JsonObject;
    }

    string CreateClan(string ticket, string name)
    {
        // Creates a clan with an empty description for the ticket's player, and returns the new
        // clan's id from the reply.
        return Handle("UpsertClan", new JsonObject { ["sessionTicket"] = ticket, ["clanName"] = name, ["commandType"] = "cr", ["clanDesc"] = "" })["clanID"].ToString();
    }

    [Fact]
    public void CreateAClanWithAValidNameThenEditItsDescription()
    {
        // The rival's clan "Rivals" has to exist first, so that "rivals" below can be refused as a
        // taken name.
        CreateClan(OtherPlayer("Rival", 500), "Rivals");
        StartOnClanScreen();
        Click("JoinCreate/Create");
        // The header reads CREATE here and EDIT when the same popup is reopened from the info
        // popup.
        Assert.Equal("CREATE", TextAt("ClanCreatePopup/Header"));

        // Too short a name, then signs other than letters and digits: refused before the server.
        Type("ClanCreatePopup/NameInput", "abc");
        Click("ClanCreatePopup/Create");
        Assert.StartsWith("Unable to create clan", TextAt("MessagePopup/Body"));
        Click("MessagePopup/OK");
        // The space is the only sign other than letters and digits in "Iron Wolves", so this
        // request is refused locally too.
        Type("ClanCreatePopup/NameInput", "Iron Wolves");
        Click("ClanCreatePopup/Create");
        Assert.NotNull(Find("MessagePopup"));
        Click("MessagePopup/OK");

        // A name another clan holds: the server refuses it.
        Type("ClanCreatePopup/NameInput", "rivals");
        // "rivals" differs from "Rivals" only in case, and the server still refuses it. The name
        // check therefore ignores case.
        Click("ClanCreatePopup/Create");
        // This refusal comes back from the server, so it is awaited over frames. The create popup
        // closes with it, which is why the create popup is opened again below.
        Assert.True(RunUntil(() => Find("MessagePopup") != null));
        Assert.Null(Find("ClanCreatePopup"));
        Click("MessagePopup/OK");
        Click("JoinCreate/Create");

        Type("ClanCreatePopup/NameInput", "IronWolves");
        Type("ClanCreatePopup/DescriptionInput", "We bite");
        Click("ClanCreatePopup/ChooseEmblem");
        // Four emblems are offered. Clicking the one at index 2 closes the picker, and that index
        // becomes the clan's ClanEmblemId, as checked once the clan exists.
        Assert.Equal(4, FindAll("EmblemPopup/Content/Emblem(Clone)").Count);
        InputSimulator.Click(FindAll("EmblemPopup/Content/Emblem(Clone)")[2]);
        Assert.Null(Find("EmblemPopup"));
        Click("ClanCreatePopup/Create");
        // The clan main view shows the name only after the server has created the clan and the
        // screen has been rebuilt.
        Assert.True(RunUntil(() => TextAt("ClanMain/ClanHeader/Name") == "IronWolves"));
        Assert.Null(Find("ClanCreatePopup"));
        Assert.Equal(2, GlobalAppData.instance.PlayerClanInfo.ClanEmblemId);

        // The owner edits the description through the info popup.
        Click("ClanMain/Info");
        // The info popup fills in after its data arrives, so its fields are awaited rather than
        // read at once.
        Assert.True(RunUntil(() => TextAt("ClanInfoPopup/clanNameTF") == "IronWolves"));
        Assert.Equal("We bite", TextAt("ClanInfoPopup/clanDescriptionTF"));
        // Only the owner sees Edit; the join test checks that a plain member does not. Saving goes
        // through the same Create button.
        Click("ClanInfoPopup/Edit");
        Assert.Equal("EDIT", TextAt("ClanCreatePopup/Header"));
        Type("ClanCreatePopup/DescriptionInput", "We bite hard");
        Click("ClanCreatePopup/Create");
        // Waits until the edit popup has closed and the clan view is back, before opening the info
        // popup again.
        Assert.True(RunUntil(() => Find("ClanCreatePopup") == null && Find("ClanMain/Info") != null));
        Click("ClanMain/Info");
        Assert.True(RunUntil(() => TextAt("ClanInfoPopup/clanDescriptionTF") == "We bite hard"));
    }

    [Fact]
    public void JoinAnotherPlayersClanSeeItsMemberLadderAndLeave()
    {
        string rival = OtherPlayer("Rival", 500);
        CreateClan(rival, "Rivals");
        // A clan whose trophy limit is above the player's is not offered.
        Handle("UpsertClan", new JsonObject { ["sessionTicket"] = OtherPlayer("Elite", 900), ["clanName"] = "Elites", ["commandType"] = "cr", ["minimumTrophies"] = 800 });
        StartOnClanScreen(300);

        Click("JoinCreate/Join");
        Assert.True(RunUntil(() => FindAll("ClanSelectPopup/Content/ClanRow(Clone)").Count == 1));
        // The space in "Riv als" is refused locally with a message, and the list stays as it was,
        // so the Rivals row can still be read and clicked.
        Type("ClanSelectPopup/SearchInput", "Riv als");
        Click("ClanSelectPopup/Search");
        Assert.Equal("Illegal characters in the clan search field, please try again", TextAt("MessagePopup/Body"));
        Click("MessagePopup/OK");
        Assert.Equal("Rivals", TextAt("ClanRow(Clone)/clanNameTF"));
        // One member, the owner, against the cap of 100 that the row shows.
        Assert.Equal("1 / 100", TextAt("ClanRow(Clone)/clanMemberTF"));
        Click("ClanRow(Clone)");
        Assert.True(RunUntil(() => TextAt("ClanInfoPopup/Members/MemberRow(Clone)/usernameTF") == "Rival"));
        // Viewed from the search list before joining, the popup offers Join and no Leave.
        Assert.Null(Find("ClanInfoPopup/Leave"));
        Click("ClanInfoPopup/Join");
        Assert.True(RunUntil(() => TextAt("ClanMain/ClanHeader/Name") == "Rivals"));
        // The header's trophies are the members' sum: the rival's 500 plus the player's 300 make
        // 800.
        Assert.Equal("800", TextAt("ClanMain/ClanHeader/Trophies"));

        // The members' ladder: by trophies, numbered from 1; only the owner may edit.
        Click("ClanMain/Info");
        Assert.True(RunUntil(() => FindAll("ClanInfoPopup/Members/MemberRow(Clone)").Count == 2));
        var rows = FindAll("ClanInfoPopup/Members/MemberRow(Clone)");
        // Each row reads as position, name and trophies. The rival's 500 puts them first, ahead of
        // the player's 300.
        Assert.Equal(new[] { "1 Rival 500", "2 Hero42 300" }, rows.Select(r => string.Join(" ",
            new[] { "positionTF", "usernameTF", "trophyTF" }.Select(f => r.transform.Find(f).GetComponent<Text>().text))));
        Assert.Null(Find("ClanInfoPopup/Edit"));

        Click("ClanInfoPopup/Leave");
        // Leaving asks for confirmation first; OK confirms it.
        Click("MessagePopup/OK");
        Assert.True(RunUntil(() => Find("ClanScreen/JoinCreate") != null));
        Assert.Null(Find("ClanInfoPopup"));
        Assert.Equal("", GlobalAppData.instance.playerProfile.clanID);
        // The server agrees: after the player leaves, the clan counts only its owner.
        Assert.Equal(1, (int)Call(rival, "CC_GetClanInfo")["playerCount"]);
    }

    [Fact]
    public void ASearchByNameListsTheClansWhoseNamesHoldIt()
    {
        CreateClan(OtherPlayer("Rival", 500), "Rivals");
        CreateClan(OtherPlayer("Wolf", 400), "IronWolves");
        StartOnClanScreen();

        Click("JoinCreate/Join");
        Assert.True(RunUntil(() => FindAll("ClanSelectPopup/Content/ClanRow(Clone)").Count == 2));
        // The lower-case "wolves" finds "IronWolves", so the search matches part of the name and
        // ignores case.
        Type("ClanSelectPopup/SearchInput", "wolves");
        Click("ClanSelectPopup/Search");
        Assert.True(RunUntil(() => FindAll("ClanSelectPopup/Content/ClanRow(Clone)").Count == 1));
        Assert.Equal("IronWolves", TextAt("ClanRow(Clone)/clanNameTF"));
        // Its info shows its place in the clan ladder, by trophies.
        Click("ClanRow(Clone)");
        // Rank 2, because IronWolves' 400 trophies are fewer than the 500 of Rivals.
        Assert.True(RunUntil(() => TextAt("ClanInfoPopup/clanRankTF") == "2"));
    }

    /// <summary>The local player in the clan of another player, who is its owner.</summary>
    string StartInRivalsClan()
    {
        string rival = OtherPlayer("Rival", 500);
        string clanId = CreateClan(rival, "Rivals");
        StartOnClanScreen(300);
        // Stays null until the callback answers, so the wait below tells "not yet" apart from a
        // refusal.
        bool? joined = null;
        // The player joins through the app data directly, not through the search popup.
        GlobalAppData.instance.JoinClan(clanId, ok => joined = ok);
        Assert.True(RunUntil(() => joined == true));
        // The menu is opened again so that the clan screen is built for a player who is now a
        // member.
        OpenMenuOnClanScreen();
        Assert.True(RunUntil(() => Find("ClanScreen/ClanMain") != null));
        return rival;
    }

    static List<string> NewsBodies(string entry)
    {
        // Collects the Body text of each entry of the given kind in the news list, in the order
        // they are found.
        return FindAll("News/Content/" + entry + "(Clone)").Select(e => e.transform.Find("Body").GetComponent<Text>().text).ToList();
    }

    [Fact]
    public void ChatMessagesOfTheClanReachTheNewsFeed()
    {
        string rival = StartInRivalsClan();
        // The rival posts first, so feed order puts "Welcome!" ahead of the player's message.
        Call(rival, "CC_PostChatMessage", new JsonObject { ["msg"] = "Welcome!" });
        Type("ClanMain/MessageInput", "Hello clan");
        Click("ClanMain/Send");
        // The input empties once the send succeeds, which shows the message reached the server.
        Assert.True(RunUntil(() => Find("ClanMain/MessageInput").GetComponent<InputField>().text == ""));

        // The feed polls the server every 5 s and adds what is new, oldest first.
        Assert.True(RunUntil(() => NewsBodies("ChatEntry").Count == 2));
        Assert.Equal(new[] { "Welcome!", "Hello clan" }, NewsBodies("ChatEntry"));
        // The second entry's header names its sender, the local player.
        Assert.Equal("Hero42", FindAll("News/Content/ChatEntry(Clone)")[1].transform.Find("Header").GetComponent<Text>().text);

        // Shorter than 3 signs: refused before the server, the text stays for another try.
        Type("ClanMain/MessageInput", "hi");
        Click("ClanMain/Send");
        Assert.NotNull(Find("MessagePopup"));
        Assert.Equal("hi", Find("ClanMain/MessageInput").GetComponent<InputField>().text);
    }

    int Owned(string ticket, string card)
    {
        // Reads the other player's profile as stored on the server, not the local copy.
        JsonObject profile = Handle("GetUserData", new JsonObject { ["sessionTicket"] = ticket })["userData"] as JsonObject;
        return (int)profile["cardCollection"][card]["owned"];
    }

    /// <summary>
    /// The progress label of the gift entry in the news list, written as given / target.
    /// </summary>
    static string GiftProgress() { return TextAt("News/Content/GiftEntry(Clone)/Progress"); }

    [Fact]
    public void RequestACardWhichAnotherMemberSends()
    {
        string rival = StartInRivalsClan();
        Click("ClanMain/RequestCards");
        // The owned cards of common and rare rarity; ud_1 comes first in the unit table.
        Assert.True(FindAll("GiftCardPopup/Content/Card(Clone)").Count > 1);
        InputSimulator.Click(FindAll("GiftCardPopup/Content/Card(Clone)")[0]);
        Assert.Null(Find("GiftCardPopup"));
        // Arena 2 (300 trophies): 16 common cards.
        Assert.True(RunUntil(() => GiftProgress() == "0 / 16"));
        // The requester's own entry has no Gift button.
        Assert.Null(Find("GiftEntry(Clone)/Gift"));
        // One request per cooldown.
        Assert.False(Find("ClanMain/RequestCards").GetComponent<Button>().interactable);
        // The button is disabled right after the request, and the label shows the time left before
        // the next one.
        Assert.Equal("Next request in 7h 59m", TextAt("ClanMain/Cooldown"));

        // The local player's userID is the receiver the rival's gift is addressed to.
        string me = GlobalAppData.instance.playerProfile.userID;
        Call(rival, "CC_SendClanGift", new JsonObject { ["receiverID"] = me, ["itemID"] = "ud_1" });
        Assert.True(RunUntil(() => GiftProgress() == "1 / 16"));
        // The gift reaches the local profile: 3 copies become 4. On the server the rival's 2
        // become 1.
        Assert.True(RunUntil(() => GlobalAppData.instance.playerProfile.cardCollection["ud_1"].owned == 4));
        Assert.Equal(1, Owned(rival, "ud_1"));
    }

    [Fact]
    public void SendACardToAnotherMembersRequest()
    {
        string rival = StartInRivalsClan();
        Call(rival, "CC_PostClanGiftRequest", new JsonObject { ["itemID"] = "ud_1" });
        // This time the rival asks, and the target shown is 8.
        Assert.True(RunUntil(() => GiftProgress() == "0 / 8"));
        // The coins are recorded before giving, so the reward can be seen as a rise.
        int coins = GlobalAppData.instance.playerProfile.softCurrency;

        Click("GiftEntry(Clone)/Gift");
        // The progress changes at once on the click, without waiting for the server.
        Assert.Equal("1 / 8", GiftProgress());
        // The rival's 2 copies become 3 on the server.
        Assert.True(RunUntil(() => Owned(rival, "ud_1") == 3));
        // The giver's card goes, and the reward (ClanGiftRewards) comes with the profile's reload.
        Assert.True(RunUntil(() => GlobalAppData.instance.playerProfile.cardCollection["ud_1"].owned == 2));
        Assert.True(RunUntil(() => GlobalAppData.instance.playerProfile.softCurrency > coins));
    }

    [Fact]
    public void TheGlobalClanLadderListsClansByTheirMembersTrophies()
    {
        // Clan trophies are the members' sums. Highs has High's 400 plus Mid's 250, making 650,
        // which ranks it above Solos at 600 and Lows at 100. The local player has no clan, so
        // there are three rows.
        CreateClan(OtherPlayer("Low", 100), "Lows");
        string high = CreateClan(OtherPlayer("High", 400), "Highs");
        Call(OtherPlayer("Mid", 250), "CC_JoinClan", new JsonObject { ["clanID"] = high });
        CreateClan(OtherPlayer("Solo", 600), "Solos");
        StartOnClanScreen();

        Click("JoinCreate/Ladder");
        Assert.True(RunUntil(() => FindAll("ClanLadderPopup/Content/ClanRow(Clone)").Count == 3));
        Assert.Equal(new[] { "1 Highs 650", "2 Solos 600", "3 Lows 100" }, FindAll("ClanLadderPopup/Content/ClanRow(Clone)").Select(r => string.Join(" ",
            new[] { "clanRankTF", "clanNameTF", "clanTrophiesTF" }.Select(f => r.transform.Find(f).GetComponent<Text>().text))));
        // A row opens the clan's info, without a join button from the ladder.
        InputSimulator.Click(FindAll("ClanLadderPopup/Content/ClanRow(Clone)")[0]);
        // Highs has two members, its owner and Mid.
        Assert.True(RunUntil(() => FindAll("ClanInfoPopup/Members/MemberRow(Clone)").Count == 2));
        Assert.Equal("Highs", TextAt("ClanInfoPopup/clanNameTF"));
        Assert.Null(Find("ClanInfoPopup/Join"));
    }

    JsonObject Battle(string ticket)
    {
        // Reads the clan news as the given player sees it. It takes the last entry whose body
        // mentions ClanFriendlyBattleRequest and parses that body as JSON. With no such entry,
        // Last throws.
        string body = Call(ticket, "CC_GetClanNews")["news"].AsArray().Select(n => n["body"].ToString()).Last(b => b.Contains("ClanFriendlyBattleRequest"));
        return JsonNode.Parse(body) as JsonObject;
    }

    [Fact]
    public void RequestAFriendlyBattleAndCancelIt()
    {
        string rival = StartInRivalsClan();
        Click("ClanMain/FriendlyBattle");
        // Siege is the map already chosen when the popup opens.
        Assert.Equal("Siege", TextAt("FriendlyBattlePopup/Map/Caption"));
        Click("FriendlyBattlePopup/Fight");

        // The host's room is opened under the battle's id; the clan screen is held until the battle ends.
        Assert.True(RunUntil(() => GameManager.Instance.CurrentFriendlyBattleConfig != null && PhotonNetwork.inRoom));
        JsonObject battle = Battle(rival);
        Assert.Equal("Siege", battle["selectedMap"].ToString());
        // The room's id is the battle's uniqueId, which is how a guest can find it.
        Assert.Equal(battle["uniqueId"].ToString(), GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
        Assert.True(GameManager.Instance.CurrentFriendlyBattleConfig.IsHost);
        Assert.Null(Find("FriendlyBattlePopup"));
        Assert.False(Find("ClanMain/FriendlyBattle").GetComponent<Button>().interactable);
        // The footer blocker keeps the player from leaving the clan screen while the battle is
        // open.
        Assert.NotNull(Find("FooterBlocker"));

        // Its news entry offers the requester the cancel button.
        Assert.True(RunUntil(() => Find("BattleEntry(Clone)/WaitingForPlayer/Cancel") != null));
        Assert.Null(Find("BattleEntry(Clone)/WaitingForPlayer/Accept"));
        // Only the waiting group shows; the other three groups of the entry are hidden.
        Assert.Equal(new[] { "WaitingForPlayer" }, ShownGroups(Find("BattleEntry(Clone)")));
        Click("BattleEntry(Clone)/WaitingForPlayer/Cancel");
        // Cancelling clears the config and re-enables the button at once; the news entry follows
        // after a poll.
        Assert.Null(GameManager.Instance.CurrentFriendlyBattleConfig);
        Assert.True(Find("ClanMain/FriendlyBattle").GetComponent<Button>().interactable);
        Assert.True(RunUntil(() => Find("BattleEntry(Clone)/Cancelled") != null));
        Assert.Equal(new[] { "Cancelled" }, ShownGroups(Find("BattleEntry(Clone)")));
        // The server keeps the cancelled battle with status 3, the same value that later tests
        // wait for after a cancel.
        Assert.Equal(3, (int)Battle(rival)["friendlyBattleStatus"]);
    }

    /// <summary>The status groups that a friendly battle's news entry shows.</summary>
    static string[] ShownGroups(GameObject entry)
    {
        // Checks the four groups in a fixed order and keeps the active ones. Every entry must hold
        // all four children, since a missing one makes transform.Find return null and the call
        // fails.
        return new[] { "WaitingForPlayer", "CurrentlyPlaying", "Finished", "Cancelled" }.Where(g => entry.transform.Find(g).gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void EachFriendlyBattleEntryShowsOnlyItsOwnStatusGroup()
    {
        string rival = StartInRivalsClan();
        string mate = OtherPlayer("Mate", 200);
        // Mate joins the rival's clan by the id that CC_GetClanInfo reports.
        Call(mate, "CC_JoinClan", new JsonObject { ["clanID"] = Call(rival, "CC_GetClanInfo")["clanID"].ToString() });
        // The rival's request, cancelled; then another member's, open.
        string first = Call(rival, "CC_RequestClanFriendlyBattle", new JsonObject { ["selectedMap"] = "Siege" })["battleId"].ToString();
        Call(rival, "CC_CancelFriendlyBattle", new JsonObject { ["battleId"] = first });
        Call(mate, "CC_RequestClanFriendlyBattle", new JsonObject { ["selectedMap"] = "Domination" });

        Assert.True(RunUntil(() => FindAll("News/Content/BattleEntry(Clone)").Count == 2));
        var entries = FindAll("News/Content/BattleEntry(Clone)");
        // Entries follow request order: the rival's cancelled battle first, then Mate's open one.
        Assert.Equal(new[] { "Cancelled" }, ShownGroups(entries[0]));
        Assert.Equal(new[] { "WaitingForPlayer" }, ShownGroups(entries[1]));
        Assert.Equal("Mate", entries[1].transform.Find("WaitingForPlayer/Challenger").GetComponent<Text>().text);
        Assert.NotNull(Find("BattleEntry(Clone)/WaitingForPlayer/Accept"));
    }

    [Fact]
    public void AcceptAnotherMembersFriendlyBattle()
    {
        string rival = StartInRivalsClan();
        string battleId = Call(rival, "CC_RequestClanFriendlyBattle", new JsonObject { ["selectedMap"] = "Domination" })["battleId"].ToString();
        Assert.True(RunUntil(() => Find("BattleEntry(Clone)/WaitingForPlayer/Accept") != null));
        Assert.Equal("Rival", TextAt("BattleEntry(Clone)/WaitingForPlayer/Challenger"));
        // Only the requester gets Cancel, so the guest sees Accept alone.
        Assert.Null(Find("BattleEntry(Clone)/WaitingForPlayer/Cancel"));

        Click("BattleEntry(Clone)/WaitingForPlayer/Accept");
        // The guest starts the friendly battle: it looks for the host's room, in the battle's game mode.
        Assert.True(RunUntil(() => GameManager.Instance.CurrentFriendlyBattleConfig != null));
        FriendlyBattleConfig config = GameManager.Instance.CurrentFriendlyBattleConfig;
        Assert.Equal(battleId, config.RoomId);
        Assert.False(config.IsHost);
        Assert.Equal(GameMode.Domination, config.GameMode);
        // Accepting also switches matchmaking to MatchWithFriend.
        Assert.Equal(MatchmakingType.MatchWithFriend, GameManager.Instance.MatchmakingType);
        JsonObject battle = Battle(rival);
        // The server records the accept with status 1 and the guest's name, and the entry moves to
        // CurrentlyPlaying.
        Assert.Equal(1, (int)battle["friendlyBattleStatus"]);
        Assert.Equal("Hero42", battle["otherPlayerName"].ToString());
        Assert.True(RunUntil(() => TextAt("BattleEntry(Clone)/CurrentlyPlaying/Opponent") == "Hero42"));

        // The host's room never opens: after 30 s the guest gives up and cancels the battle.
        for (int i = 0; i < 25 * 30; i++) Engine.Frame();
        Assert.NotNull(GameManager.Instance.CurrentFriendlyBattleConfig);
        Assert.True(RunUntil(() => GameManager.Instance.CurrentFriendlyBattleConfig == null));
        Assert.True(RunUntil(() => (int)Battle(rival)["friendlyBattleStatus"] == 3));

        // A battle that is no longer open cannot be accepted twice.
        Assert.Equal("BATTLE_NOT_OPEN", Call(rival, "CC_AcceptFriendlyBattleRequest", new JsonObject { ["battleId"] = battleId })["ERROR_MSG"]?.ToString());
    }

    [Fact]
    public void ARequestWhileTheOldOneIsStillOpenCancelsItAndRequestsAnew()
    {
        string rival = StartInRivalsClan();
        Click("ClanMain/FriendlyBattle");
        Click("FriendlyBattlePopup/Fight");
        Assert.True(RunUntil(() => GameManager.Instance.CurrentFriendlyBattleConfig != null));
        // The first request's room id, for comparing with the second.
        string first = GameManager.Instance.CurrentFriendlyBattleConfig.RoomId;

        // The program starts again with the request still open on the server.
        OpenMenuOnClanScreen();
        Assert.True(RunUntil(() => Find("ClanScreen/ClanMain") != null));
        Click("ClanMain/FriendlyBattle");
        Click("FriendlyBattlePopup/Fight");
        Assert.True(RunUntil(() => GameManager.Instance.CurrentFriendlyBattleConfig != null));
        // The new request gets a new battle id and room.
        Assert.NotEqual(first, GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
        var statuses = Call(rival, "CC_GetClanNews")["news"].AsArray().Select(n => (int)JsonNode.Parse(n["body"].ToString())["friendlyBattleStatus"]);
        // The news then holds both battles: the old one cancelled (3) and the new one open (0).
        Assert.Equal(new[] { 3, 0 }, statuses);
    }

    [Fact]
    public void BelowLevelTwoTheClanScreenIsLocked()
    {
        // An xp of 10 keeps the player below level 2, so the locked panel shows instead of the
        // join and create view.
        StartOnClanScreen(300, 10);
        Assert.NotNull(Find("ClanScreen/Locked"));
        Assert.Null(Find("ClanScreen/JoinCreate"));
        Assert.Equal("Clans unlock at level 2.", TextAt("ClanScreen/Locked/Text"));
    }
}
