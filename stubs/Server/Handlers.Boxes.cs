// Part of the game's server stand-in: lucky boxes. Boxes won in matches wait in the player's slots
// and unlock by the clock; free boxes refill by the clock; the battle box opens when its gauge is full.
using System.Text.Json.Nodes;

namespace AlmeliaServer;

public partial class GameServer
{
    // LuckyBox.SlotType, in the game's order.
    static readonly string[] SlotTypes = { "None", "Free", "Battle", "Loot", "Credit", "Common", "Store", "Predefined", "FirstTimeBuyer" };
    static readonly string[] RarityNames = { "common", "rare", "epic", "legendary" };

    void RegisterBoxHandlers()
    {
        endpoints["GetLuckyBoxStatus"] = r => new JsonObject { ["resultData"] = BoxStatus(Session(r)) };
        endpoints["CollectLuckyBox"] = r =>
        {
            JsonObject player = Session(r);
            JsonObject boxes = BattleBoxes(player);
            int max = Tables.GlobalInt("maxBattleBoxCount", GameTables.MaxBattleBoxCount) * GameTables.BattleBoxGaugePerBox;
            boxes["battleBoxGauge"] = Math.Min(max, Json.Int(boxes, "battleBoxGauge") + Math.Max(0, Json.Int(r, "lbGauge")));
            var (slot, reward) = WinBox(player);
            var data = new JsonObject
            {
                ["Type"] = slot < 0 ? 0 : 1, ["BoxSlot"] = slot,
                ["LBUnlockInfo"] = slot < 0 ? null : reward, ["BoxItem"] = slot < 0 ? reward : null,
            };
            return new JsonObject { ["rawResult"] = data.ToJsonString(), ["resultData"] = data };
        };
        endpoints["OpenLuckyBox"] = OpenLuckyBox;

        scripts["CC_CollectMultiplayerLuckyBox"] = (p, a) =>
        {
            if (PInt(a, "remainingLBAmount") <= 0) return Error("NO_LUCKY_BOX_AVAILABLE");
            var (slot, reward) = WinBox(p);
            var result = new JsonObject { ["type"] = slot < 0 ? "coinBox" : "lockedLB", ["reward"] = reward };
            if (slot >= 0) result["slot"] = slot;
            return result;
        };
        scripts["CC_StartUnlockingLuckyBox"] = (p, a) =>
        {
            JsonArray inventory = Inventory(p);
            int slot = PInt(a, "boxSlot", -1);
            if (slot < 0 || slot >= inventory.Count || inventory[slot] is not JsonObject box) return Error("NO_BOX_IN_SLOT");
            DateTime now = Clock();
            bool otherUnlocking = inventory.OfType<JsonObject>().Any(b => b != box && Json.Bool(b, "bUnlockStarted") && UnlockTime(b) > now);
            if (otherUnlocking) return Error("ANOTHER_BOX_IS_UNLOCKING");
            if (!Json.Bool(box, "bUnlockStarted"))
            {
                box["bUnlockStarted"] = true;
                box["unlockTimeRaw"] = Json.Iso(now.AddSeconds(UnlockSeconds(Json.Str(box, "luckyBoxID"))));
            }
            return new JsonObject { ["updatedBoxInfo"] = Json.Clone(box) };
        };
    }

    JsonObject Boxes(JsonObject player) => Json.Obj(player, "boxes");

    JsonArray Inventory(JsonObject player)
    {
        JsonArray inventory = Json.Arr(Profile(player), "luckyBoxInventory");
        while (inventory.Count < GameTables.LuckyBoxSlots) inventory.Add(null);
        return inventory;
    }

    int UnlockSeconds(string boxId) => Json.Int(Tables.LuckyBox(boxId), "unlockTime", GameTables.BoxUnlockSeconds);

    static DateTime UnlockTime(JsonObject box) =>
        DateTime.TryParse(Json.Str(box, "unlockTimeRaw"), null, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime t) ? t : DateTime.MaxValue;

    /// <summary>A match's box: into the first empty slot, locked; with all slots full, a coin box
    /// to open at once. Returns the slot (-1 for the coin box) and the box's data.</summary>
    (int slot, JsonObject reward) WinBox(JsonObject player)
    {
        int arena = Math.Max(1, Currency(player, "arenaLevel"));
        JsonArray inventory = Inventory(player);
        for (int i = 0; i < inventory.Count; i++)
        {
            if (inventory[i] != null) continue;
            string boxId = "lbi_07_" + arena;
            var box = new JsonObject
            {
                ["luckyBoxID"] = boxId, ["unlockTimeRaw"] = Json.Iso(Clock().AddSeconds(UnlockSeconds(boxId))),
                ["bUnlockStarted"] = false, ["arenaCollectedIn"] = arena,
            };
            inventory[i] = box;
            return (i, Json.Clone(box) as JsonObject);
        }
        string coinBox = "lbi_10_" + arena;
        Json.Arr(Boxes(player), "pending").Add(coinBox);
        return (-1, new JsonObject { ["boxID"] = coinBox });
    }

    /// <summary>Free boxes gained since the last count, one per freeBoxRefillSpeed seconds, up to freeBoxMaximum.</summary>
    void RefillFreeBoxes(JsonObject player)
    {
        JsonObject boxes = Boxes(player);
        int max = Tables.GlobalInt("freeBoxMaximum", GameTables.FreeBoxMaximum);
        int refill = Math.Max(1, Tables.GlobalInt("freeBoxRefillSpeed", GameTables.FreeBoxRefillSeconds));
        long now = Json.EpochMs(Clock()), since = Json.Long(boxes, "freeBoxSince", now);
        int count = Json.Int(boxes, "freeBoxes");
        long gained = (now - since) / (refill * 1000L);
        if (count + gained >= max)
        {
            boxes["freeBoxes"] = Math.Max(count, max);
            boxes["freeBoxSince"] = now;
        }
        else
        {
            boxes["freeBoxes"] = count + (int)gained;
            boxes["freeBoxSince"] = since + gained * refill * 1000L;
        }
    }

    /// <summary>The battle box counters are the day's: towers destroyed (the gauge, BattleBoxGaugePerBox
    /// a box, up to maxBattleBoxCount boxes) and battle boxes opened.</summary>
    JsonObject BattleBoxes(JsonObject player)
    {
        JsonObject boxes = Boxes(player);
        string today = Clock().ToString("yyyy-MM-dd");
        if (Json.Str(boxes, "battleDay") != today)
        {
            boxes["battleDay"] = today;
            boxes["battleBoxGauge"] = 0;
            boxes["battleBoxOpenCount"] = 0;
        }
        return boxes;
    }

    /// <summary>The status as LuckyBox.LuckyBoxStatus reads it.</summary>
    JsonObject BoxStatus(JsonObject player)
    {
        RefillFreeBoxes(player);
        JsonObject boxes = BattleBoxes(player);
        int max = Tables.GlobalInt("freeBoxMaximum", GameTables.FreeBoxMaximum);
        int refill = Math.Max(1, Tables.GlobalInt("freeBoxRefillSpeed", GameTables.FreeBoxRefillSeconds));
        int free = Json.Int(boxes, "freeBoxes");
        DateTime next = DateTime.UnixEpoch.AddMilliseconds(Json.Long(boxes, "freeBoxSince") + refill * 1000L);
        return new JsonObject
        {
            ["freeBoxCount"] = free,
            ["remainingFreeBoxTime"] = free >= max ? 0 : Math.Max(0, (int)Math.Ceiling((next - Clock()).TotalSeconds)),
            ["battleBoxGauge"] = Json.Int(boxes, "battleBoxGauge"),
            ["battleBoxOpenCount"] = Json.Int(boxes, "battleBoxOpenCount"),
            ["lootBoxCount"] = Inventory(player).Count(slot => slot == null),
        };
    }

    JsonObject OpenLuckyBox(JsonObject request)
    {
        JsonObject player = Session(request);
        JsonObject boxes = Boxes(player);
        string boxId = Json.Str(request, "idBox");
        if (string.IsNullOrEmpty(boxId)) throw new ApiError(400, "idBox missing");
        JsonObject row = Tables.LuckyBox(boxId);
        int costSC = Json.Int(request, "costSC"), costHC = Json.Int(request, "costHC");
        int slot = Json.Int(request, "openedLBSlot", -1);
        string slotType = request["slotType"] is JsonValue v && v.GetValueKind() == System.Text.Json.JsonValueKind.String
            ? v.GetValue<string>() : SlotTypes.ElementAtOrDefault(Json.Int(request, "slotType")) ?? "None";
        JsonArray inventory = Inventory(player);
        JsonObject slotBox = slot >= 0 && slot < inventory.Count ? inventory[slot] as JsonObject : null;
        if (slot >= 0 && (slotBox == null || Json.Str(slotBox, "luckyBoxID") != boxId)) throw new ApiError(404, "No such box in slot " + slot);
        if (slotBox != null && costHC <= 0 && (!Json.Bool(slotBox, "bUnlockStarted") || UnlockTime(slotBox) > Clock()))
        {
            // A box still unlocking opens for the rush price of its time left (the client asks without a price).
            costHC = Json.Bool(slotBox, "bUnlockStarted") ? RushCost((int)(UnlockTime(slotBox) - Clock()).TotalSeconds) : -1;
            if (costHC < 0) throw new ApiError(403, "The box is still locked");
        }
        if (Currency(player, "softCurrency") < costSC || Currency(player, "hardCurrency") < costHC) throw new ApiError(402, "Not enough currency");

        if (slot >= 0) inventory[slot] = null;
        else if (slotType == "Free")
        {
            RefillFreeBoxes(player);
            int free = Json.Int(boxes, "freeBoxes");
            if (free < 1) throw new ApiError(403, "No free box available");
            if (free == Tables.GlobalInt("freeBoxMaximum", GameTables.FreeBoxMaximum)) boxes["freeBoxSince"] = Json.EpochMs(Clock());
            boxes["freeBoxes"] = free - 1;
        }
        else if (slotType == "Battle")
        {
            BattleBoxes(player);
            int opened = Json.Int(boxes, "battleBoxOpenCount");
            if (Json.Int(boxes, "battleBoxGauge") / GameTables.BattleBoxGaugePerBox <= opened
                || opened >= Tables.GlobalInt("maxBattleBoxCount", GameTables.MaxBattleBoxCount))
                throw new ApiError(403, "No battle box earned");
            boxes["battleBoxOpenCount"] = opened + 1;
        }
        else if (slotType == "FirstTimeBuyer")
        {
            JsonObject profile = Profile(player);
            if (Json.Int(profile, "firstTimeBuyerToken") < 1) throw new ApiError(403, "First-time buyer pack already taken");
            profile["firstTimeBuyerToken"] = Json.Int(profile, "firstTimeBuyerToken") - 1;
            profile["hasBoughtFirstTimeBuyerPackage"] = true;
        }
        else
        {
            JsonArray pending = Json.Arr(boxes, "pending");
            JsonNode waiting = pending.FirstOrDefault(n => n?.ToString() == boxId);
            if (waiting != null) pending.Remove(waiting);
        }
        Pay(player, costSC, costHC);

        JsonObject data = BoxContents(player, row);
        return new JsonObject { ["rawResult"] = data.ToJsonString(), ["resultData"] = data };
    }

    /// <summary>The hard currency that opens a box with secondsLeft to unlock, as the client counts it: the
    /// boxUnlockCredBorders cost up to the second boxUnlockTimeBorders time, then linear between the borders;
    /// -1 (no rush) without those tables.</summary>
    int RushCost(int secondsLeft)
    {
        int[] times = Borders("boxUnlockTimeBorders"), costs = Borders("boxUnlockCredBorders");
        if (times.Length < 3 || costs.Length < times.Length) return -1;
        secondsLeft = Math.Max(0, secondsLeft);
        if (secondsLeft <= times[0]) return costs[0];
        if (secondsLeft <= times[1]) return costs[1];
        int i = 2;
        while (i < times.Length - 1 && secondsLeft > times[i]) i++;
        double cost = costs[i - 1] + (double)(costs[i] - costs[i - 1]) / (times[i] - times[i - 1]) * (secondsLeft - times[i - 1]);
        return (int)(Math.Min(cost, costs[i]) + 0.5);
    }

    int[] Borders(string key) =>
        (Tables.Global(key)?.ToString() ?? "").Split(':', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

    /// <summary>Draws a box's contents from its luckyBoxData row and gives them: soft currency between
    /// scLootMin and scLootMax, cardLootAmount cards with the guaranteed rare, epic and legendary ones.</summary>
    JsonObject BoxContents(JsonObject player, JsonObject row)
    {
        int arena = Math.Max(1, Currency(player, "arenaLevel"));
        int scMin = Json.Int(row, "scLootMin"), scMax = Math.Max(scMin, Json.Int(row, "scLootMax"));
        int sc = random.Next(scMin, scMax + 1);

        var pool = Tables.CardsUpToArena(arena)
            .Select(u => (id: Json.Str(u, "uniqueID"), rarity: Math.Clamp(Json.Int(u, "rarity"), 0, 3))).ToList();
        if (pool.Count == 0)
        {
            pool = Json.Obj(Profile(player), "cardCollection").Select(c => (id: c.Key, rarity: 0)).ToList();
        }
        int[] guaranteed = { 0, Json.Int(row, "guaranteedRareCards"), Json.Int(row, "guaranteedEpicCards"), Json.Int(row, "guaranteedLegendaryCards") };
        var wantedRarities = new List<int>();
        for (int r = 3; r >= 1; r--) wantedRarities.AddRange(Enumerable.Repeat(r, guaranteed[r]));
        while (wantedRarities.Count < Json.Int(row, "cardLootAmount")) wantedRarities.Add(0);
        var drops = new JsonObject();
        foreach (int wanted in pool.Count == 0 ? new List<int>() : wantedRarities)
        {
            var choices = pool.Where(c => c.rarity == wanted).ToList();
            if (choices.Count == 0) choices = pool;
            var pick = choices[random.Next(choices.Count)];
            JsonArray group = Json.Arr(drops, RarityNames[pick.rarity]);
            JsonObject entry = group.OfType<JsonObject>().FirstOrDefault(e => Json.Str(e, "id") == pick.id);
            if (entry == null) group.Add(new JsonObject { ["id"] = pick.id, ["amount"] = 1 });
            else entry["amount"] = Json.Int(entry, "amount") + 1;
            AddCards(player, pick.id, 1);
        }
        AddCurrency(player, "softCurrency", sc);
        return new JsonObject
        {
            ["boxID"] = Json.Str(row, "uniqueID"), ["name"] = Json.Str(row, "name"), ["cardDrops"] = drops,
            ["sc"] = sc, ["hc"] = 0, ["bonusRate"] = 0,
        };
    }
}
