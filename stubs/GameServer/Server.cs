// Stand-in for the game's backend server: JSON-RPC over HTTP on 127.0.0.1, players kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>An error answered as {"error":{"message","code"}}.</summary>
    public class RpcError : Exception
    {
        public int Code;
        public RpcError(int code, string message) : base(message) { Code = code; }
    }

    /// <summary>
    /// Serves GET /game/localeAndBundles/platform/{p} and POST /game/index/apiVersion/{v} (JSON-RPC), and takes the
    /// ad network's reports of watched rewarded ads at POST /heyzap/incentivized.
    /// Requests are handled one at a time under <see cref="Sync"/>; tests lock it too when they read state.
    /// </summary>
    public partial class Server
    {
        public const int UnsupportedApi = -32000, MethodNotFound = -32601, InvalidParams = -32602, InternalError = -32603;
        /// <summary>Code of a refused game action (not enough coins, unknown item, not logged in...).</summary>
        public const int GameRule = 1;

        public readonly int ApiVersion;
        public readonly object Sync = new object();
        /// <summary>The game model (GameModel JSON), the locale (Lockit JSON) and a new player's PlayerData, from the data folder.</summary>
        public readonly JsonObject Model, Locale, NewPlayer;
        /// <summary>Players by login: "device:ID" or "facebook:TOKEN".</summary>
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        /// <summary>Every call received, in order; params as plain values (string, long, double, bool, null, List, Dictionary). Lock Sync or use GetCalls().</summary>
        public readonly List<(string method, List<object> @params)> Calls = new List<(string, List<object>)>();
        /// <summary>Each login's session (the cookie "session" it was given) and its player; a call is answered for its session's player.</summary>
        public readonly Dictionary<string, Player> Sessions = new Dictionary<string, Player>();
        /// <summary>The player of the newest login, as a test reads the game's own player.</summary>
        public Player Current { get; private set; }
        public Random Rng = new Random();
        /// <summary>Seconds from opening the timed gift to the next one, and between card-shop refills.</summary>
        public int TimedGiftSeconds = 4 * 3600, CardsSeconds = 24 * 3600;
        /// <summary>Print each call to the console.</summary>
        public bool Verbose;
        /// <summary>The asset bundles the locale call lists (name, version), from the data folder, each served at /bundles/{name}.</summary>
        public readonly Dictionary<string, int> Bundles = new Dictionary<string, int>();
        /// <summary>Sessions whose account signed in from another session: their calls are refused with "session superceded" until they log in again.</summary>
        private readonly HashSet<string> superseded = new HashSet<string>();
        /// <summary>The session of the call being answered; a login gives it a new one.</summary>
        private string session;

        public int Port { get; private set; }
        public string Url => "http://127.0.0.1:" + Port;

        static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private HttpListener listener;
        private int nextPlayerId = 1, nextTx = 1;
        private readonly Dictionary<string, Func<Player, JsonArray, JsonNode>> methods = new Dictionary<string, Func<Player, JsonArray, JsonNode>>();
        private readonly HashSet<string> noSession = new HashSet<string>();

        public Server(int apiVersion = 24, string dataDir = null)
        {
            ApiVersion = apiVersion;
            dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
            Model = Load(Path.Combine(dataDir, "gamemodel.json"));
            Locale = Load(Path.Combine(dataDir, "locale.json"));
            NewPlayer = Load(Path.Combine(dataDir, "newplayer.json"));
            foreach (var b in Load(Path.Combine(dataDir, "bundles.json"))) Bundles[b.Key] = (int)Num(b.Value);
            // The root list of fake pets is the content's list.
            if (Model["fakepets"] == null)
                Model["fakepets"] = Model["content"]?["fakefriend"]?.DeepClone();
            RegisterMethods();
        }

        static JsonObject Load(string path) => JsonNode.Parse(File.ReadAllText(path)).AsObject();

        /// <summary>Starts listening on http://127.0.0.1:{port}/ (0 = a free port) and returns the port.</summary>
        public int Start(int port = 0)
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
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Loop);
            return port;
        }

        public void Stop()
        {
            try { listener?.Stop(); listener?.Close(); } catch (ObjectDisposedException) { }
            listener = null;
        }

        /// <summary>A copy of the call log.</summary>
        public List<(string method, List<object> @params)> GetCalls()
        {
            lock (Sync) return new List<(string, List<object>)>(Calls);
        }

        /// <summary>The player of a device id or a Facebook token.</summary>
        public Player FindPlayer(string deviceIdOrToken)
        {
            lock (Sync)
            {
                Player p;
                if (Players.TryGetValue("device:" + deviceIdOrToken, out p) || Players.TryGetValue("facebook:" + deviceIdOrToken, out p)) return p;
                return null;
            }
        }

        public Player FindPlayer(int id)
        {
            lock (Sync) return Players.Values.FirstOrDefault(x => x.Id == id);
        }

        async Task Loop()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { break; }
                try { Handle(ctx); }
                catch (Exception e) { Console.Error.WriteLine("[server] " + e); }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            JsonNode reply;
            int status = 200;
            if (ctx.Request.HttpMethod == "GET" && parts.Length == 4 && parts[0] == "game" && parts[1] == "localeAndBundles" && parts[2] == "platform")
            {
                lock (Sync)
                {
                    Calls.Add(("GetLocaleAndBundles", new List<object> { parts[3] }));
                    reply = new JsonObject { ["bundles"] = new JsonArray(Bundles.Select(b => (JsonNode)new JsonObject { ["name"] = b.Key, ["version"] = b.Value, ["url"] = Url + "/bundles/" + b.Key }).ToArray()), ["locale"] = Locale.DeepClone() };
                }
            }
            else if (ctx.Request.HttpMethod == "GET" && parts.Length == 2 && parts[0] == "bundles" && Bundles.ContainsKey(parts[1]))
            {
                lock (Sync)
                {
                    Calls.Add(("GetBundle", new List<object> { parts[1] }));
                    if (Verbose) Console.WriteLine("[server] GetBundle " + parts[1]);
                    reply = new JsonObject { ["bundle"] = parts[1], ["version"] = Bundles[parts[1]] };
                }
            }
            else if (ctx.Request.HttpMethod == "POST" && path == "/heyzap/incentivized")
            {
                string body;
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                lock (Sync) reply = AdWatched(body);
            }
            else if (ctx.Request.HttpMethod == "POST" && parts.Length == 4 && parts[0] == "game" && parts[1] == "index" && parts[2] == "apiVersion")
            {
                string body;
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                string cookie = ctx.Request.Cookies["session"]?.Value;
                lock (Sync)
                {
                    session = cookie;
                    reply = Rpc(parts[3], body);
                    if (session != cookie) ctx.Response.AppendHeader("Set-Cookie", "session=" + session + "; Path=/");
                }
            }
            else
            {
                status = 404;
                reply = new JsonObject { ["error"] = new JsonObject { ["message"] = "not found", ["code"] = 404 } };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(Out));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>One JSON-RPC request: {"id":n,"method":"Name","params":[...]}.</summary>
        JsonNode Rpc(string version, string body)
        {
            JsonObject req;
            try { req = JsonNode.Parse(body).AsObject(); }
            catch (Exception) { return Error(null, -32700, "parse error"); }
            JsonNode id = req["id"]?.DeepClone();
            string method = req["method"]?.GetValue<string>() ?? "";
            JsonArray args = req["params"] as JsonArray ?? new JsonArray();
            Calls.Add((method, args.Select(Plain).ToList()));
            if (Verbose) Console.WriteLine("[server] " + method + " " + args.ToJsonString());

            if (version != ApiVersion.ToString(CultureInfo.InvariantCulture))
                return Error(id, UnsupportedApi, "unsupported api");
            Func<Player, JsonArray, JsonNode> handler;
            if (!methods.TryGetValue(method, out handler))
                return Error(id, MethodNotFound, "method not found");
            if (superseded.Contains(session) && !noSession.Contains(method))
                return Error(id, GameRule, "session superceded");
            try
            {
                Player p = null;
                if (session != null) Sessions.TryGetValue(session, out p);
                if (p == null && !noSession.Contains(method))
                    throw new RpcError(GameRule, "not logged in");
                if (p != null) Tick(p);
                JsonNode result = handler(p, args);
                return new JsonObject { ["id"] = id, ["result"] = result };
            }
            catch (RpcError e) { return Error(id, e.Code, e.Message); }
            catch (Exception e)
            {
                Console.Error.WriteLine("[server] " + method + ": " + e);
                return Error(id, InternalError, "internal error: " + e.Message);
            }
        }

        /// <summary>A watched rewarded ad, reported with the incentivized info the game gave it (base64 JSON naming the player_id): the player's next PaymentPoke credits it.</summary>
        JsonNode AdWatched(string info)
        {
            string id = (string)JsonNode.Parse(Convert.FromBase64String(info))["player_id"];
            Calls.Add(("AdWatched", new List<object> { id }));
            if (Verbose) Console.WriteLine("[server] ad watched by player " + id);
            Player p = Players.Values.FirstOrDefault(x => x.Id.ToString() == id);
            if (p != null) p.AdViews++;
            return new JsonObject { ["counted"] = p != null };
        }

        static JsonObject Error(JsonNode id, int code, string message) =>
            new JsonObject { ["id"] = id, ["error"] = new JsonObject { ["message"] = message, ["code"] = code } };

        void Add(string name, Func<Player, JsonArray, JsonNode> handler) => methods[name] = handler;
        /// <summary>A method the game may call before logging in.</summary>
        void AddOpen(string name, Func<Player, JsonArray, JsonNode> handler) { methods[name] = handler; noSession.Add(name); }

        // ---- JSON helpers ----

        /// <summary>A JSON number (or numeric string) as a double; null is 0.</summary>
        public static double Num(JsonNode n)
        {
            if (n == null) return 0;
            string s;
            if (n is JsonValue v && v.TryGetValue(out s)) return double.Parse(s, CultureInfo.InvariantCulture);
            return double.Parse(n.ToJsonString(), CultureInfo.InvariantCulture);
        }

        /// <summary>A JSON value as plain .NET: string, long, double, bool, null, List&lt;object&gt;, Dictionary&lt;string,object&gt;.</summary>
        public static object Plain(JsonNode n)
        {
            if (n == null) return null;
            if (n is JsonObject o) return o.ToDictionary(kv => kv.Key, kv => Plain(kv.Value));
            if (n is JsonArray a) return a.Select(Plain).ToList();
            JsonElement e = JsonDocument.Parse(n.ToJsonString()).RootElement;
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                default: return null;
            }
        }

        static JsonNode Arg(JsonArray a, int i, string what)
        {
            if (i >= a.Count) throw new RpcError(InvalidParams, "missing param " + what);
            return a[i];
        }
        static string Str(JsonArray a, int i, string what)
        {
            JsonNode n = Arg(a, i, what);
            if (n == null) return null;
            string s;
            return n is JsonValue v && v.TryGetValue(out s) ? s : n.ToJsonString();
        }
        static int Int(JsonArray a, int i, string what)
        {
            try { return (int)Num(Arg(a, i, what)); }
            catch (FormatException) { throw new RpcError(InvalidParams, "param " + what + " is not a number"); }
        }
        static bool Bool(JsonArray a, int i, string what)
        {
            JsonNode n = Arg(a, i, what);
            bool b;
            return n is JsonValue v && v.TryGetValue(out b) ? b : Str(a, i, what) == "true";
        }
    }
}
