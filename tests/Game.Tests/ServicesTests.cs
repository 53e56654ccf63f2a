// Tests of the game's own services (localisation, data tables, lucky box status, JSON objects) through the
// first commit's code that uses them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zaltavik;

/// <summary>
/// Every test here changes the static Engine state, and the constructor resets it. Putting the
/// class in the shared "Engine" xUnit collection keeps its tests from running in parallel with
/// other classes that use the same Engine.
/// </summary>
[Collection("Engine")]
public class ServicesTests
{
    /// <summary>
    /// The folder that WriteTable fills. Engine.DataRoot points at it, so the game data loader
    /// reads the tables from its gamedata subfolder.
    /// </summary>
    readonly string dataRoot;

    public ServicesTests()
    {
        // Reset runs before any path is set, so each test starts from a fresh Engine and only then
        // points it at its own folders.
        Engine.Reset();
        // The "N" GUID format (32 hex digits, no dashes) gives every test instance its own temp
        // folder, so no test sees another's files.
        string root = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
        Engine.PersistentDataPath = Path.Combine(root, "persistent");
        dataRoot = Path.Combine(root, "data");
        // Only gamedata is created here; the persistent folder is left to whatever code writes
        // there.
        Directory.CreateDirectory(Path.Combine(dataRoot, "gamedata"));
        Engine.DataRoot = dataRoot;
    }

    /// <summary>Sets a field as the inspector would (private [SerializeField] fields too).</summary>
    static void Set(object target, string field, object value)
    {
        Type type = target.GetType();
        FieldInfo info = null;
        // The loop walks up the base types because GetField with these flags does not return
        // private fields declared on a base class. A private field of a parent component is found
        // only on the parent's Type.
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        // If no type in the chain declares the field, info stays null and this line throws a
        // NullReferenceException, so a misspelt field name fails the test here.
        info.SetValue(target, value);
    }

    static T Make<T>(string name) where T : Component
    {
        // Each call makes a new GameObject, so two components made with the same name are still
        // separate objects.
        return new GameObject(name).AddComponent<T>();
    }

    static GlobalAppData MakeAppData(params StringTable[] strings)
    {
        GlobalAppData appData = Make<GlobalAppData>("GlobalAppData");
        foreach (StringTable row in strings)
            appData.stringDictionary[row.uniqueID] = row;
        return appData;
    }

    static Text MakeLabel(string stringId, string editorText)
    {
        // The Text starts with editorText, so a test can tell whether the label replaced it.
        Text text = Make<Text>("Label");
        text.text = editorText;
        LabelHandler label = text.gameObject.AddComponent<LabelHandler>();
        // These are the private fields the inspector would wire; the label does its work on the
        // next Engine.Frame.
        Set(label, "textField", text);
        Set(label, "stringID", stringId);
        return text;
    }

    [Fact]
    public void LabelShowsTheStringOfTheChosenLanguageFallingBackToEnglishAndKeepsItsTextForAMissingKey()
    {
        // One row has a German string; the other has an empty German string, to exercise the
        // fallback to English.
        GlobalAppData appData = MakeAppData(
            new StringTable { uniqueID = "options_connect", en = "Connect", de = "Verbinden" },
            new StringTable { uniqueID = "options_turnOn", en = "Turn on", de = "" });
        // The language is set before the labels exist, so their first frame already shows German.
        appData.LocalisationID = LanguageCode.DE;

        Text translated = MakeLabel("options_connect", "editor");
        // This id differs in case from options_turnOn, and the test still expects the row to be
        // found, so the lookup ignores case.
        Text untranslated = MakeLabel("OPTIONS_TURNON", "editor");
        Text missing = MakeLabel("no_such_key", "editor");
        // One frame lets the three labels start up and write their text.
        Engine.Frame();

        Assert.Equal("Verbinden", translated.text);
        Assert.Equal("Turn on", untranslated.text);
        // A key with no row leaves the editor text in place rather than blanking it.
        Assert.Equal("editor", missing.text);
    }

    [Fact]
    public void LocalisationEntryTextFollowsTheLanguageSwitch()
    {
        GlobalAppData appData = MakeAppData(new StringTable { uniqueID = "lootbox_free", en = "Free!", fr = "Gratuit !" });
        LocalisationEntry entry = ScriptableObject.CreateInstance<LocalisationEntry>();
        // The entry's object name is the string id it looks up.
        entry.name = "lootbox_free";

        appData.LocalisationID = LanguageCode.EN;
        // The same entry is read again after each language switch, so the test expects the text to
        // be resolved at read time rather than kept from the first read.
        Assert.Equal("Free!", entry.localisedString);
        appData.LocalisationID = LanguageCode.FR;
        Assert.Equal("Gratuit !", entry.localisedString);
    }

    void WriteTable(string name, string json)
    {
        // Each table is a JSON array in a file named after its row type, for example
        // gamedata/StringTable.json.
        File.WriteAllText(Path.Combine(dataRoot, "gamedata", name + ".json"), json);
    }

    [Fact]
    public void GameDataIsLoadedFromTheJsonTablesOfTheDataBundle()
    {
        WriteTable("StringTable", "[{\"uniqueID\":\"Err_header\",\"category\":\"ui\",\"en\":\"Error\",\"de\":\"Fehler\"}]");
        // Value is a JSON string, and freeBoxMaximum() is expected to return it as the int 2.
        WriteTable("GlobalVariables", "[{\"uniqueID\":\"freeBoxMaximum\",\"Value\":\"2\"}]");
        // scLootMax is given as the string "20" and unlockTime as 3600.0, yet the asserts expect
        // 20 and 3600, so the loader has to convert these loosely typed values.
        WriteTable("luckyBoxData", "[{\"uniqueID\":\"lbi_01_1\",\"name\":\"bronze\",\"type\":1,\"scLootMin\":10,\"scLootMax\":\"20\",\"unlockTime\":3600.0}]");

        GlobalAppData appData = Make<GlobalAppData>("GlobalAppData");
        Set(appData, "dataLoader", appData.gameObject.AddComponent<GameDataLoader>());
        GameObject backend = new GameObject("Backend");
        // The backend object is inactive, so its component is attached without starting, and the
        // load is expected to succeed from the local files alone.
        backend.SetActive(false);
        Set(appData, "onlineServices", backend.AddComponent<BackendManager>());
        appData.LocalisationID = LanguageCode.DE;

        // ready stays null until the callback runs; Assert.True on a null bool? fails, so the
        // assert also catches a coroutine that never finished.
        bool? ready = null;
        appData.StartCoroutine(appData.PrepareGameData(ok => ready = ok));
        // Five frames give the coroutine room for its yields before the asserts.
        Engine.RunFrames(5);

        Assert.True(ready);
        Assert.Equal("Fehler", StringUtility.GetLocalizedString("Err_header"));
        // The id is asked for in upper case but stored as "lbi_01_1", so this lookup must also
        // ignore case.
        luckyBoxData box = LuckyBox.Helper.GetLuckyBoxData("LBI_01_1");
        Assert.Equal(20, box.scLootMax);
        Assert.Equal(3600, box.unlockTime);
        Assert.Equal(2, appData.globalVariableDictionary.freeBoxMaximum());
    }

    LootCrateDisplayHandler MakeLootCrateDisplay(out Text freeTimer, out Button freeButton, out Button battleButton)
    {
        LootCrateDisplayHandler display = Make<LootCrateDisplayHandler>("LootCrates");
        freeTimer = Make<Text>("FreeTimer");
        freeButton = Make<Button>("FreeButton");
        battleButton = Make<Button>("BattleButton");
        LocalisationEntry freeText = ScriptableObject.CreateInstance<LocalisationEntry>();
        freeText.name = "lootbox_free";
        Set(display, "freeChestTimeRemainingTF", freeTimer);
        Set(display, "freeChestButton", freeButton);
        Set(display, "freeChestAnim", new GameObject("FreeAnim"));
        Set(display, "freeBoxAmountDisplay", new GameObject("FreeAmount"));
        Set(display, "freeBoxReadyIcon", new GameObject("FreeReady"));
        Set(display, "freeChestLocalisationEntry", freeText);
        Set(display, "battleChestCounters", new ToggleGameObject[0]);
        Set(display, "battleChestButton", battleButton);
        Set(display, "battleBoxReadyIcons", new Image[0]);
        Set(display, "battleBoxTakenIcons", new Image[0]);
        Set(display, "battleBoxCollectable", new[] { new GameObject("C0"), new GameObject("C1"), new GameObject("C2") });
        Set(display, "battleBoxCollectableHighlight", new GameObject("CollectableHighlight"));
        Set(display, "battleBoxHighlights", new[] { new GameObject("H0"), new GameObject("H1"), new GameObject("H2") });
        return display;
    }

    static void ShowStatus(LootCrateDisplayHandler display, string statusJson)
    {
        // The status arrives as the backend's JSON answer.
        GetLuckyBoxStatusResult result = JsonWrapper.DeserializeObject<GetLuckyBoxStatusResult>("{\"resultData\":" + statusJson + "}");
        // ChestDataCallback is private, so it is reached by reflection with a success flag of true
        // and the parsed status.
        typeof(LootCrateDisplayHandler).GetMethod("ChestDataCallback", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(display, new object[] { true, result.resultData });
    }

    [Fact]
    public void FreeBoxTimerCountsDownAndTheBoxBecomesReadyWhenItRunsOut()
    {
        // Only English text is given, so the ready label "Free!" is expected to come from the en
        // column.
        MakeAppData(new StringTable { uniqueID = "lootbox_free", en = "Free!" });
        Text timer; Button freeButton, battleButton;
        LootCrateDisplayHandler display = MakeLootCrateDisplay(out timer, out freeButton, out battleButton);

        ShowStatus(display, "{\"freeBoxCount\":0,\"remainingFreeBoxTime\":65,\"battleBoxGauge\":7,\"battleBoxOpenCount\":1}");
        Engine.Frame();
        // The timer shows hh:mm:ss: 65 s is 1 minute 5 seconds, 00:01:05.
        Assert.Equal("00:01:05", timer.text);
        Assert.False(freeButton.interactable);
        Assert.False(battleButton.interactable);

        // The test counts 30 frames a second: 300 frames are 10 s, and 65 − 10 = 55 gives
        // 00:00:55.
        Engine.RunFrames(30 * 10);
        Assert.Equal("00:00:55", timer.text);

        // 1680 more frames are 56 s, more than the 55 s left, so the timer has run out and the
        // free button unlocks.
        Engine.RunFrames(30 * 56);
        Assert.Equal("Free!", timer.text);
        Assert.True(freeButton.interactable);
    }

    [Fact]
    public void FreeBoxesRefillUpToTheMaximumAndTheBattleBoxOpensAtAFullGauge()
    {
        GlobalAppData appData = MakeAppData();
        // The settings go straight into the dictionary, so no gamedata files are needed. Here the
        // maximum is 2 free boxes and one box refills every 10 s.
        appData.globalVariableDictionary.dictionary = new Dictionary<string, GlobalVariables>
        {
            { "freeBoxMaximum", new GlobalVariables { uniqueID = "freeBoxMaximum", Value = "2" } },
            { "freeBoxRefillSpeed", new GlobalVariables { uniqueID = "freeBoxRefillSpeed", Value = "10" } },
            { "maxBattleBoxCount", new GlobalVariables { uniqueID = "maxBattleBoxCount", Value = "3" } },
        };
        Text timer; Button freeButton, battleButton;
        LootCrateDisplayHandler display = MakeLootCrateDisplay(out timer, out freeButton, out battleButton);
        GetLuckyBoxStatusResult result = JsonWrapper.DeserializeObject<GetLuckyBoxStatusResult>(
            "{\"resultData\":{\"freeBoxCount\":0,\"remainingFreeBoxTime\":5,\"battleBoxGauge\":10,\"battleBoxOpenCount\":1}}");
        LuckyBox.LuckyBoxStatus status = result.resultData;

        typeof(LootCrateDisplayHandler).GetMethod("ChestDataCallback", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(display, new object[] { true, status });
        Assert.True(battleButton.interactable);
        Assert.False(status.IsBattleBoxLocked());

        // 180 frames are 6 s. The first box arrives after the given 5 s, and 1 s into the next 10
        // s refill leaves 9 s, with one box available.
        Engine.RunFrames(30 * 6);
        Assert.Equal(1, status.GetAvailableFreeBoxAmount());
        Assert.Equal(9, status.GetRemainingTimeForNextFreeBox());
        // 900 more frames (30 s) fill the second box; at the maximum of 2, the remaining time is
        // expected to be 0.
        Engine.RunFrames(30 * 30);
        Assert.Equal(2, status.GetAvailableFreeBoxAmount());
        Assert.Equal(0, status.GetRemainingTimeForNextFreeBox());

        // The gauge changes after the callback has run, and the lock is expected to follow, so
        // IsBattleBoxLocked reads the gauge each time it is called.
        status.battleBoxGauge = 15;
        Assert.True(status.IsBattleBoxLocked());
    }

    [Fact]
    public void ProfileSurvivesTheBackendJsonRoundTrip()
    {
        ProfileData profile = new ProfileData
        {
            username = "Ann",
            softCurrency = 1200,
            hardCurrency = 30,
            cardCollection = new Dictionary<string, CardCollectionInfo> { { "ud_1_01", CardCollectionInfo.CreateWithValues("ud_1_01", 3, 7) } },
            hands = new List<HandData> { new HandData() },
            campaignMissionStats = new Dictionary<string, int> { { "m_00_001", 3 } },
        };

        // The profile goes through the same serializer the backend answers use, both out and back
        // in.
        string json = JsonWrapper.SerializeObject(profile);
        ProfileData back = JsonWrapper.DeserializeObject<ProfileData>(json);

        Assert.Equal("Ann", back.username);
        Assert.Equal(1200, (int)back.softCurrency);
        Assert.Equal(30, (int)back.hardCurrency);
        Assert.Equal(3, back.cardCollection["ud_1_01"].level);
        Assert.Equal(7, back.cardCollection["ud_1_01"].owned);
        // A list holding one default HandData is expected to come back with exactly one entry.
        Assert.Single(back.hands);
        Assert.Equal(3, back.campaignMissionStats["m_00_001"]);
    }

    [Fact]
    public void MailTimesAreJavaScriptMilliseconds()
    {
        // registerTime arrives as a JSON number and expireTime as a string; both are expected to
        // parse.
        MailEntity mail = JsonWrapper.DeserializeObject<MailEntity>("{\"title\":\"Hi\",\"registerTime\":1500000000000,\"expireTime\":\"1500000060000\"}");

        Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0), mail.GetRegisterTime());
        // 1500000060000 − 1500000000000 = 60000, and 60000 ms is one minute, which shows both
        // values are read as milliseconds.
        Assert.Equal(TimeSpan.FromMinutes(1), mail.GetExpireTime() - mail.GetRegisterTime());
    }

    [Fact]
    public void IntroScreenReportsTheEndOnceTheAnimatorEntersTheFinishedState()
    {
        MatchIntroScreenHandler intro = Make<MatchIntroScreenHandler>("Intro");
        intro.Animator = intro.gameObject.AddComponent<Animator>();
        intro.Animator.AddState("Hidden");
        // "Show" lasts 2 s and then moves on to "Finished", the state whose behaviour reports the
        // end.
        intro.Animator.AddState("Show", 2f, "Finished");
        intro.Animator.AddState("Finished");
        intro.Animator.AddTransition("Hidden", "Show", "Show");
        // The behaviour is attached only to "Finished", so the event can fire only once the
        // animator enters that state.
        intro.Animator.AddBehaviour(ScriptableObject.CreateInstance<AnimatorFinished>(), "Finished");
        intro.TxtLocalPlayerName = Make<Text>("Local");
        intro.TxtOtherPlayerName = Make<Text>("Other");
        intro.TxtArenaName = Make<Text>("Arena");
        int finished = 0;
        intro.OnAnimationFinished += () => finished++;

        intro.Setup("Ann", "Bot", "Arena 1");
        intro.StartAnimation();
        // 30 frames are 1 s, short of Show's 2 s. After 60 more frames the count is exactly 1, so
        // the end is reported once, not on every frame spent in Finished.
        Engine.RunFrames(30);
        Assert.Equal(0, finished);
        Engine.RunFrames(60);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void StoreBundlePurchaseIsAnsweredUnpaidAndTheStoreTakesTheNextOne()
    {
        GlobalAppData appData = MakeAppData();
        currencyBundleData bundle = new currencyBundleData { uniqueID = "cb_1", bundleID = "hc_bundle_1", userSegment = "" };
        appData.currencyBundles.Add(bundle);
        // The frame after Initialize lets the purchase setup settle before the store is used.
        IAPHelper.Instance.Initialize();
        Engine.Frame();

        GameObject storeObject = new GameObject("Store");
        // The store object is inactive, so the screen's own startup does not run and only
        // PurchaseBundle is exercised.
        storeObject.SetActive(false);
        StoreScreenHandler store = storeObject.AddComponent<StoreScreenHandler>();
        // isRunningIAP is static, so it is read below with GetValue(null).
        FieldInfo running = typeof(StoreScreenHandler).GetField("isRunningIAP", BindingFlags.NonPublic | BindingFlags.Static);
        MethodInfo purchase = typeof(StoreScreenHandler).GetMethod("PurchaseBundle", BindingFlags.NonPublic | BindingFlags.Instance);

        purchase.Invoke(store, new object[] { bundle });
        // The flag is set during the call and cleared one frame later, when the unpaid answer
        // arrives, so the store can take the next purchase.
        Assert.True((bool)running.GetValue(null));
        Engine.Frame();
        Assert.False((bool)running.GetValue(null));
    }

    [Fact]
    public void FloatSettingReadsItsDotOnACommaDeviceAndAMissingOneGivesZero()
    {
        var settings = new GlobalVariableDictionary { dictionary = new Dictionary<string, GlobalVariables>
        {
            { "DefaultPlayerEnergyProduction", new GlobalVariables { uniqueID = "DefaultPlayerEnergyProduction", Value = "1.5" } },
        } };
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so a parse that followed the current
        // culture would not read "1.5" as 1.5; the test expects 1.5 regardless.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.Equal(1.5f, settings.GetDefaultPlayerEnergyProduction());
            // No row exists for this key, and the getter is expected to return 0 rather than
            // throw.
            Assert.Equal(0f, settings.GetWaitTimeBeforeMatchingWithNPC());
        }
        finally
        {
            // CurrentCulture belongs to the thread, so it is restored even when an assert fails,
            // keeping later tests on the same thread unaffected.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }
}
