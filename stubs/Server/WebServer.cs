// Stand-in for the game's web API (the HTTP server the game's MiscDataStore, MiscData, UserDataFetcher and
// PurchaseManager call): sign-in by device id, lobby data, own and other users' data, ranks, events, shop,
// exchange, nickname, metrics and purchases (always unpaid), on 127.0.0.1. Data is seeded from data.json beside
// it; users live in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace DalrovanServer
{
    public class WebServer
    {
        readonly JsonObject data;
        readonly int gamePort;
        readonly Dictionary<string, JsonObject> usersByAid = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, JsonObject> usersByUid = new Dictionary<string, JsonObject>();
        HttpListener listener;
        int purchases;
        public int Port { get; private set; }

        public WebServer(int gamePort)
        {
            data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            this.gamePort = gamePort;
        }

        // port 0 takes a free one
        public void Start(int port)
        {
            for (int p = port == 0 ? 20000 + Random.Shared.Next(20000) : port; ; p++)
            {
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { listener.Start(); Port = p; break; }
                catch (HttpListenerException) { listener.Close(); if (port != 0) throw; }
            }
            Task.Run(Loop);
        }

        // the game part (GameHost): users by uid, the robot's user, a room's bet and entry, the unfinished hand of a user
        public JsonObject Verified(string uid, string skey) { lock (this) return usersByUid.TryGetValue(uid ?? "", out JsonObject u) && (string)u["skey"] == skey ? u : null; }
        public JsonObject User(string uid) { lock (this) return usersByUid[uid]; }
        public JsonObject Robot(string aid = "robot") { lock (this) return usersByUid[(string)Login(aid, "robot")["uid"]]; }
        public JsonNode Field(string field) => data["fields"][field ?? ""];
        public string Notice() => data["notice"].ToJsonString(new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        public int RoomBet(string room) => (int?)data["rooms"][room ?? ""]?["baseBet"] ?? 100;
        public int RoomEntry(string room) => (int?)data["rooms"][room ?? ""]?["entry"] ?? 0;
        public Func<string, string> Resume = uid => "";

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                int status = 200;
                JsonNode answer;
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    if (ctx.Request.Url.AbsolutePath.StartsWith("/face/")) { Reply(ctx, 200, "image/png", Face); continue; }
                    lock (this) answer = Handle(ctx.Request, body, ref status);
                }
                catch (Exception e) { Console.WriteLine(e); status = 500; answer = null; }
                Console.WriteLine($"web {ctx.Request.HttpMethod} {ctx.Request.RawUrl} -> {status}");
                Reply(ctx, status, "application/json", Encoding.UTF8.GetBytes(answer == null ? "" : answer.ToJsonString()));
            }
        }

        // every face is the same 1x1 picture
        static readonly byte[] Face = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        static void Reply(HttpListenerContext ctx, int status, string type, byte[] bytes)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.OutputStream.Write(bytes);
            ctx.Response.Close();
        }

        JsonNode Seed(string key) => data[key].DeepClone();

        JsonObject Signed(HttpListenerRequest req)
        {
            string cookie = req.Headers["Cookie"] ?? "";
            var kv = cookie.Split(';').Select(p => p.Trim().Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            return kv.TryGetValue("uid", out string uid) && kv.TryGetValue("skey", out string skey) && usersByUid.TryGetValue(uid, out JsonObject u) && (string)u["skey"] == skey ? u : null;
        }

        JsonNode Handle(HttpListenerRequest req, string body, ref int status)
        {
            string[] path = req.Url.AbsolutePath.Trim('/').Split('/');
            string route = req.HttpMethod + " /" + path[0] + (path.Length > 1 ? "/" + path[1] : "");
            JsonObject args = body.StartsWith("{") ? JsonNode.Parse(body).AsObject() : new JsonObject();
            if (route == "POST /user/login") return Login((string)args["aid"], (string)args["pid"]);
            if (route == "GET /user/data" && path.Length > 2)
            {
                if (!usersByUid.TryGetValue(path[2], out JsonObject other)) { status = 404; return null; }
                return new JsonObject { ["name"] = other["name"].DeepClone(), ["chips"] = other["chips"].DeepClone(), ["face"] = other["face"].DeepClone(), ["metrics"] = other["metrics"].DeepClone() };
            }
            if (route == "POST /user/upface") return new JsonObject { ["status"] = usersByUid.ContainsKey(path.Length > 2 ? path[2] : "") ? 0 : 1 };
            if (route == "POST /iap/ios") return new JsonObject { ["payres"] = new JsonObject { ["status"] = 1 } };
            if (route.StartsWith("GET /action/") && data["actions"][path[1]] != null) return Seed("actions")[path[1]];
            JsonObject user = Signed(req);
            if (user == null) { status = 401; return null; }
            switch (route)
            {
                case "GET /lobby":
                    return new JsonObject
                    {
                        ["lobby"] = Seed("lobby"), ["rooms"] = Seed("rooms"), ["fields"] = Seed("fields"),
                        ["servers"] = new JsonArray(new JsonObject { ["host"] = "127.0.0.1", ["port"] = gamePort }),
                        ["resume"] = new JsonObject { ["gameId"] = Resume((string)user["uid"]) },
                    };
                case "GET /user/self":
                    return Self(user);
                case "GET /rank":
                    JsonObject rank = new JsonObject();
                    foreach (var kv in data["rank"].AsObject())
                    {
                        Func<JsonObject, int> by = u => (int)(u[(string)kv.Value] ?? u["metrics"][(string)kv.Value]);	// chips or a metric
                        rank[kv.Key] = new JsonArray(usersByUid.Values.OrderByDescending(by).Select(u => (JsonNode)new JsonObject
                            { ["name"] = u["name"].DeepClone(), ["value"] = by(u).ToString(), ["face"] = u["face"].DeepClone() }).ToArray());
                    }
                    return rank;
                case "GET /events":
                    return new JsonObject { ["events"] = Seed("events") };
                case "GET /shop":
                    return new JsonObject { ["skus"] = Seed("skus"), ["exchange"] = Seed("exchange") };
                case "POST /shop/exchange":
                    JsonNode item = data["exchange"].AsArray().FirstOrDefault(x => (string)x["id"] == (string)args["id"]);
                    if (item == null || (int)user["chips"] < (int)item["price"]) return new JsonObject { ["status"] = 1 };
                    user["chips"] = (int)user["chips"] - (int)item["price"];
                    return new JsonObject { ["status"] = 0, ["chips"] = (int)user["chips"] };
                case "POST /user/setnick":
                    user["name"] = (string)args["newName"];
                    return new JsonObject { ["status"] = 0 };
                case "POST /user/updtmtrc":
                    return UpdateMetrics(user, args);
                case "GET /iap/newpurchase":
                    if (path.Length < 3 || !data["skus"].AsArray().Any(x => (string)x["id"] == path[2])) break;	// an unknown sku: 404
                    return new JsonObject { ["purchaseId"] = "P" + ++purchases };
            }
            status = 404;
            return null;
        }

        JsonObject Login(string aid, string pid)
        {
            if (string.IsNullOrEmpty(aid)) return new JsonObject();
            string key = (pid ?? "0") + ":" + aid;
            if (!usersByAid.TryGetValue(key, out JsonObject user))
            {
                user = Seed("newUser").AsObject();
                string uid = "u" + (usersByUid.Count + 1).ToString("D3");	// fixed width: no id contains another
                user["uid"] = uid;
                user["name"] = (string)user["name"] + uid.Substring(1);
                user["progress"] = new JsonObject();
                usersByAid[key] = usersByUid[uid] = user;
            }
            user["skey"] = Guid.NewGuid().ToString("N");
            return new JsonObject { ["uid"] = user["uid"].DeepClone(), ["skey"] = user["skey"].DeepClone() };
        }

        JsonObject Self(JsonObject user)
        {
            JsonArray tasks = new JsonArray();
            foreach (JsonNode t in data["tasks"].AsArray())
            {
                int done = (int?)user["progress"][(string)t["metric"]] ?? 0;
                if (done >= (int)t["maxComplete"]) continue;
                JsonObject task = t.DeepClone().AsObject();
                task.Remove("metric");
                task["curComplete"] = done;
                tasks.Add(task);
            }
            return new JsonObject
            {
                ["name"] = user["name"].DeepClone(), ["chips"] = user["chips"].DeepClone(), ["face"] = user["face"].DeepClone(),
                ["metrics"] = user["metrics"].DeepClone(), ["tasks"] = tasks, ["msgs"] = Seed("msgs"), ["annos"] = Seed("annos"),
            };
        }

        // each metric counts up; the answer is the status update of the tasks that follow it
        public JsonArray UpdateMetrics(JsonObject user, JsonObject args)
        {
            JsonObject changed = new JsonObject();
            foreach (var kv in args)
            {
                int v = ((int?)user["progress"][kv.Key] ?? 0) + (int)kv.Value;
                user["progress"][kv.Key] = v;
                foreach (JsonNode t in data["tasks"].AsArray().Where(t => (string)t["metric"] == kv.Key))
                {
                    int left = Math.Min(v, (int)t["maxComplete"]);
                    changed[(string)t["id"]] = new JsonObject { ["metricValue"] = left };
                    if (v == (int)t["maxComplete"]) user["chips"] = (int)user["chips"] + (int)t["reward"]["amount"];
                }
            }
            return new JsonArray(new JsonObject { ["type"] = 1, ["value"] = changed });
        }
    }
}
