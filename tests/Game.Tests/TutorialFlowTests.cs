// Tests of the tutorial from a new device's start: a tutorial mission won and its reward tiers paid through
// ReturnFromMatch and the reward box, on the way to TutorialScene. The host's scenes from the splash scene on,
// through the frame loop, against the game's server stand-in started in-process with the tables of data/.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class TutorialFlowTests : ProgramTestBase
{
    public TutorialFlowTests() : base("tutorial-flow-tests-") { }

    protected override int TimeoutSeconds { get { return 60; } }

    /// <summary>Taps the open dialog box until it is read.</summary>
    void ReadDialog()
    {
        Assert.True(RunUntil(() => Find("Dialogs/DialogBox(Clone)") != null));
        GameObject box = Find("Dialogs/DialogBox(Clone)");
        while (box != null)
        {
            InputSimulator.Click(box);
            RunFrames(2);
        }
    }

    [Fact]
    public void FirstMissionWonByTheHeadquartersPaysEachRewardTierInItsBox()
    {
        StartProgram();
        Assert.True(RunUntil(() => Level.Instance != null && Level.Instance.CurrentGameState == GameState.Running));
        ProfileData start = GlobalAppData.instance.playerProfile;
        int coins = (int)start.softCurrency, gems = (int)start.hardCurrency;
        ReadDialog();
        ReadDialog();

        Entity headquarters = Level.Instance.Player2.MainBase;
        headquarters.Model.AdjustHealth(-headquarters.Model.CurrentHealth.AsFloat());
        Assert.True(RunUntil(() => Find("OK") != null));
        Assert.Equal(3, GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints);
        Click("OK");
        // The box holds the three tiers: 50 coins, 10 gems and 3 cards ud_1_01.
        Assert.True(RunUntil(() => Find("LuckyBox/UIOverlay/Tap") != null), string.Join(",", loadedScenes));
        while (SceneManager.GetActiveScene().name != TutorialScene.Name && Find("UIOverlay/Tap") != null)
        {
            Click("UIOverlay/Tap");
            RunFrames(2);
        }

        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == TutorialScene.Name));
        ProfileData profile = ServerProfile();
        Assert.Equal(3, profile.campaignMissionStats["m_00_001"]);
        Assert.Equal(coins + 50, (int)profile.softCurrency);
        Assert.Equal(gems + 10, (int)profile.hardCurrency);
        Assert.Equal(3, profile.cardCollection["ud_1_01"].owned);
    }
}
