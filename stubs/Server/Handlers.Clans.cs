// Part of the game's server stand-in: clans, their members, chat and news, card gifts and friendly battles.
using System.Text.Json.Nodes;

namespace AlmeliaServer;

public partial class GameServer
{
    // As many as the client shows (" / 100").
    const int ClanMaxMembers = 100;
    const int ClanNewsKept = 100;

    void RegisterClanHandlers()
    {
        endpoints["UpsertClan"] = UpsertClan;

        scripts["CC_JoinClan"] = (p, a) =>
        {
            JsonObject clan = Clans[P(a, "clanID") ?? ""] as JsonObject ?? throw new ApiError(404, "No such clan");
            JsonObject profile = Profile(p);
            if (!string.IsNullOrEmpty(Json.Str(profile, "clanID"))) throw new ApiError(409, "Already in a clan");
            if (Json.Bool(clan, "isPrivate")) throw new ApiError(403, "The clan is private");
            if (Json.Int(profile, "trophies") < Json.Int(clan, "minTrophies")) throw new ApiError(403, "Not enough trophies");
            JsonArray members = Json.Arr(clan, "members");
            if (members.Count >= ClanMaxMembers) throw new ApiError(409, "The clan is full");
            members.Add(Json.Str(profile, "userID"));
            profile["clanID"] = Json.Str(clan, "clanID");
            return ClanData(clan);
        };
        scripts["CC_GetClanInfo"] = (p, a) => ClanData(ClanOf(p, P(a, "clanID")));
        scripts["CC_PreLeaveClan"] = (p, a) =>
        {
            // Open friendly battle requests of the leaving player are cancelled.
            JsonObject clan = ClanOf(p, null);
            foreach (JsonObject battle in Battles(clan).Where(b => Json.Str(b, "ownerID") == Json.Str(Profile(p), "userID") && Json.Int(b, "friendlyBattleStatus") == 0))
            {
                battle["friendlyBattleStatus"] = 3;
                battle["active"] = false;
            }
            return new JsonObject();
        };
        scripts["CC_LeaveClan"] = (p, a) =>
        {
            JsonObject clan = ClanOf(p, null);
            string me = Json.Str(Profile(p), "userID");
            JsonArray members = Json.Arr(clan, "members");
            members.Remove(members.First(m => m?.ToString() == me));
            Profile(p)["clanID"] = null;
            if (members.Count == 0) Clans.Remove(Json.Str(clan, "clanID"));
            else if (Json.Str(clan, "ownerID") == me) clan["ownerID"] = members[0].ToString();
            return new JsonObject();
        };
        scripts["CC_GetClanList"] = (p, a) =>
        {
            int trophies = Currency(p, "trophies");
            string own = Json.Str(Profile(p), "clanID");
            // A search names a term: only the clans whose names contain it.
            string term = P(a, "searchTerm") ?? "";
            var list = AllClans().Where(c => !Json.Bool(c, "isPrivate") && Json.Int(c, "minTrophies") <= trophies && Json.Str(c, "clanID") != own
                                             && Json.Arr(c, "members").Count < ClanMaxMembers
                                             && (Json.Str(c, "clanName") ?? "").Contains(term, StringComparison.OrdinalIgnoreCase))
                .Select(ClanData).OrderByDescending(c => Json.Int(c, "trophies")).Take(20);
            return new JsonObject { ["clanList"] = new JsonArray(list.ToArray()) };
        };
        scripts["CC_GetClanMembers"] = (p, a) =>
        {
            var members = Members(ClanOf(p, P(a, "clanID"))).OrderByDescending(m => Json.Int(Profile(m), "trophies")).ToList();
            var entries = members.Select((m, i) => (JsonNode)LadderEntry(m, i + 1)).ToArray();
            return new JsonObject { ["members"] = new JsonArray(entries) };
        };
        scripts["CC_GetClanLeaderboard"] = (p, a) =>
        {
            var list = AllClans().Select(ClanData).OrderByDescending(c => Json.Int(c, "trophies")).Take(100);
            return new JsonObject { ["leaderboard"] = new JsonArray(list.ToArray()) };
        };
        scripts["CC_PostChatMessage"] = (p, a) =>
        {
            string message = P(a, "msg");
            if (string.IsNullOrWhiteSpace(message)) throw new ApiError(400, "Empty message");
            AddNews(ClanOf(p, null), p, "chat", message, null);
            return new JsonObject { ["posted"] = true };
        };
        scripts["CC_GetClanNews"] = (p, a) =>
        {
            var news = Json.Arr(ClanOf(p, null), "news").OfType<JsonObject>().Select(n => (JsonNode)NewsOut(n)).ToArray();
            return new JsonObject { ["news"] = new JsonArray(news) };
        };
        scripts["CC_PostClanGiftRequest"] = PostClanGiftRequest;
        scripts["CC_SendClanGift"] = SendClanGift;
        scripts["CC_RequestClanFriendlyBattle"] = (p, a) =>
        {
            JsonObject clan = ClanOf(p, null);
            string me = Json.Str(Profile(p), "userID");
            JsonObject open = Battles(clan).FirstOrDefault(b => Json.Str(b, "ownerID") == me && Json.Int(b, "friendlyBattleStatus") == 0);
            if (open != null) return new JsonObject { ["ERROR_MSG"] = "BATTLE_ALREADY_REQUESTED", ["battleId"] = Json.Str(open, "uniqueId") };
            string battleId = NewId();
            AddNews(clan, p, "battle", null, new JsonObject
            {
                ["type"] = "ClanFriendlyBattleRequest", ["roomName"] = battleId, ["selectedMap"] = P(a, "selectedMap") ?? "Random",
                ["otherPlayerName"] = "", ["result"] = new JsonArray(), ["friendlyBattleStatus"] = 0,
            }, battleId);
            return new JsonObject { ["battleId"] = battleId, ["selectedMap"] = P(a, "selectedMap") ?? "Random" };
        };
        scripts["CC_AcceptFriendlyBattleRequest"] = (p, a) =>
        {
            JsonObject battle = Battle(p, P(a, "battleId"));
            if (battle == null || Json.Int(battle, "friendlyBattleStatus") != 0) return Error("BATTLE_NOT_OPEN");
            if (Json.Str(battle, "ownerID") == Json.Str(Profile(p), "userID")) return Error("OWN_BATTLE");
            battle["friendlyBattleStatus"] = 1;
            battle["otherPlayerName"] = Json.Str(Profile(p), "username");
            return new JsonObject { ["battleId"] = Json.Str(battle, "uniqueId"), ["selectedMap"] = Json.Str(battle, "selectedMap") };
        };
        scripts["CC_FinishFriendlyBattle"] = (p, a) =>
        {
            JsonObject battle = Battle(p, P(a, "battleId"));
            if (battle == null || Json.Int(battle, "friendlyBattleStatus") != 1) return Error("BATTLE_NOT_RUNNING");
            JsonObject points = Json.ParseOrNull(P(a, "battlePointsPerPlayer")) as JsonObject ?? new JsonObject();
            int owner = Json.Int(points, Json.Str(battle, "ownerName") ?? ""), other = Json.Int(points, Json.Str(battle, "otherPlayerName") ?? "");
            battle["result"] = new JsonArray(owner, other);
            battle["friendlyBattleStatus"] = 2;
            battle["active"] = false;
            return new JsonObject();
        };
        scripts["CC_CancelFriendlyBattle"] = (p, a) =>
        {
            JsonObject battle = Battle(p, P(a, "battleId"));
            if (battle == null || Json.Int(battle, "friendlyBattleStatus") > 1) return Error("BATTLE_NOT_OPEN");
            battle["friendlyBattleStatus"] = 3;
            battle["active"] = false;
            return new JsonObject();
        };
    }

    JsonObject UpsertClan(JsonObject request)
    {
        JsonObject player = Session(request);
        JsonObject profile = Profile(player);
        string name = Json.Str(request, "clanName")?.Trim();
        if (string.IsNullOrEmpty(name)) throw new ApiError(400, "clanName missing");
        string command = Json.Str(request, "commandType");
        JsonObject clan;
        if (command == "cr")
        {
            if (!string.IsNullOrEmpty(Json.Str(profile, "clanID"))) throw new ApiError(409, "Already in a clan");
            if (AllClans().Any(c => string.Equals(Json.Str(c, "clanName"), name, StringComparison.OrdinalIgnoreCase))) throw new ApiError(409, "Clan name taken");
            string id = NewId();
            clan = new JsonObject
            {
                ["clanID"] = id, ["ownerID"] = Json.Str(profile, "userID"), ["members"] = new JsonArray(Json.Str(profile, "userID")),
                ["news"] = new JsonArray(), ["created"] = Json.Iso(Clock()),
            };
            Clans[id] = clan;
            profile["clanID"] = id;
        }
        else if (command == "ed")
        {
            clan = ClanOf(player, null);
            if (Json.Str(clan, "ownerID") != Json.Str(profile, "userID")) throw new ApiError(403, "Only the clan's owner may edit it");
        }
        else throw new ApiError(400, "Unknown commandType " + command);
        clan["clanName"] = name;
        clan["clanDescription"] = Json.Str(request, "clanDesc") ?? "";
        clan["emblemID"] = Json.Int(request, "emblemID");
        clan["minTrophies"] = Json.Int(request, "minimumTrophies");
        clan["isPrivate"] = Json.Bool(request, "isPrivate");
        return new JsonObject { ["clanID"] = Json.Str(clan, "clanID") };
    }

    IEnumerable<JsonObject> AllClans() => Clans.Select(c => c.Value).OfType<JsonObject>();

    IEnumerable<JsonObject> Members(JsonObject clan) =>
        Json.Arr(clan, "members").Select(m => Player(m?.ToString() ?? "")).Where(m => m != null);

    /// <summary>The clan of the id given, or the player's own when it is empty.</summary>
    JsonObject ClanOf(JsonObject player, string clanId)
    {
        if (string.IsNullOrEmpty(clanId)) clanId = Json.Str(Profile(player), "clanID");
        return Clans[clanId ?? ""] as JsonObject ?? throw new ApiError(404, "Not in a clan");
    }

    JsonObject ClanData(JsonObject clan)
    {
        int trophies = Trophies(clan);
        return new JsonObject
        {
            ["clanID"] = Json.Str(clan, "clanID"), ["clanName"] = Json.Str(clan, "clanName"), ["clanDescription"] = Json.Str(clan, "clanDescription"),
            // The place in the clan ladder, by the clans' trophies.
            ["ownerID"] = Json.Str(clan, "ownerID"), ["rank"] = 1 + AllClans().Count(c => Trophies(c) > trophies), ["playerCount"] = Members(clan).Count(),
            ["trophies"] = trophies, ["emblemID"] = Json.Int(clan, "emblemID"),
            ["minTrophies"] = Json.Int(clan, "minTrophies"), ["isPrivate"] = Json.Bool(clan, "isPrivate"),
        };
    }

    /// <summary>The sum of the members' trophies.</summary>
    int Trophies(JsonObject clan) => Members(clan).Sum(m => Json.Int(Profile(m), "trophies"));

    static JsonObject LadderEntry(JsonObject player, int position)
    {
        JsonObject profile = Profile(player);
        return new JsonObject
        {
            ["playerId"] = Json.Str(profile, "userID"), ["username"] = Json.Str(profile, "username"), ["position"] = position,
            ["trophies"] = Json.Int(profile, "trophies"), ["bIsPlayer"] = true, ["xp"] = Json.Int(profile, "xp"),
        };
    }

    /// <summary>A clan news entry; gifts and battles keep their data in item, sent as the JSON body.</summary>
    void AddNews(JsonObject clan, JsonObject author, string type, string body, JsonObject item, string id = null)
    {
        JsonObject profile = Profile(author);
        string time = Json.Iso(Clock());
        if (item != null)
        {
            item["uniqueId"] = id ?? NewId();
            item["ownerID"] = Json.Str(profile, "userID");
            item["ownerName"] = Json.Str(profile, "username");
            item["clanID"] = Json.Str(clan, "clanID");
            item["active"] = true;
            item["header"] = Json.Str(profile, "username");
            item["registerTime"] = time;
        }
        JsonArray news = Json.Arr(clan, "news");
        news.Add(new JsonObject { ["header"] = Json.Str(profile, "username"), ["body"] = body, ["registerTime"] = time, ["type"] = type, ["item"] = item });
        while (news.Count > ClanNewsKept) news.RemoveAt(0);
    }

    static JsonObject NewsOut(JsonObject news) => new JsonObject
    {
        ["header"] = Json.Str(news, "header"), ["registerTime"] = Json.Str(news, "registerTime"), ["type"] = Json.Str(news, "type"),
        ["body"] = news["item"] is JsonObject item ? item.ToJsonString() : Json.Str(news, "body") ?? "",
    };

    static IEnumerable<JsonObject> Battles(JsonObject clan) =>
        Json.Arr(clan, "news").OfType<JsonObject>().Select(n => n["item"] as JsonObject).Where(i => Json.Str(i, "type") == "ClanFriendlyBattleRequest");

    JsonObject Battle(JsonObject player, string battleId) =>
        Battles(ClanOf(player, null)).FirstOrDefault(b => Json.Str(b, "uniqueId") == battleId);

    JsonObject PostClanGiftRequest(JsonObject player, Dictionary<string, string> param)
    {
        JsonObject clan = ClanOf(player, null);
        JsonObject profile = Profile(player);
        string itemId = P(param, "itemID");
        if (string.IsNullOrEmpty(itemId)) throw new ApiError(400, "itemID missing");
        // In minutes, as the client reads it.
        int cooldown = Tables.GlobalInt("cardRequestCooldown", GameTables.ClanGiftCooldownHours * 60);
        DateTime now = Clock();
        if (DateTime.TryParse(Json.Str(profile, "lastClanGiftRequestTime"), null, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime last)
            && last.AddMinutes(cooldown) > now) throw new ApiError(429, "Gift request cooling down");
        bool rare = Tables.Rarity(itemId) == 1;
        JsonObject arena = Tables.Rows("arenaData").FirstOrDefault(r => Json.Int(r, "Arena") == Currency(player, "arenaLevel"));
        int max = Json.Int(arena, rare ? "requestAmountRare" : "requestAmountCommon", rare ? 1 : 10);
        AddNews(clan, player, "gift", null, new JsonObject
        {
            ["type"] = "ClanCardGift", ["itemID"] = itemId, ["maxAmount"] = max, ["currentAmount"] = 0,
            ["giftTimer"] = Json.Iso(now.AddMinutes(cooldown)), ["senders"] = new JsonArray(),
        });
        profile["lastClanGiftRequestTime"] = Json.Iso(now);
        return new JsonObject();
    }

    /// <summary>One card from the sender to the receiver's open request; the sender is rewarded
    /// with GlobalVariables ClanGiftRewards (rewardData ids split by ':').</summary>
    JsonObject SendClanGift(JsonObject player, Dictionary<string, string> param)
    {
        JsonObject clan = ClanOf(player, null);
        string receiverId = P(param, "receiverID"), itemId = P(param, "itemID");
        string me = Json.Str(Profile(player), "userID");
        if (receiverId == me) throw new ApiError(403, "Cannot gift to oneself");
        DateTime now = Clock();
        JsonObject request = Json.Arr(clan, "news").OfType<JsonObject>().Select(n => n["item"] as JsonObject).LastOrDefault(i =>
            Json.Str(i, "type") == "ClanCardGift" && Json.Str(i, "ownerID") == receiverId && Json.Str(i, "itemID") == itemId
            && Json.Int(i, "currentAmount") < Json.Int(i, "maxAmount")
            && DateTime.TryParse(Json.Str(i, "giftTimer"), null, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime end) && end > now);
        JsonObject receiver = Player(receiverId ?? "");
        if (request == null || receiver == null) throw new ApiError(404, "No open gift request");
        JsonObject card = Json.Obj(Profile(player), "cardCollection")[itemId] as JsonObject;
        if (card == null || Json.Int(card, "owned") < 1) throw new ApiError(402, "No card to give");
        card["owned"] = Json.Int(card, "owned") - 1;
        AddCards(receiver, itemId, 1);
        request["currentAmount"] = Json.Int(request, "currentAmount") + 1;
        Json.Arr(request, "senders").Add(me);
        string rewards = Tables.Global("ClanGiftRewards")?.ToString() ?? "";
        foreach (string reward in rewards.Split(':', StringSplitOptions.RemoveEmptyEntries)) GiveReward(player, reward);
        return new JsonObject { ["rewardString"] = rewards };
    }
}
