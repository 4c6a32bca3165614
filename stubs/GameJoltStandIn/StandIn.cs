// Stand-in for the Game Jolt game API server, which is not rebuilt: a plain HttpListener on
// 127.0.0.1 that answers the calls the library and the game make, from seed.json (one game id and
// key, users with tokens, trophies). It checks game_id, the signature and the user's token, keeps
// achievements, open sessions and added scores in memory, and prints each as it arrives.
// Run: dotnet run --project stubs/GameJoltStandIn -- PORT
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameJoltStandIn
{
	public record SeedUser(string id, string username, string display_name, string token);
	public record SeedTrophy(string id, string title, string description, string difficulty, string image_url);
	public record Seed(string game_id, string key, List<SeedUser> users, List<SeedTrophy> trophies);

	public class StandIn
	{
		public readonly Seed Data;
		/// <summary>"username/trophy_id" of every achieved trophy.</summary>
		public readonly ConcurrentDictionary<string, bool> Achieved = new ConcurrentDictionary<string, bool>();
		/// <summary>Open sessions: username to status.</summary>
		public readonly ConcurrentDictionary<string, string> Sessions = new ConcurrentDictionary<string, string>();
		/// <summary>Added scores: username, score text, sort value.</summary>
		public readonly ConcurrentQueue<(string user, string score, string sort)> Scores = new ConcurrentQueue<(string, string, string)>();

		HttpListener _listener = new HttpListener();

		public StandIn(string seedPath)
		{
			Data = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath));
		}

		public static void Main(string[] args)
		{
			var standIn = new StandIn(Path.Combine(AppContext.BaseDirectory, "seed.json"));
			standIn.Start(int.Parse(args[0]));
			Console.WriteLine("Game Jolt stand-in on http://127.0.0.1:" + args[0] + "/api/game/v1/");
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start(int port)
		{
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			new Thread(() =>
			{
				while (_listener.IsListening)
				{
					var ctx = _listener.GetContext();
					var bytes = Encoding.UTF8.GetBytes(Answer(ctx.Request));
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
					ctx.Response.Close();
				}
			}) { IsBackground = true }.Start();
		}

		string Answer(HttpListenerRequest req)
		{
			var q = req.QueryString;
			string path = req.Url.AbsolutePath;
			string call = path.Substring(path.IndexOf("/v1/") + 4).Trim('/');
			string error = Check(req);
			string user = q["username"];
			if (error == null)
			{
				switch (call)
				{
					case "users/auth":
						return "SUCCESS";
					case "users":
						var ids = (q["user_id"] ?? "").Split(',');
						var users = Data.users.Where(u => q["user_id"] != null ? ids.Contains(u.id) : u.username == user).ToList();
						if (users.Count > 0)
							return Json(new { success = "true", users = users.Select(u => new { u.id, u.username, u.display_name }) });
						error = "No such user.";
						break;
					case "trophies":
						var tids = (q["trophy_id"] ?? "").Split(',');
						var trophies = Data.trophies
							.Select(t => new { t.id, t.title, t.description, t.difficulty, t.image_url, achieved = Achieved.ContainsKey(user + "/" + t.id) ? "true" : "false" })
							.Where(t => (q["trophy_id"] == null || tids.Contains(t.id)) && (q["achieved"] == null || q["achieved"] == t.achieved));
						return Json(new { success = "true", trophies });
					case "trophies/add-achieved":
						if (!Data.trophies.Any(t => t.id == q["trophy_id"]))
						{
							error = "No such trophy.";
							break;
						}
						Achieved[user + "/" + q["trophy_id"]] = true;
						Console.WriteLine(user + " achieved trophy " + q["trophy_id"]);
						return "SUCCESS";
					case "sessions/open":
						Sessions[user] = "active";
						Console.WriteLine(user + " opened a session");
						return "SUCCESS";
					case "sessions/ping":
						if (!Sessions.ContainsKey(user))
						{
							error = "No open session.";
							break;
						}
						Sessions[user] = q["status"] ?? "active";
						Console.WriteLine(user + " pinged, " + Sessions[user]);
						return "SUCCESS";
					case "sessions/close":
						if (!Sessions.TryRemove(user, out _))
						{
							error = "No open session.";
							break;
						}
						Console.WriteLine(user + " closed the session");
						return "SUCCESS";
					case "scores/add":
						Scores.Enqueue((user, q["score"], q["sort"]));
						Console.WriteLine(user + " scored " + q["score"] + " (sort " + q["sort"] + ")");
						return "SUCCESS";
					default:
						error = "Unknown call.";
						break;
				}
			}
			Console.WriteLine(call + " refused: " + error);
			return q["format"] == "json" ? Json(new { success = "false", message = error }) : "FAILURE\n" + error;
		}

		/// <summary>
		/// Returns why the request is refused, or null: the game id, the signature (MD5 of the URL
		/// as the client built it up to "&amp;signature=", plus the game key) and a sent token.
		/// </summary>
		string Check(HttpListenerRequest req)
		{
			var q = req.QueryString;
			if (q["game_id"] != Data.game_id)
				return "Unknown game.";
			int i = req.RawUrl.IndexOf("&signature=");
			if (i < 0)
				return "No signature.";
			string signed = "http://" + req.UserHostName + Uri.UnescapeDataString(req.RawUrl.Substring(0, i));
			string md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signed + Data.key))).ToLower();
			if (md5 != req.RawUrl.Substring(i + "&signature=".Length))
				return "Bad signature.";
			if (q["user_token"] != null && !Data.users.Any(u => u.username == q["username"] && u.token == q["user_token"]))
				return "Bad username or token.";
			return null;
		}

		static string Json(object response)
		{
			return JsonSerializer.Serialize(new { response });
		}
	}
}
