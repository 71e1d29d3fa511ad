// Stands in for the game's online leaderboard server (which can't be had here).
// It speaks the protocol HighscoreTable uses: GET /games/leaderboard/{gameId} and
// POST /score/submit/{gameId} with a TripleDES-encrypted JSON score.
// A small console program listening on 127.0.0.1: dotnet run -- PORT SECRET
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LeaderboardServer {
	public class Server {
		const string LeaderboardPath = "/games/leaderboard/";
		const string SubmitPath = "/score/submit/";
		readonly byte[] key;
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, List<(string Nickname, int Score)>> scores = new Dictionary<string, List<(string, int)>>();

		public Server(int port, string secret) {
			key = Encoding.UTF8.GetBytes(secret);
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start() {
			listener.Start();
			Task.Run(Serve);
		}

		public void Stop() {
			listener.Close();
		}

		void Serve() {
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = listener.GetContext();
				} catch (Exception) {
					return;
				}
				Task.Run(() => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx) {
			string method = ctx.Request.HttpMethod;
			string path = ctx.Request.Url.AbsolutePath;
			int status;
			string body, note = null;
			try {
				if (method == "GET" && GameId(path, LeaderboardPath) is string game) {
					status = 200;
					body = Leaderboard(game);
				} else if (method == "POST" && GameId(path, SubmitPath) is string submitGame) {
					string form;
					using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
						form = reader.ReadToEnd();
					if (TrySubmit(submitGame, form, out string error, out note)) {
						status = 200;
						body = "OK";
					} else {
						status = 400;
						body = error;
						note = error;
					}
				} else {
					status = 404;
					body = "not found";
				}
			} catch (Exception e) {
				status = 500;
				body = note = e.Message;
			}
			Console.WriteLine(method + " " + path + " -> " + status + (note == null ? "" : " (" + note + ")"));
			try {
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			} catch (Exception) {
			}
		}

		static string GameId(string path, string prefix) {
			if (!path.StartsWith(prefix, StringComparison.Ordinal))
				return null;
			string id = path.Substring(prefix.Length);
			return id.Length == 0 || id.Contains('/') ? null : id;
		}

		string Leaderboard(string gameId) {
			lock (scores) {
				if (!scores.TryGetValue(gameId, out var list))
					return "";
				return string.Join(";", list.OrderByDescending(e => e.Score).Select(e => e.Nickname + "," + e.Score));
			}
		}

		bool TrySubmit(string gameId, string form, out string error, out string note) {
			note = null;
			var fields = new Dictionary<string, string>();
			foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				fields[name] = WebUtility.UrlDecode(eq < 0 ? "" : pair.Substring(eq + 1));
			}
			if (!fields.TryGetValue("score", out string scoreField) || !fields.TryGetValue("iv", out string ivField)) {
				error = "missing score or iv";
				return false;
			}
			byte[] cipher, iv;
			try {
				cipher = Convert.FromBase64String(scoreField);
				iv = Convert.FromBase64String(ivField);
			} catch (FormatException) {
				error = "bad base64";
				return false;
			}
			string json;
			try {
				using (var tdes = TripleDES.Create()) {
					tdes.Key = key;
					tdes.IV = iv;
					using (var decryptor = tdes.CreateDecryptor())
						json = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
				}
			} catch (Exception) {
				error = "decrypt failed";
				return false;
			}
			string nickname;
			int score;
			try {
				using (var doc = JsonDocument.Parse(json)) {
					var root = doc.RootElement;
					if (root.ValueKind != JsonValueKind.Object
						|| !root.TryGetProperty("nickname", out var nickElement) || nickElement.ValueKind != JsonValueKind.String
						|| !root.TryGetProperty("score", out var scoreElement) || scoreElement.ValueKind != JsonValueKind.Number
						|| !scoreElement.TryGetInt32(out score)) {
						error = "bad score json";
						return false;
					}
					nickname = nickElement.GetString();
				}
			} catch (JsonException) {
				error = "bad json";
				return false;
			}
			lock (scores) {
				if (!scores.TryGetValue(gameId, out var list))
					scores[gameId] = list = new List<(string, int)>();
				list.Add((nickname, score));
			}
			error = null;
			note = nickname + " " + score;
			return true;
		}
	}

	public static class Program {
		public static int Main(string[] args) {
			if (args.Length < 2 || !int.TryParse(args[0], out int port)) {
				Console.Error.WriteLine("usage: LeaderboardServer PORT SECRET");
				return 1;
			}
			var server = new Server(port, args[1]);
			server.Start();
			Console.WriteLine("leaderboard stand-in on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
