// The game's server stand-in (not the real game server): `dotnet run --project stubs/Server [-- --port N]`.
// Settings: --port / ALMELIA_SERVER_PORT (default 5080), --store / ALMELIA_SERVER_STORE (the players'
// JSON file), --data / ALMELIA_SERVER_DATA (the game's data tables, default the data/gamedata folder found upwards).
namespace AlmeliaServer;

public static class Program
{
    public static int Main(string[] args)
    {
        string port = Setting(args, "--port", "ALMELIA_SERVER_PORT") ?? "5080";
        string store = Setting(args, "--store", "ALMELIA_SERVER_STORE") ?? GameServer.DefaultStorePath();
        string data = Setting(args, "--data", "ALMELIA_SERVER_DATA") ?? GameTables.FindDataFolder();

        var server = new GameServer(store, data);
        server.Start(int.Parse(port));
        Console.WriteLine($"Game server stand-in listening on {server.BaseUrl} (players: {store}, tables: {data ?? "none, built-in defaults"})");
        Console.WriteLine("Press Ctrl+C to stop.");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        server.Stop();
        return 0;
    }

    static string Setting(string[] args, string flag, string env)
    {
        int i = Array.IndexOf(args, flag);
        if (i >= 0 && i + 1 < args.Length) return args[i + 1];
        string value = Environment.GetEnvironmentVariable(env);
        return string.IsNullOrEmpty(value) ? null : value;
    }
}
