// Tests of the start (issue: splash, game data, login, then the first tutorial mission or the menu): the host's
// scenes from the splash scene on, through the frame loop, against the game's server stand-in started in-process
// on a free loopback port with the tables of data/.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using AlmeliaServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class StartTests : ProgramTestBase
{
    public StartTests() : base("start-tests-") { }

    [Fact]
    public void NewDeviceGetsANewPlayerAndIsSentToTheFirstTutorialMission()
    {
        StartProgram();
        Assert.True(RunUntil(() => loadedScenes.Count == 2));

        Assert.Equal(new[] { "SplashScene", Scenes.TutorialMatch }, loadedScenes);
        Assert.Equal("m_00_001", GameManager.Instance.CurrentMatchConfig.MissionId);
        ProfileData profile = GlobalAppData.instance.playerProfile;
        Assert.Equal(500, (int)profile.softCurrency);
        Assert.Equal(8, profile.hands[0].unitIDs.Count);
        Assert.Empty(profile.campaignMissionStats);
    }

    [Fact]
    public void PlayerWhoFinishedTheTutorialReachesTheMenuWithTheHeaderFromTheServer()
    {
        MakePlayer(new Dictionary<string, int> { { "m_00_003", 3 } }, "Hero42");

        StartProgram();
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));
        Assert.Equal(new[] { "SplashScene", "IntroScene" }, loadedScenes);
        RunFrames(40);
        Assert.Equal("1", TextAt("Header/XP/Level"));
        Assert.Equal("500", TextAt("Header/Coins/Amount"));
        Assert.Equal("50", TextAt("Header/Gems/Amount"));
        Assert.Equal("Arena 1", TextAt("FightScreen/Arena"));
        Assert.Null(Find("EnterNamePopup"));
        Assert.NotNull(Find("Footer/FightButton"));
    }

    [Fact]
    public void PlayerWithoutANameMustEnterAValidOneWhichIsSavedToTheServer()
    {
        MakePlayer(new Dictionary<string, int> { { "m_00_003", 3 } }, "");
        StartProgram();
        Assert.True(RunUntil(() => Find("EnterNamePopup") != null));
        // Sent to the background and back before a name is set: the pause doesn't count, and the app doesn't restart.
        Engine.SetApplicationPause(true);
        Engine.SetApplicationPause(false);
        RunFrames(5);
        Assert.Equal(new[] { "SplashScene", "IntroScene" }, loadedScenes);

        // Confirmed before any edit, and with other signs than letters and digits: refused.
        Click("EnterNamePopup/Confirm");
        Assert.Equal("Please enter a name of letters and digits only.", TextAt("MessagePopup/Body"));
        Click("MessagePopup/OK");
        InputSimulator.Type(Find("NameInput").GetComponent<InputField>(), "bad name!");
        Click("EnterNamePopup/Confirm");
        Assert.NotNull(Find("MessagePopup"));
        Click("MessagePopup/OK");

        InputSimulator.Type(Find("NameInput").GetComponent<InputField>(), "Hero42");
        Click("EnterNamePopup/Confirm");
        Assert.True(RunUntil(() => Find("TalkingHead/Continue") != null));
        Assert.Null(Find("EnterNamePopup"));
        // The closing tutorial line: a first tap shows all its text, the next closes it and opens the menu.
        Click("TalkingHead/Continue");
        Click("TalkingHead/Continue");
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));

        StartProgram();
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));
    }

    [Fact]
    public void AProfileReloadThatFailsAfterTheNameIsSavedRestartsIntoTheMenu()
    {
        MakePlayer(new Dictionary<string, int> { { "m_00_003", 3 } }, "");
        StartProgram();
        Assert.True(RunUntil(() => Find("EnterNamePopup") != null));

        // The server fails the next profile request once, as a dropped connection would.
        var endpoints = (Dictionary<string, Func<JsonObject, JsonObject>>)typeof(GameServer).GetField("endpoints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        Func<JsonObject, JsonObject> getUserData = endpoints["GetUserData"];
        bool failed = false;
        endpoints["GetUserData"] = request =>
        {
            if (failed) return getUserData(request);
            failed = true;
            throw new ApiError(503, "Service unavailable");
        };

        InputSimulator.Type(Find("NameInput").GetComponent<InputField>(), "Hero42");
        Click("EnterNamePopup/Confirm");
        Assert.True(RunUntil(() => failed && TextAt("Header/Profile/Name") == "Hero42"));
        Assert.Equal(new[] { "SplashScene", "IntroScene", "SplashScene", "IntroScene" }, loadedScenes);
    }

    [Fact]
    public void WithTheServerStoppedTheSplashShowsTheLoginErrorAndGoesNoFurther()
    {
        server.Stop();
        StartProgram();
        Assert.True(RunUntil(() => Find("ErrorPopup") != null));
        Assert.Equal("Error", TextAt("ErrorPopup/Header"));
        Assert.Equal("Unable to log in. Please try again later.", TextAt("ErrorPopup/Body"));
        RunFrames(120);
        Assert.Equal(new[] { "SplashScene" }, loadedScenes);
    }
}
