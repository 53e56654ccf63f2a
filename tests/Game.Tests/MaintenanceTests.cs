// Tests of the maintenance and update popups (issue: start and services): the server stand-in's service status,
// checked at login and every 30 s after it, opens the menu's message popup instead of the menu; its OK restarts
// the app. The client is version 0.5.11.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Xunit;

[Collection("Engine")]
public class MaintenanceTests : ProgramTestBase
{
    public MaintenanceTests() : base("maintenance-tests-") { }

    /// <summary>The "service" entry of the server's players file, as a player of the stand-in would set it.</summary>
    void SetService(bool active, string version)
    {
        JsonObject state = (JsonObject)typeof(AlmeliaServer.GameServer).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        state["service"] = new JsonObject { ["active"] = active, ["version"] = version };
    }

    [Fact]
    public void DuringMaintenanceTheMenuShowsTheMaintenancePopupAndGoesNoFurtherUntilOkRestarts()
    {
        MakePlayer("Hero42");
        SetService(false, "0.6.0");
        StartProgram();
        Assert.True(RunUntil(() => Find("MessagePopup") != null));
        Assert.Equal("Maintenance", TextAt("MessagePopup/Header"));
        Assert.Equal("The game is under maintenance. Please try again later.", TextAt("MessagePopup/Body"));
        Assert.Null(Find("MessagePopup/Cancel"));
        RunFrames(60);
        Assert.Equal(new[] { "SplashScene", "IntroScene" }, loadedScenes);
        Assert.Null(Find("Header/Profile/Name"));
        Assert.NotNull(Find("LoadingOverlay"));

        // OK restarts from the splash, which logs in again and meets the maintenance again.
        Click("MessagePopup/OK");
        Assert.True(RunUntil(() => loadedScenes.Count == 4 && Find("MessagePopup") != null));
        Assert.Equal(new[] { "SplashScene", "IntroScene", "SplashScene", "IntroScene" }, loadedScenes);
        Assert.Equal("Maintenance", TextAt("MessagePopup/Header"));
    }

    [Fact]
    public void AnOlderClientThanTheServersVersionIsAskedToUpdateAndOkRestarts()
    {
        MakePlayer("Hero42");
        SetService(true, "0.5.12");
        StartProgram();
        Assert.True(RunUntil(() => Find("MessagePopup") != null));
        Assert.Equal("Update required", TextAt("MessagePopup/Header"));
        Assert.Equal("A new version of the game is available. Please update to keep playing.", TextAt("MessagePopup/Body"));
        Assert.Null(Find("Header/Profile/Name"));

        Click("MessagePopup/OK");
        Assert.True(RunUntil(() => loadedScenes.Count == 3));
        Assert.Equal("SplashScene", loadedScenes.Last());
    }

    [Fact]
    public void TheCurrentVersionOpensTheMenuAndTheRunningCheckShowsAMaintenanceStartedLater()
    {
        MakePlayer("Hero42");
        SetService(true, "0.5.11");
        StartProgram();
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));
        Assert.Null(Find("MessagePopup"));

        // The service checker asks the server again 30 s after the login, then every 30 s.
        SetService(false, "0.6.0");
        Assert.True(RunUntil(() => Find("MessagePopup") != null));
        Assert.Equal("Maintenance", TextAt("MessagePopup/Header"));
        Assert.Equal(new[] { "SplashScene", "IntroScene" }, loadedScenes);
    }
}
