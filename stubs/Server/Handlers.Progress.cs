// Part of the game's server stand-in: match results and trophies, the season ladder and its prizes,
// NPC opponents, campaign, achievements, challenges and the inbox.
using System.Text.Json.Nodes;

namespace AlmeliaServer;

public partial class GameServer
{
    void RegisterProgressHandlers()
    {
        endpoints["PostMatchResult"] = PostMatchResult;
        endpoints["PostChallengeMatchResult"] = PostChallengeMatchResult;
        endpoints["PostLeaderboardScore"] = r => { Session(r)["ladderScore"] = Json.Int(r, "trophies"); return null; };

        scripts["CC_PreMatchTrophyUpdate"] = (p, a) =>
        {
            // The loss is taken at the start, so that a match left early counts as lost (its loss stands); the result gives it back.
            if (IsTrophyMatch(PInt(a, "matchType")))
            {
                int loss = TrophyLoss(Currency(p, "trophies"), PInt(a, "otherPlayerTrophies"));
                AddCurrency(p, "trophies", -loss);
                p["pendingTrophyLoss"] = loss;
            }
            return new JsonObject { ["newTrophyCount"] = Currency(p, "trophies") };
        };
        scripts["CC_GetSeasonInfo"] = (p, a) =>
        {
            DateTime end = SeasonEnd();
            return new JsonObject { ["nextTriggeringTime"] = Json.Iso(end), ["isRunning"] = end > Clock() };
        };
        scripts["CC_GetTrophiesLeaderboard"] = (p, a) =>
        {
            SeasonEnd();
            IEnumerable<JsonObject> players = PInt(a, "isSocial") == 1
                ? (string.IsNullOrEmpty(Json.Str(Profile(p), "clanID")) ? new[] { p } : Members(ClanOf(p, null)))
                : Players.Select(pair => pair.Value as JsonObject).Where(o => o != null);
            var ranked = players.OrderByDescending(o => Json.Int(Profile(o), "trophies")).Take(100).Select((o, i) => (JsonNode)new JsonObject
            {
                ["UserName"] = Json.Str(Profile(o), "username"), ["Rank"] = i + 1, ["trophies"] = Json.Int(Profile(o), "trophies"),
                ["xp"] = Json.Int(Profile(o), "xp"), ["playerId"] = Json.Str(Profile(o), "userID"),
            }).ToArray();
            return new JsonObject { ["leaderboard"] = new JsonArray(ranked) };
        };
        scripts["CC_GetNPCLeaderboard"] = (p, a) =>
            new JsonObject { ["ParticipatingNPCs"] = Json.Clone(NpcLadder(p)) };
        scripts["CC_MatchWithNPC"] = (p, a) =>
        {
            JsonArray ladder = NpcLadder(p);
            if (ladder.Count == 0) throw new ApiError(404, "No NPC in multiplayerBotData");
            int mine = Currency(p, "trophies");
            JsonObject npc = ladder.OfType<JsonObject>().OrderBy(n => Json.Bool(n, "played")).ThenBy(n => Math.Abs(Json.Int(n, "trophies") - mine)).First();
            return new JsonObject { ["NPCId"] = Json.Str(npc, "missionDataID"), ["NPCTrophies"] = Json.Int(npc, "trophies"), ["NPCPlayed"] = Json.Bool(npc, "played") };
        };
        scripts["CC_UpdateCampaignProgress"] = (p, a) =>
        {
            string mission = P(a, "missionName") ?? "";
            JsonObject stats = Json.Obj(Profile(p), "campaignMissionStats");
            stats[mission] = Math.Max(Json.Int(stats, mission), PInt(a, "missionProgress"));
            var result = new JsonObject();
            string hero = Json.Str(Tables.Row("missionData", mission), "unlockHero");
            JsonArray commanders = Json.Arr(Profile(p), "CommanderCollection");
            if (!string.IsNullOrEmpty(hero) && !commanders.Any(c => c?.ToString() == hero))
            {
                commanders.Add(hero);
                Profile(p)["NewCommanderId"] = hero;
                result["CommanderCollection"] = Json.Clone(commanders);
                result["NewCommanderId"] = hero;
            }
            return result;
        };
        scripts["CC_CollectCardRewardsForMissionPoints"] = (p, a) =>
        {
            string missionId = P(a, "missionId") ?? "";
            JsonObject mission = Tables.Row("missionData", missionId);
            if (mission == null) return Error("UNKNOWN_MISSION");
            JsonObject collected = Json.Obj(p, "missionRewards");
            int before = Json.Int(collected, missionId), points = Math.Min(3, PInt(a, "points"));
            var cards = new JsonObject();
            for (int i = before + 1; i <= points; i++)
            {
                JsonObject reward = Tables.Row("rewardData", Json.Str(mission, "reward" + i) ?? "");
                if (reward == null) continue;
                if (Json.Str(reward, "type") == "card")
                {
                    string card = Json.Str(reward, "itemID");
                    int amount = Math.Max(1, Json.Int(reward, "amount"));
                    AddCards(p, card, amount);
                    cards[card] = Json.Int(cards, card) + amount;
                }
                else GiveReward(p, Json.Str(reward, "uniqueID"));
            }
            collected[missionId] = Math.Max(before, points);
            return new JsonObject { ["cards"] = cards };
        };

        scripts["CC_GetCollectedAchievementData"] = (p, a) => new JsonObject
        {
            ["achievementDataCollection"] = Json.Clone(Profile(p)["achievementDataCollection"]) ?? "UNDEFINED",
            ["collectedSteps"] = Json.Clone(Profile(p)["collectedAchievementSteps"]) ?? new JsonObject(),
        };
        scripts["CC_UpdateCollectedAchievementData"] = (p, a) =>
        {
            if (Json.ParseOrNull(P(a, "achievementDataCollection")) is not JsonObject data) throw new ApiError(400, "achievementDataCollection is not JSON");
            Profile(p)["achievementDataCollection"] = data;
            if (Json.ParseOrNull(P(a, "collectedSteps")) is JsonObject steps) Profile(p)["collectedAchievementSteps"] = steps;
            return new JsonObject();
        };
        scripts["CC_CollectAchievementStep"] = (p, a) =>
        {
            JsonObject data = Json.ParseOrNull(P(a, "data")) as JsonObject ?? throw new ApiError(400, "data is not JSON");
            string key = Json.Str(data, "AchievementKey") ?? "";
            int step = Json.Int(data, "AchievementStep");
            JsonObject steps = Profile(p)["collectedAchievementSteps"] as JsonObject ?? new JsonObject();
            Profile(p)["collectedAchievementSteps"] = steps;
            if (step <= Json.Int(steps, key)) throw new ApiError(409, "Achievement step already collected");
            steps[key] = step;
            AddCurrency(p, "hardCurrency", Json.Int(data, "RewardAmount"));
            AddCurrency(p, "xp", Json.Int(data, "XPAmount"));
            return Currencies(p);
        };

        scripts["CC_GetMyChallenges"] = (p, a) =>
        {
            JsonArray joined = Json.Arr(p, "joinedChallenges");
            var free = Tables.Rows("ChallengeEventData").Where(c => Json.Bool(c, "firstFree") && !joined.Any(j => j?.ToString() == Json.Str(c, "uniqueID")))
                .Select(c => (JsonNode)Json.Str(c, "uniqueID")).ToArray();
            var result = new JsonObject { ["freeChallenges"] = new JsonArray(free) };
            if (p["challenge"] is JsonObject current && !Json.Bool(current, "ended")) result["myChallenge"] = ChallengeOut(current);
            return result;
        };
        scripts["CC_JoinChallenge"] = (p, a) =>
        {
            string id = P(a, "challengeUniqueID") ?? "";
            JsonObject row = Tables.Row("ChallengeEventData", id) ?? throw new ApiError(404, "Unknown challenge " + id);
            JsonArray joined = Json.Arr(p, "joinedChallenges");
            bool free = Json.Bool(row, "firstFree") && !joined.Any(j => j?.ToString() == id);
            if (!free) Pay(p, 0, Json.Int(row, "entryCostHC"));
            if (!joined.Any(j => j?.ToString() == id)) joined.Add(id);
            var challenge = new JsonObject
            {
                ["challengeEventID"] = id, ["challengeInstanceID"] = NewId(), ["remainingLives"] = Json.Int(row, "maxLives", 3),
                ["matchesWon"] = 0, ["maxWins"] = Json.Int(row, "maxWins", 12), ["ended"] = false,
            };
            p["challenge"] = challenge;
            return new JsonObject { ["myChallenge"] = ChallengeOut(challenge) };
        };

        scripts["CC_GetInboxStatus"] = (p, a) =>
        {
            var mails = Mails(p).ToList();
            return new JsonObject { ["totalCount"] = mails.Count, ["unreadCount"] = mails.Count(m => !Json.Bool(m, "read")) };
        };
        scripts["CC_GetInbox"] = (p, a) =>
        {
            var mails = Mails(p).ToList();
            // Newest first: the client lists mails until the first one it already shows.
            var result = new JsonObject { ["mails"] = new JsonArray(mails.AsEnumerable().Reverse().Select(m => Json.Clone(m)).ToArray()) };
            foreach (JsonObject mail in mails) mail["read"] = true;
            return result;
        };
        scripts["CC_DeleteInboxItem"] = (p, a) =>
        {
            JsonObject mail = Mail(p, P(a, "mailID")) ?? throw new ApiError(404, "No such mail");
            mail["deleted"] = true;
            return new JsonObject();
        };
        scripts["CC_ClaimInboxItem"] = (p, a) =>
        {
            JsonObject mail = Mail(p, P(a, "mailID"));
            if (mail == null) return new JsonObject { ["error"] = "MAIL_NOT_FOUND" };
            if (Json.Bool(mail, "claimed")) return new JsonObject { ["error"] = "ALREADY_CLAIMED" };
            string rewardId = Json.Str(mail, "rewardID");
            if (string.IsNullOrEmpty(rewardId)) return new JsonObject { ["error"] = "NO_REWARD" };
            string box = GiveReward(p, rewardId);
            mail["claimed"] = true;
            mail["read"] = true;
            return box == null ? new JsonObject { ["claimed"] = rewardId } : new JsonObject { ["luckyBoxID"] = box };
        };
    }

    // ---- trophies: a win gains more against a stronger enemy, a loss costs less against one.

    static bool IsTrophyMatch(int matchType) => matchType == 1 || matchType == 2;   // MultiPlayer, MultiplayerVsNPC

    static int TrophyWin(int mine, int enemy) => Math.Clamp(30 + (enemy - mine) / 25, 10, 50);

    static int TrophyLoss(int mine, int enemy) => Math.Min(mine, Math.Clamp(20 + (mine - enemy) / 25, 5, 40));

    static void RefundPendingLoss(JsonObject player)
    {
        AddCurrency(player, "trophies", Json.Int(player, "pendingTrophyLoss"));
        player.Remove("pendingTrophyLoss");
    }

    JsonObject PostMatchResult(JsonObject request)
    {
        JsonObject player = Session(request);
        int result = Json.Int(request, "win");   // MatchResultType: Win, Lose, Draw, Broken, EnemyLeftMatch
        int matchType = Json.Int(request, "matchType");
        RefundPendingLoss(player);
        int mine = Currency(player, "trophies");   // before the match: earnedTrophies is the match's own change
        int enemy = Json.Int(request, "enemyTrophies");
        if (IsTrophyMatch(matchType))
        {
            if (result == 0 || result == 4) AddCurrency(player, "trophies", TrophyWin(mine, enemy));
            else if (result == 1) AddCurrency(player, "trophies", -TrophyLoss(mine, enemy));
        }
        string npc = Json.Str(request, "npcId");
        if (!string.IsNullOrEmpty(npc))
        {
            foreach (JsonObject entry in NpcLadder(player).OfType<JsonObject>().Where(n => Json.Str(n, "missionDataID") == npc)) entry["played"] = true;
        }
        return new JsonObject { ["totalTrophies"] = Currency(player, "trophies"), ["earnedTrophies"] = Currency(player, "trophies") - mine };
    }

    JsonObject PostChallengeMatchResult(JsonObject request)
    {
        JsonObject player = Session(request);
        if (player["challenge"] is not JsonObject challenge || Json.Bool(challenge, "ended")
            || Json.Str(challenge, "challengeInstanceID") != Json.Str(request, "challengeInstanceID"))
            throw new ApiError(404, "No such running challenge");
        if (Json.Int(request, "win") == 0) challenge["matchesWon"] = Json.Int(challenge, "matchesWon") + 1;
        else challenge["remainingLives"] = Json.Int(challenge, "remainingLives") - 1;
        bool ended = Json.Int(challenge, "matchesWon") >= Json.Int(challenge, "maxWins") || Json.Int(challenge, "remainingLives") <= 0;
        challenge["ended"] = ended;
        if (ended)
        {
            // The reward for the wins reached: the event's rewards (split by ':') at matchesWon, as the challenge shows it.
            string[] rewards = Json.Str(Tables.Row("ChallengeEventData", Json.Str(challenge, "challengeEventID")), "rewards").Split(':');
            SendMail(player, "challenge_reward_title", "challenge_reward_body", rewards[Json.Int(challenge, "matchesWon")]);
        }
        return new JsonObject { ["win"] = Json.Int(challenge, "matchesWon"), ["ended"] = ended };
    }

    static JsonObject ChallengeOut(JsonObject challenge) => new JsonObject
    {
        ["challengeEventID"] = Json.Str(challenge, "challengeEventID"), ["challengeInstanceID"] = Json.Str(challenge, "challengeInstanceID"),
        ["remainingLives"] = Json.Int(challenge, "remainingLives"), ["matchesWon"] = Json.Int(challenge, "matchesWon"),
    };

    /// <summary>The player's NPC opponents of the season: each multiplayerBotData row, with trophies
    /// around the player's own.</summary>
    JsonArray NpcLadder(JsonObject player)
    {
        if (player["npcs"] is JsonArray ladder && ladder.Count > 0) return ladder;
        int mine = Currency(player, "trophies");
        ladder = new JsonArray();
        foreach (JsonObject bot in Tables.Rows("multiplayerBotData").Take(20))
        {
            ladder.Add(new JsonObject { ["missionDataID"] = Json.Str(bot, "uniqueID"), ["trophies"] = Math.Max(0, mine + random.Next(-100, 101)), ["played"] = false });
        }
        player["npcs"] = ladder;
        return ladder;
    }

    /// <summary>The season's end (SeasonConfig startDay, startHour, startMin, durationHour; else weekly
    /// from Monday). A season that has ended is closed: its prizes (SeasonConfig rewards, "rank:rewardId"
    /// split by '|') go to the inboxes, trophies above trophyResetLimit are reset to it, NPCs are drawn anew.</summary>
    DateTime SeasonEnd()
    {
        JsonObject season = Json.Obj(state, "season");
        DateTime now = Clock();
        JsonObject config = Tables.Rows("SeasonConfig").FirstOrDefault();
        if (season["end"] == null)
        {
            season["end"] = Json.EpochMs(NextSeasonEnd(config, now));
            return DateTime.UnixEpoch.AddMilliseconds(Json.Long(season, "end"));
        }
        DateTime end = DateTime.UnixEpoch.AddMilliseconds(Json.Long(season, "end"));
        if (end > now) return end;

        var ranked = Players.Select(pair => pair.Value as JsonObject).Where(o => o != null)
            .OrderByDescending(o => Json.Int(Profile(o), "trophies")).ToList();
        int from = 0;
        foreach (string prize in (Json.Str(config, "rewards") ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries).Take(3))
        {
            string[] parts = prize.Split(':');
            if (parts.Length < 2 || !int.TryParse(parts[0], out int upTo)) continue;
            for (int i = from; i < Math.Min(upTo, ranked.Count); i++) SendMail(ranked[i], "season_reward_title", "season_reward_body", parts[1]);
            from = Math.Max(from, upTo);
        }
        int limit = Json.Int(config, "trophyResetLimit");
        foreach (JsonObject player in ranked)
        {
            if (limit > 0 && Currency(player, "trophies") > limit) Profile(player)["trophies"] = limit;
            player.Remove("npcs");
        }
        season["end"] = Json.EpochMs(NextSeasonEnd(config, now));
        return DateTime.UnixEpoch.AddMilliseconds(Json.Long(season, "end"));
    }

    static DateTime NextSeasonEnd(JsonObject config, DateTime now)
    {
        int hours = Json.Int(config, "durationHour", GameTables.SeasonDays * 24);
        DateTime start = now.Date.AddHours(Json.Int(config, "startHour")).AddMinutes(Json.Int(config, "startMin"));
        start = start.AddDays(-(((int)start.DayOfWeek - Json.Int(config, "startDay", 1) + 7) % 7));
        if (start > now) start = start.AddDays(-7);
        DateTime end = start.AddHours(Math.Max(1, hours));
        while (end <= now) end = end.AddHours(Math.Max(1, hours));
        return end;
    }

    void SendMail(JsonObject player, string title, string message, string rewardId)
    {
        DateTime now = Clock();
        Json.Arr(player, "inbox").Add(new JsonObject
        {
            ["_id"] = new JsonObject { ["$oid"] = NewId() }, ["registerTime"] = Json.EpochMs(now), ["expireTime"] = Json.EpochMs(now.AddDays(30)),
            ["title"] = Text(title), ["message"] = Text(message), ["status"] = "new", ["mailType"] = rewardId == null ? "message" : "item",
            ["read"] = false, ["claimed"] = false, ["deleted"] = false, ["rewardID"] = rewardId, ["arenaLevel"] = Currency(player, "arenaLevel").ToString(),
        });
    }

    /// <summary>A mail's text: the StringTable's English line for a key, else the key.</summary>
    string Text(string key) => Json.Str(Tables.Row("StringTable", key), "en") ?? key;

    IEnumerable<JsonObject> Mails(JsonObject player)
    {
        long now = Json.EpochMs(Clock());
        return Json.Arr(player, "inbox").OfType<JsonObject>().Where(m => !Json.Bool(m, "deleted") && Json.Long(m, "expireTime", long.MaxValue) > now);
    }

    JsonObject Mail(JsonObject player, string mailId) =>
        Mails(player).FirstOrDefault(m => Json.Str(m["_id"] as JsonObject, "$oid") == mailId);
}
