// The game's server stand-in (not the real game server): an HTTP server on 127.0.0.1 that answers
// the endpoints BackendAPIWrapper calls and the cloud-code scripts the game names, from players kept
// in memory and in a JSON file. Plain: no receipts, no anti-cheat.
// Every answer is {"code", "status", "data"}; code 200 carries the result in data.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace AlmeliaServer;

/// <summary>An error answered with its code and message.</summary>
public class ApiError : Exception
{
    public int Code { get; }
    public ApiError(int code, string message) : base(message) { Code = code; }
}

public partial class GameServer
{
    readonly string storePath;
    readonly object gate = new();
    readonly Dictionary<string, Func<JsonObject, JsonObject>> endpoints = new();
    readonly Dictionary<string, Func<JsonObject, Dictionary<string, string>, JsonObject>> scripts = new();
    readonly Random random = new();
    HttpListener listener;
    JsonObject state;

    public GameTables Tables { get; }

    /// <summary>The server's clock (UTC); boxes unlock and free boxes refill by it.</summary>
    public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow;

    public int Port { get; private set; }
    public string BaseUrl => $"http://127.0.0.1:{Port}/";

    public GameServer(string storePath, string dataFolder)
    {
        this.storePath = storePath;
        state = Load(storePath);
        Tables = new GameTables(dataFolder, Json.Obj(state, "uploadedTables"));
        RegisterPlayerHandlers();
        RegisterStoreHandlers();
        RegisterBoxHandlers();
        RegisterClanHandlers();
        RegisterProgressHandlers();
    }

    public static string DefaultStorePath() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlmeliaServer", "players.json");

    /// <summary>Listens on 127.0.0.1:port; port 0 takes a free one.</summary>
    public void Start(int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        lock (gate)
        {
            listener?.Close();
            listener = null;
        }
    }

    async Task Serve()
    {
        HttpListener current = listener;
        while (current != null && current.IsListening)
        {
            HttpListenerContext context;
            try { context = await current.GetContextAsync(); }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
            _ = Task.Run(() => Answer(context));
        }
    }

    void Answer(HttpListenerContext context)
    {
        string endpoint = context.Request.Url.AbsolutePath.Trim('/');
        string body;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        JsonObject reply = Handle(endpoint, body);
        byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
        try
        {
            context.Response.StatusCode = Json.Int(reply, "code", 500);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { }
    }

    /// <summary>Runs one request: the endpoint's name and its JSON body. Returns {code, status, data}.</summary>
    public JsonObject Handle(string endpoint, string body)
    {
        lock (gate)
        {
            try
            {
                if (!endpoints.TryGetValue(endpoint, out var handler)) throw new ApiError(404, "Unknown endpoint " + endpoint);
                JsonObject request = (string.IsNullOrWhiteSpace(body) ? null : Json.ParseOrNull(body)) as JsonObject ?? new JsonObject();
                JsonObject data = handler(request);
                Save();
                return new JsonObject { ["code"] = 200, ["status"] = "OK", ["data"] = data ?? new JsonObject() };
            }
            catch (ApiError e)
            {
                return new JsonObject { ["code"] = e.Code, ["status"] = e.Message };
            }
            catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException || e is NullReferenceException)
            {
                Console.Error.WriteLine($"{endpoint}: {e}");
                return new JsonObject { ["code"] = 500, ["status"] = endpoint + " failed: " + e.Message };
            }
        }
    }

    // ---- players, sessions and persistence

    static JsonObject Load(string path)
    {
        if (path != null && File.Exists(path) && Json.ParseOrNull(File.ReadAllText(path)) is JsonObject loaded) return loaded;
        return new JsonObject();
    }

    void Save()
    {
        if (storePath == null) return;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(storePath)));
        string temp = storePath + ".tmp";
        File.WriteAllText(temp, state.ToJsonString());
        File.Move(temp, storePath, true);
    }

    JsonObject Players => Json.Obj(state, "players");
    JsonObject Clans => Json.Obj(state, "clans");

    string NewId() => Guid.NewGuid().ToString("N").Substring(0, 24);

    JsonObject Player(string playerId) => Players[playerId] as JsonObject;

    static JsonObject Profile(JsonObject player) => Json.Obj(player, "profile");

    /// <summary>The player of the request's session ticket.</summary>
    JsonObject Session(JsonObject request)
    {
        string ticket = Json.Str(request, "sessionTicket");
        string playerId = ticket == null ? null : Json.Str(Json.Obj(state, "sessions"), ticket);
        JsonObject player = playerId == null ? null : Player(playerId);
        if (player == null) throw new ApiError(401, "Invalid session ticket");
        return player;
    }

    /// <summary>A new player as the data tables start one.</summary>
    JsonObject CreatePlayer(string customID)
    {
        string id = NewId();
        List<string> hand = Tables.StartHand();
        var (general, special) = Tables.StartCommander();
        var cards = new JsonObject();
        IEnumerable<string> arenaCards = Tables.CardsUpToArena(1).Select(r => Json.Str(r, "uniqueID"));
        foreach (string unit in hand.Append(special).Concat(arenaCards).Where(u => !string.IsNullOrEmpty(u)).Distinct())
        {
            cards[unit] = Card(unit, 1, 0);
        }
        var hands = new JsonArray();
        for (int i = 0; i < GameTables.HandCount; i++)
        {
            hands.Add(new JsonObject
            {
                ["generalID"] = general, ["specialUnitID"] = special,
                ["unitIDs"] = new JsonArray(hand.Select(u => (JsonNode)u).ToArray()),
            });
        }
        var inventory = new JsonArray();
        for (int i = 0; i < GameTables.LuckyBoxSlots; i++) inventory.Add(null);
        var profile = new JsonObject
        {
            ["version"] = 1, ["gameID"] = "almelia", ["userID"] = id, ["shortID"] = id.Substring(id.Length - 8).ToUpperInvariant(),
            ["username"] = "", ["xp"] = 0, ["trophies"] = 0,
            ["softCurrency"] = Tables.GlobalInt("StartSoftCurrency", GameTables.StartSoftCurrency),
            ["hardCurrency"] = Tables.GlobalInt("StartHardCurrency", GameTables.StartHardCurrency),
            ["arenaLevel"] = 1, ["firstTimeBuyerToken"] = 0, ["hasBoughtFirstTimeBuyerPackage"] = false,
            ["achievementDataCollection"] = null, ["collectedAchievementSteps"] = null, ["playerDataCollection"] = new JsonObject(),
            ["currentHand"] = 0, ["hands"] = hands, ["cardCollection"] = cards,
            ["NewCommanderId"] = "", ["CommanderCollection"] = new JsonArray(string.IsNullOrEmpty(general) ? Array.Empty<JsonNode>() : new JsonNode[] { general }),
            ["clanID"] = null, ["isSocialAccount"] = false, ["isFacebookConnected"] = false,
            ["campaignMissionStats"] = new JsonObject(), ["lastClanGiftRequestTime"] = null, ["banUntil"] = null,
            ["bFreeChallengeToken"] = true, ["luckyBoxInventory"] = inventory,
        };
        var player = new JsonObject
        {
            ["customID"] = customID, ["profile"] = profile, ["inbox"] = new JsonArray(),
            ["boxes"] = new JsonObject
            {
                ["freeBoxes"] = Tables.GlobalInt("freeBoxMaximum", GameTables.FreeBoxMaximum),
                ["freeBoxSince"] = Json.EpochMs(Clock()), ["battleBoxGauge"] = 0, ["battleBoxOpenCount"] = 0, ["pending"] = new JsonArray(),
            },
        };
        Players[id] = player;
        return player;
    }

    static JsonObject Card(string id, int level, int owned) =>
        new JsonObject { ["uniqueID"] = id, ["level"] = level, ["owned"] = owned };

    // ---- currencies and cards, shared by the handlers

    static int Currency(JsonObject player, string field) => Json.Int(Profile(player), field);

    static void AddCurrency(JsonObject player, string field, int amount) =>
        Profile(player)[field] = Currency(player, field) + amount;

    /// <summary>Takes the amounts, or throws when the player has not enough.</summary>
    static void Pay(JsonObject player, int sc, int hc)
    {
        if (sc < 0 || hc < 0) throw new ApiError(400, "Invalid price");
        if (Currency(player, "softCurrency") < sc || Currency(player, "hardCurrency") < hc) throw new ApiError(402, "Not enough currency");
        AddCurrency(player, "softCurrency", -sc);
        AddCurrency(player, "hardCurrency", -hc);
    }

    /// <summary>Adds cards to the collection; a new card starts at level 1.</summary>
    static JsonObject AddCards(JsonObject player, string cardId, int amount)
    {
        JsonObject cards = Json.Obj(Profile(player), "cardCollection");
        if (cards[cardId] is not JsonObject card)
        {
            card = Card(cardId, 1, 0);
            cards[cardId] = card;
        }
        card["owned"] = Json.Int(card, "owned") + amount;
        return card;
    }

    /// <summary>Gives a rewardData row: sc, hc, xp, card; a box reward answers its box id.</summary>
    string GiveReward(JsonObject player, string rewardId)
    {
        JsonObject reward = Tables.Row("rewardData", rewardId);
        if (reward == null) throw new ApiError(404, "Unknown reward " + rewardId);
        string type = Json.Str(reward, "type");
        string item = Json.Str(reward, "itemID");
        int amount = Json.Int(reward, "amount");
        switch (type)
        {
            case "sc": AddCurrency(player, "softCurrency", amount); return null;
            case "hc": AddCurrency(player, "hardCurrency", amount); return null;
            case "xp": AddCurrency(player, "xp", amount); return null;
            case "card": AddCards(player, item, Math.Max(1, amount)); return null;
            default:
                // The arena level is appended to the item id, as the client does ("lbi_05_" at arena 1 is "lbi_05_1").
                string boxId = Json.Bool(reward, "useArenaLevel") ? item + Currency(player, "arenaLevel") : item;
                Json.Arr(Json.Obj(player, "boxes"), "pending").Add(boxId);
                return boxId;
        }
    }

    static Dictionary<string, string> Params(JsonObject request)
    {
        var result = new Dictionary<string, string>();
        if (request["param"] is JsonObject param)
        {
            foreach (var pair in param) result[pair.Key] = pair.Value is JsonValue v && v.GetValueKind() == System.Text.Json.JsonValueKind.String ? v.GetValue<string>() : pair.Value?.ToJsonString();
        }
        return result;
    }

    static string P(Dictionary<string, string> param, string key) => param.TryGetValue(key, out string v) ? v : null;

    static int PInt(Dictionary<string, string> param, string key, int fallback = 0) =>
        int.TryParse(P(param, key), out int v) ? v : fallback;

    static JsonObject Error(string message) => new JsonObject { ["ERROR_MSG"] = message };
}
