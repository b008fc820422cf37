// Stand-in for the game's server (not part of this project): HTTP on 127.0.0.1, stock/score/counter rows, config files, time and RSS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using AvoEx;

namespace GameServerStandIn
{
	public static class GameServer
	{
		const string TimeFormat = "yyyy/MM/dd HH:mm:ss";
		static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly object Gate = new object();
		static HttpListener listener;
		static string dir;
		static int port;
		static JsonObject rows; // {"stock":{table:{open_key:row}}, "score":{category:{openkey:row}}, "counter":{name:value}}

		static string Salt { get { return Environment.GetEnvironmentVariable("GAME_SERVER_SALT") ?? "local-dev-salt"; } }

		public static void Start(int port, string dataDir)
		{
			Stop();
			GameServer.port = port;
			dir = dataDir;
			Directory.CreateDirectory(Path.Combine(dir, "config"));
			var file = Path.Combine(dir, "server-rows.json");
			rows = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
			foreach (var name in new[] { "Deploy.json", "Playable.json", "Discount.json", "rss.xml" })
				ReadConfig(name);
			var l = new HttpListener();
			l.Prefixes.Add("http://127.0.0.1:" + port + "/");
			l.Start();
			listener = l;
			new Thread(() => Loop(l)) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public static void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		static void Loop(HttpListener l)
		{
			while (l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); } catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		static void Handle(HttpListenerContext ctx)
		{
			var path = ctx.Request.Url.AbsolutePath.Trim('/');
			try
			{
				if (path == "time")
				{
					var now = DateTime.UtcNow;
					var body = new JsonObject { ["now"] = now.ToString(TimeFormat, CultureInfo.InvariantCulture), ["unix"] = new DateTimeOffset(now).ToUnixTimeSeconds() };
					Write(ctx, 200, "application/json", body.ToJsonString());
					return;
				}
				if (path == "rss")
				{
					lock (Gate) Write(ctx, 200, "application/rss+xml", ReadConfig("rss.xml"));
					return;
				}
				var req = ReadRequest(ctx.Request);
				string data;
				lock (Gate) data = Answer(path.Split('/'), req);
				Reply(ctx, 200, "ok", data);
			}
			catch (KeyNotFoundException e) { Reply(ctx, 404, e.Message, ""); }
			catch (Exception e) { Reply(ctx, 400, e.Message, ""); }
		}

		// The one form field's value (name = request signature, not checked) or a raw JSON body.
		static JsonNode ReadRequest(HttpListenerRequest r)
		{
			string text;
			using (var sr = new StreamReader(r.InputStream, Encoding.UTF8)) text = sr.ReadToEnd().Trim();
			if (text.Length == 0) return new JsonObject();
			if (!text.StartsWith("{") && !text.StartsWith("["))
			{
				var field = text.Split('&')[0];
				var eq = field.IndexOf('=');
				text = WebUtility.UrlDecode(eq < 0 ? field : field.Substring(eq + 1));
			}
			return JsonNode.Parse(text) ?? new JsonObject();
		}

		static void Reply(HttpListenerContext ctx, int status, string msg, string data)
		{
			var md5 = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(data + ":" + Salt)));
			var body = new JsonObject { ["data"] = data, ["code"] = status.ToString(), ["msg"] = msg, ["digest"] = md5 };
			Write(ctx, status, "application/json", body.ToJsonString(JsonOut));
		}

		static void Write(HttpListenerContext ctx, int status, string type, string text)
		{
			var bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type + "; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		static string Answer(string[] seg, JsonNode req)
		{
			string a = seg[0], b = seg.Length > 1 ? seg[1] : "";
			if (a == "stock" && b == "post") return StockPost(req.AsObject());
			if (a == "stock" && b == "get") return StockGet(req.AsObject());
			if (a == "score" && (b == "post" || b == "update")) return ScorePut(req.AsObject());
			if (a == "score" && b == "sum") return ScoreSum(req.AsObject());
			if (a == "score" && (b == "self" || b == "high" || b == "recent" || b == "rand" || b == "range")) return ScoreQuery(b, req.AsObject());
			if (a == "counter" && b == "increment") return CounterIncrement(req.AsObject());
			if (a == "counter" && b == "get") return CounterGet(req.AsObject());
			if (a == "home" && b == "config" && seg.Length == 5) return Config(seg[4]);
			if (a == "home" && b == "mogera" && seg.Length == 4)
			{
				var file = Path.Combine(dir, "config", "mogera", seg[2] + ".txt");
				if (File.Exists(file)) return File.ReadAllText(file);
			}
			throw new KeyNotFoundException("not found: " + string.Join("/", seg));
		}

		// --- stock: rows by table and open_key, kept as sent

		static string StockPost(JsonObject req)
		{
			foreach (var t in req)
			{
				var table = Part("stock", t.Key);
				foreach (var m in t.Value.AsObject())
				{
					foreach (var row in m.Value.AsArray())
					{
						var key = Str(row["open_key"]) ?? throw new ArgumentException("open_key missing");
						if (m.Key == "put")
						{
							var r = row.DeepClone().AsObject();
							if (r["updated"] == null) r["updated"] = Now();
							table.Remove(key);
							table[key] = r;
						}
						else if (m.Key == "del")
							table.Remove(key);
					}
				}
			}
			Save();
			return "ok";
		}

		static string StockGet(JsonObject req)
		{
			var res = new JsonObject();
			foreach (var t in req)
			{
				var table = Part("stock", t.Key);
				var list = new JsonArray();
				foreach (var row in t.Value.AsArray())
				{
					var found = table[Str(row["open_key"]) ?? ""];
					if (found != null) list.Add(found.DeepClone());
				}
				res[t.Key] = list;
			}
			return res.ToJsonString(JsonOut);
		}

		// --- score: rows by category and openkey

		static string ScorePut(JsonObject req)
		{
			foreach (var c in req)
			{
				var cat = Part("score", c.Key);
				foreach (var m in c.Value.AsObject())
				{
					if (m.Key != "put") continue;
					foreach (var row in m.Value.AsArray())
					{
						var key = Str(row["openkey"]) ?? Guid.NewGuid().ToString("N");
						cat.Remove(key);
						cat[key] = new JsonObject
						{
							["openkey"] = key, ["category"] = c.Key, ["poster"] = Str(row["poster"]), ["score"] = Num(row["score"]),
							["search"] = Str(row["search"]), ["detail"] = Str(row["body"]), ["updated"] = Now(),
						};
					}
				}
			}
			Save();
			return "ok";
		}

		static List<JsonObject> ScoreRows(JsonObject req)
		{
			return Part("score", Str(req["category"]) ?? "").Select(kv => kv.Value.AsObject()).ToList();
		}

		static string ScoreQuery(string kind, JsonObject req)
		{
			IEnumerable<JsonObject> list = ScoreRows(req);
			switch (kind)
			{
				case "self":
					var poster = Str(req["poster"]);
					list = list.Where(r => Str(r["poster"]) == poster).Reverse().OrderByDescending(r => Str(r["updated"]), StringComparer.Ordinal);
					break;
				case "high": list = list.OrderByDescending(r => Num(r["score"])); break;
				case "recent": list = list.Reverse().OrderByDescending(r => Str(r["updated"]), StringComparer.Ordinal); break;
				case "rand": list = list.OrderBy(r => Random.Shared.Next()); break;
				case "range":
					double min = Num(req["valmin"]), max = Num(req["valmax"]);
					list = list.Where(r => Num(r["score"]) >= min && Num(r["score"]) <= max).OrderByDescending(r => Num(r["score"]));
					break;
			}
			var matched = list.ToList();
			var limit = new[] { (int)Num(req["max"]), (int)Num(req["num"]) }.Where(n => n > 0).DefaultIfEmpty(int.MaxValue).Min();
			var data = new JsonArray(matched.Take(limit).Select(r => r.DeepClone()).ToArray());
			return new JsonObject { ["max"] = matched.Count, ["num"] = data.Count, ["data"] = data }.ToJsonString(JsonOut);
		}

		static string ScoreSum(JsonObject req)
		{
			var poster = Str(req["poster"]);
			return ScoreRows(req).Where(r => Str(r["poster"]) == poster).Sum(r => Num(r["score"])).ToString("R", CultureInfo.InvariantCulture);
		}

		// --- counters

		static string CounterIncrement(JsonObject req)
		{
			var counters = Part("counter", null);
			foreach (var kv in req)
			{
				var by = string.IsNullOrEmpty(Str(kv.Value)) ? 1 : Num(kv.Value);
				counters[kv.Key] = Num(counters[kv.Key]) + by;
			}
			Save();
			return "ok";
		}

		static string CounterGet(JsonObject req)
		{
			var counters = Part("counter", null);
			var res = new JsonObject();
			foreach (var kv in req)
				res[kv.Key] = Num(counters[kv.Key]).ToString("R", CultureInfo.InvariantCulture);
			return res.ToJsonString(JsonOut);
		}

		// --- config files in dataDir/config, written with defaults when missing

		static string Config(string category)
		{
			switch (category)
			{
				case "Deploy": return AesEncryptor.EncryptString(ReadConfig("Deploy.json"));
				case "Playable": return ReadConfig("Playable.json");
				case "Discount": return ReadConfig("Discount.json");
			}
			throw new KeyNotFoundException("no config " + category);
		}

		static string ReadConfig(string name)
		{
			var file = Path.Combine(dir, "config", name);
			if (!File.Exists(file)) File.WriteAllText(file, DefaultConfig(name));
			return File.ReadAllText(file);
		}

		static string DefaultConfig(string name)
		{
			var now = DateTime.UtcNow;
			switch (name)
			{
				case "Playable.json":
					return new JsonObject
					{
						["from"] = now.AddDays(-1).ToString(TimeFormat, CultureInfo.InvariantCulture),
						["to"] = now.AddDays(365).ToString(TimeFormat, CultureInfo.InvariantCulture),
						["enable"] = 1, ["maintenance"] = 0,
					}.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
				case "Discount.json":
					return "[]";
				case "rss.xml":
					var items = new StringBuilder();
					for (int i = 1; i <= 3; i++)
						items.Append("    <item>\n      <title>Local news " + i + "</title>\n      <link>http://127.0.0.1:" + port + "/news/" + i + "</link>\n      <pubDate>"
							+ now.AddDays(i - 3).ToString("r", CultureInfo.InvariantCulture) + "</pubDate>\n    </item>\n");
					return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<rss version=\"2.0\">\n  <channel>\n    <title>Local news</title>\n    <link>http://127.0.0.1:"
						+ port + "/rss/</link>\n    <description>News of the local game server</description>\n" + items + "  </channel>\n</rss>\n";
				default: // Deploy.json: DeployVariables' defaults
					return @"{
  ""MasterVersion"": 1000000, ""LangVersion"": 1000000, ""AudioVersion"": 1000000, ""TextureVersion"": 1000000, ""PrefabVersion"": 1000000,
  ""BannedList"": [], ""AdminList"": [],
  ""ScoreKey"": ""Score-v1.0.0"", ""VersusScoreKey"": ""Score-v1.0.0-Versus"",
  ""Enable"": true, ""PurchaseEnable"": true, ""VersusEnable"": true, ""URLVersusDisableAbout"": """",
  ""StockServerStock"": ""b2rpg2-stock"", ""StockServerScore"": ""b2rpg2-score"", ""StockServerCounter"": ""b2rpg2-counter"", ""StockServerLog"": ""b2rpg2-log"",
  ""ScoreTableCategoryForPayment"": ""payment"", ""ScoreTableCategoryForSale"": ""sale"",
  ""DataMoveDelaySec"": 7200,
  ""SaveWebTestSpanStart"": """", ""SaveWebTestSpanEnd"": """",
  ""PlayableStart"": ""2000/1/1 00:00:00"", ""PlayableEnd"": ""2100/1/1 00:00:00"",
  ""MaintenanceStart"": ""2000/1/1 00:00:00"", ""MaintenanceEnd"": ""2000/1/1 00:00:00"",
  ""RankingStart"": ""2000/1/1 00:00:00"", ""RankingEnd"": ""2100/1/1 00:00:00"",
  ""VersusStart"": ""2000/1/1 00:00:00"", ""VersusEnd"": ""2100/1/1 00:00:00"",
  ""EnableLengthForPayGPA"": 32, ""EnableLengthForPayIOS"": 32
}
";
			}
		}

		// --- helpers

		static JsonObject Part(string kind, string name)
		{
			if (!(rows[kind] is JsonObject part)) rows[kind] = part = new JsonObject();
			if (name == null) return part;
			if (!(part[name] is JsonObject sub)) part[name] = sub = new JsonObject();
			return sub;
		}

		static void Save()
		{
			var file = Path.Combine(dir, "server-rows.json");
			File.WriteAllText(file + ".tmp", rows.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
			File.Move(file + ".tmp", file, true);
		}

		static string Now() { return DateTime.UtcNow.ToString(TimeFormat, CultureInfo.InvariantCulture); }

		static string Str(JsonNode n)
		{
			if (n == null) return null;
			if (n is JsonValue v && v.TryGetValue(out string s)) return s;
			return n.ToJsonString(JsonOut);
		}

		static double Num(JsonNode n)
		{
			if (n == null) return 0;
			if (n is JsonValue v && v.TryGetValue(out double d)) return d;
			double.TryParse(Str(n), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
			return d;
		}
	}
}
