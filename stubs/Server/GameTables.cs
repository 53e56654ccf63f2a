// Part of the game's server stand-in: the game's data tables (data/gamedata/<table>.json) that the server
// reads, with the built-in values used when a table or field is missing, all in this file.
using System.Text.Json.Nodes;

namespace AlmeliaServer;

public class GameTables
{
    // Built-in values, used when the data tables do not give them.
    public const int StartSoftCurrency = 1000;      // GlobalVariables StartSoftCurrency
    public const int StartHardCurrency = 100;       // GlobalVariables StartHardCurrency
    public const int HandCount = 3;
    public const int HandSize = 8;
    public const int LuckyBoxSlots = 4;
    public const int FreeBoxMaximum = 2;            // GlobalVariables freeBoxMaximum
    public const int FreeBoxRefillSeconds = 14400;  // GlobalVariables freeBoxRefillSpeed
    public const int MaxBattleBoxCount = 3;         // GlobalVariables maxBattleBoxCount
    public const int BattleBoxGaugePerBox = 5;      // towers destroyed a battle box, as LuckyBox.LuckyBoxStatus counts
    public const int BoxUnlockSeconds = 10800;      // luckyBoxData unlockTime
    public const int ClanGiftCooldownHours = 8;     // GlobalVariables cardRequestCooldown
    public const int SeasonDays = 7;

    readonly Dictionary<string, List<JsonObject>> tables = new();
    readonly string folder;
    readonly JsonObject uploaded;

    /// <summary>uploaded: tables sent by the game's data-table uploader, which stand before the files.</summary>
    public GameTables(string dataFolder, JsonObject uploaded)
    {
        folder = dataFolder;
        this.uploaded = uploaded;
    }

    /// <summary>Replaces a table with uploaded rows (a JSON array).</summary>
    public void Upload(string name, JsonArray rows)
    {
        uploaded[name] = rows;
        tables.Remove(name);
    }

    /// <summary>The game data bundle's folder (data/gamedata, where the client's GameDataLoader reads the tables),
    /// found upwards from the current and the program's directory.</summary>
    public static string FindDataFolder()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "data", "gamedata");
                if (Directory.Exists(candidate)) return candidate;
            }
        }
        return null;
    }

    /// <summary>The rows of /// <summary>The rows of data/&lt;name&gt;.jsonlt;name/// <summary>The rows of data/&lt;name&gt;.jsongt;.json in the tables folder: a JSON array of objects, or the first array in a JSON object.</summary>
    public List<JsonObject> Rows(string name)
    {
        if (tables.TryGetValue(name, out var rows)) return rows;
        rows = new List<JsonObject>();
        string path = folder == null ? null : Path.Combine(folder, name + ".json");
        if (uploaded[name] is JsonArray sent)
        {
            rows.AddRange(sent.OfType<JsonObject>());
        }
        else if (path != null && File.Exists(path))
        {
            JsonNode root = JsonNode.Parse(File.ReadAllText(path));
            JsonArray array = root as JsonArray ?? (root as JsonObject)?.Select(p => p.Value).OfType<JsonArray>().FirstOrDefault();
            if (array != null) rows.AddRange(array.OfType<JsonObject>());
        }
        tables[name] = rows;
        return rows;
    }

    public JsonObject Row(string table, string uniqueID) =>
        Rows(table).FirstOrDefault(r => Json.Str(r, "uniqueID") == uniqueID);

    /// <summary>GlobalVariables: the Value of the row with this uniqueID.</summary>
    public JsonNode Global(string key) => Row("GlobalVariables", key)?["Value"];

    public int GlobalInt(string key, int fallback)
    {
        JsonNode value = Global(key);
        return value == null ? fallback : (int)Json.Num(value, fallback);
    }

    public double GlobalNum(string key, double fallback)
    {
        JsonNode value = Global(key);
        return value == null ? fallback : Json.Num(value, fallback);
    }

    /// <summary>unitData rows that are active, keyed by uniqueID.</summary>
    public List<JsonObject> ActiveUnits() =>
        Rows("unitData").Where(r => r["bActive"] == null || Json.Bool(r, "bActive")).ToList();

    public int Rarity(string unitId)
    {
        JsonObject unit = Row("unitData", unitId);
        return unit == null ? 0 : Json.Int(unit, "rarity");
    }

    /// <summary>The start hand: GlobalVariables StartHand (ids split by ':'), else the first active
    /// cards of arena 1 or below in unitData.</summary>
    public List<string> StartHand()
    {
        string hand = Global("StartHand")?.ToString();
        if (!string.IsNullOrEmpty(hand)) return hand.Split(':', StringSplitOptions.RemoveEmptyEntries).ToList();
        return CardsUpToArena(1).Select(r => Json.Str(r, "uniqueID")).Take(HandSize).ToList();
    }

    /// <summary>The active cards unlocked up to the arena (unitData arena): a new player's collection holds those of
    /// arena 1, boxes draw from those of the player's arena.</summary>
    public List<JsonObject> CardsUpToArena(int arena) =>
        ActiveUnits().Where(r => Json.Int(r, "arena") <= arena && Json.Str(r, "cardType") != "None").ToList();

    /// <summary>The first commander in CommanderData, with its special unit.</summary>
    public (string general, string special) StartCommander()
    {
        JsonObject commander = Rows("CommanderData").FirstOrDefault();
        return commander == null ? ("", "") : (Json.Str(commander, "uniqueID"), Json.Str(commander, "specialUnitID"));
    }

    /// <summary>Upgrade from level: the level-th row of cardUpgradeMatrix with a positive amount
    /// for the rarity, as the client counts it. Null when there is none.</summary>
    public (int amount, int gold, int xp)? UpgradeCost(int rarity, int level)
    {
        string prefix = rarity switch { 1 => "rare_", 2 => "epic_", 3 => "special_", _ => "common_" };
        var rows = Rows("cardUpgradeMatrix").Where(r => Json.Int(r, prefix + "Amount") > 0).ToList();
        if (rows.Count == 0)
        {
            return level >= 1 && level < 13 ? (2 * level, 20 * level * level, 4 * level) : null;
        }
        if (level < 0 || level >= rows.Count) return null;
        JsonObject row = rows[level];
        return (Json.Int(row, prefix + "Amount"), Json.Int(row, prefix + "Gold"), Json.Int(row, prefix + "XP"));
    }

    /// <summary>luckyBoxData row of a box id; an unknown box is an error.</summary>
    public JsonObject LuckyBox(string boxId)
    {
        return Row("luckyBoxData", boxId) ?? throw new ApiError(404, "Unknown box " + boxId);
    }
}
