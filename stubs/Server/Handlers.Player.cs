// Part of the game's server stand-in: login, user data, the cloud-code entry, and the player's own scripts.
using System.Text.Json.Nodes;

namespace AlmeliaServer;

public partial class GameServer
{
    void RegisterPlayerHandlers()
    {
        endpoints["LoginWithCustomID"] = Login;
        endpoints["GetUserData"] = r => new JsonObject { ["userData"] = Json.Clone(Profile(Session(r))) };
        endpoints["UpdateUserData"] = UpdateUserData;
        endpoints["SocialDisconnect"] = r =>
        {
            JsonObject profile = Profile(Session(r));
            profile[Json.Int(r, "socialType") == 2 ? "isFacebookConnected" : "isSocialAccount"] = false;
            return new JsonObject { ["success"] = true };
        };
        endpoints["CallCloudCode"] = CallCloudCode;
        endpoints["PostHeartbeat"] = r => { Session(r)["lastHeartbeat"] = Json.EpochMs(Clock()); return null; };
        endpoints["SendPlayerBehaviorData"] = r =>
        {
            JsonObject behavior = Json.Obj(Session(r), "behavior");
            foreach (string counter in new[] { "matchesPlayedSP", "matchesPlayedMP" }) behavior[counter] = Json.Int(behavior, counter) + Json.Int(r, counter);
            int result = Json.Int(r, "matchResult");
            if (result != 0) behavior[result > 0 ? "wins" : "losses"] = Json.Int(behavior, result > 0 ? "wins" : "losses") + 1;
            if (r["firstButtonsClicked"] is JsonArray buttons) behavior["firstButtonsClicked"] = Json.Clone(buttons);
            return null;
        };
        endpoints["LogEvent"] = r =>
        {
            JsonArray events = Json.Arr(state, "events");
            events.Add(new JsonObject { ["time"] = Json.Iso(Clock()), ["eventKey"] = Json.Str(r, "eventKey"), ["attributes"] = Json.Clone(r["attributes"]) });
            while (events.Count > 500) events.RemoveAt(0);
            // The data-table uploader's event replaces the server's table.
            if (Json.Str(r, "eventKey") == "CC_UpdateDataTable" && r["attributes"] is JsonObject table
                && Json.ParseOrNull(Json.Str(table, "data")) is JsonArray rows && !string.IsNullOrEmpty(Json.Str(table, "tableName")))
            {
                Tables.Upload(Json.Str(table, "tableName"), rows);
            }
            return new JsonObject { ["recorded"] = events.Count };
        };

        scripts["CC_GetServerTime"] = (p, a) => new JsonObject { ["timeStamp"] = Json.EpochMs(Clock()) };
        // The service status is kept in the store file: set "service": {"active": false, "version": ...} there
        // to try the maintenance and update popups.
        scripts["CC_GetServiceStatus"] = (p, a) => Json.Clone(state["service"]) as JsonObject ?? new JsonObject { ["active"] = true };
        scripts["CC_RegisterPushID"] = (p, a) =>
        {
            Json.Obj(p, "pushIDs")[P(a, "platform") ?? "Android"] = P(a, "pushID");
            return new JsonObject { ["registered"] = true };
        };
        scripts["Test_SendPushNotification"] = (p, a) => new JsonObject { ["sent"] = false, ["reason"] = "no push service" };
        scripts["CC_GetCurrencies"] = (p, a) => new JsonObject { ["currencies"] = Currencies(p) };
        scripts["CC_UpdateCurrency"] = (p, a) =>
        {
            string field = P(a, "currencyType") switch
            {
                "hc" => "hardCurrency", "xp" => "xp", "medals" => "trophies", _ => "softCurrency",
            };
            int amount = PInt(a, "amount");
            if (Currency(p, field) + amount < 0) throw new ApiError(402, "Not enough currency");
            AddCurrency(p, field, amount);
            return Currencies(p);
        };
        scripts["CC_GetPlayerProfile"] = GetPlayerProfile;
        scripts["CC_SendTransactionData"] = (p, a) =>
        {
            JsonArray log = Json.Arr(p, "transactions");
            log.Add(new JsonObject
            {
                ["time"] = Json.Iso(Clock()), ["currencyUsed"] = P(a, "currencyUsed"), ["currencyAmount"] = P(a, "currencyAmount"),
                ["itemBought"] = P(a, "itemBought"), ["euroSpend"] = P(a, "euroSpend"),
            });
            while (log.Count > 100) log.RemoveAt(0);
            return new JsonObject();
        };
        scripts["CC_GetConditionalTutorial"] = (p, a) =>
        {
            string id = P(a, "trigger");
            JsonObject row = Tables.Row("ConditionalTutorialData", id);
            bool played = Json.Bool(Json.Obj(p, "tutorials"), id ?? "");
            return row == null || played ? new JsonObject() : new JsonObject { ["data"] = Json.Clone(row) };
        };
        scripts["CC_UpdateConditionalTutorial"] = (p, a) =>
        {
            Json.Obj(p, "tutorials")[P(a, "tutorialID") ?? ""] = P(a, "played") == "1";
            return new JsonObject();
        };
        scripts["CC_TouchMPStatus"] = (p, a) => { p["mpTouched"] = Json.EpochMs(Clock()); return new JsonObject(); };
        scripts["CC_GetMPStatus"] = (p, a) =>
        {
            long since = Json.EpochMs(Clock()) - 60000;
            bool exists = Players.Select(pair => pair.Value as JsonObject).Any(o => o != p && Json.Long(o, "mpTouched") >= since);
            return new JsonObject { ["exists"] = exists };
        };
        scripts["CC_GetCollectedPlayerData"] = (p, a) =>
            new JsonObject { ["playerDataCollection"] = Json.Clone(Profile(p)["playerDataCollection"]) ?? new JsonObject() };
        scripts["CC_UpdateCollectedPlayerData"] = (p, a) =>
        {
            if (Json.ParseOrNull(P(a, "playerDataCollection")) is not JsonObject data) throw new ApiError(400, "playerDataCollection is not JSON");
            Profile(p)["playerDataCollection"] = data;
            return new JsonObject();
        };
    }

    JsonObject Login(JsonObject request)
    {
        string customID = Json.Str(request, "customID");
        if (string.IsNullOrEmpty(customID)) throw new ApiError(400, "customID missing");
        JsonObject devices = Json.Obj(state, "devices");
        string playerId = Json.Str(devices, customID);
        bool created = playerId == null || Player(playerId) == null;
        if (created)
        {
            playerId = Json.Str(Profile(CreatePlayer(customID)), "userID");
            devices[customID] = playerId;
        }
        string ticket = Guid.NewGuid().ToString("N");
        Json.Obj(state, "sessions")[ticket] = playerId;
        return new JsonObject
        {
            ["success"] = true, ["errorType"] = 0, ["sessionTicket"] = ticket, ["uid"] = playerId, ["newlyCreated"] = created,
        };
    }

    /// <summary>Stores the profile fields sent; the ids stay the server's.</summary>
    JsonObject UpdateUserData(JsonObject request)
    {
        JsonObject profile = Profile(Session(request));
        if (request["userData"] is not JsonObject userData) throw new ApiError(400, "userData missing");
        foreach (var pair in userData.ToList())
        {
            if (pair.Key == "userID" || pair.Key == "shortID" || pair.Key == "gameID") continue;
            profile[pair.Key] = Json.Clone(pair.Value);
        }
        return new JsonObject();
    }

    JsonObject CallCloudCode(JsonObject request)
    {
        JsonObject player = Session(request);
        string name = Json.Str(request, "scriptName");
        if (name == null || !scripts.TryGetValue(name, out var script)) throw new ApiError(404, "Unknown cloud-code script " + name);
        JsonObject result = script(player, Params(request)) ?? new JsonObject();
        return new JsonObject { ["scriptName"] = name, ["rawResult"] = result.ToJsonString() };
    }

    static JsonObject Currencies(JsonObject player) => new JsonObject
    {
        ["sc"] = Currency(player, "softCurrency"), ["hc"] = Currency(player, "hardCurrency"),
        ["xp"] = Currency(player, "xp"), ["trophies"] = Currency(player, "trophies"),
    };

    JsonObject GetPlayerProfile(JsonObject player, Dictionary<string, string> param)
    {
        string lookup = P(param, "lookupName") ?? "";
        bool byName = PInt(param, "searchMethod") == 1;
        JsonObject found = Players.Select(pair => pair.Value as JsonObject).FirstOrDefault(o =>
        {
            JsonObject profile = Profile(o);
            return byName
                ? string.Equals(Json.Str(profile, "username"), lookup, StringComparison.OrdinalIgnoreCase)
                : Json.Str(profile, "userID") == lookup || string.Equals(Json.Str(profile, "shortID"), lookup, StringComparison.OrdinalIgnoreCase);
        });
        if (found == null) return Error("PLAYER_NOT_FOUND");
        JsonObject clan = Clans[Json.Str(Profile(found), "clanID") ?? ""] as JsonObject;
        return new JsonObject
        {
            ["profile"] = Profile(found).ToJsonString(),
            ["isLocalProfile"] = found == player,
            ["clanInfo"] = clan == null ? null : new JsonObject { ["ClanName"] = Json.Str(clan, "clanName"), ["ClanEmblemId"] = Json.Int(clan, "emblemID") },
        };
    }
}
