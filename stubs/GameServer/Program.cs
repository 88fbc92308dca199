// Stand-in for the game's server: an HTTP listener on 127.0.0.1 that takes the client's POSTs to
// http://127.0.0.1:<port>/v1_0/<message name>, its GET /serviceCheck, and a few /admin/ calls for tests.
// Usage: dotnet run --project stubs/GameServer [-- --port N] [--state FILE] [--config FILE] [--review]
// (port: --port, else GAME_SERVER_PORT, else 8470; 0 picks a free one; the chosen port is printed).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public static class Program
	{
		const string Prefix = "/v1_0/";

		public static int Main(string[] args)
		{
			int port = 8470;
			var env = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (!string.IsNullOrEmpty(env) && !int.TryParse(env, out port)) return Usage("GAME_SERVER_PORT is not a number: " + env);
			string state = null, config = null;
			bool review = false;
			for (int i = 0; i < args.Length; i++)
			{
				string Next() { return i + 1 < args.Length ? args[++i] : null; }
				switch (args[i])
				{
					case "--port": if (!int.TryParse(Next(), out port)) return Usage("--port needs a number"); break;
					case "--state": state = Next(); break;
					case "--config": config = Next(); break;
					case "--review": review = true; break;
					default: return Usage("unknown argument " + args[i]);
				}
			}

			var listener = Listen(port, out port);
			var server = new Server { S = ServerState.Load(state), StatePath = state, ConfigPath = config ?? GameConfig.DefaultPath(),
				BaseUrl = "http://127.0.0.1:" + port + "/", ReviewServer = review };
			Console.WriteLine("GameServer listening on http://127.0.0.1:{0}{1} (port {0}), {2} request types, config {3}, state {4}",
				port, Prefix, server.RequestTypeCount, server.ConfigPath ?? "none ({})", state ?? "in memory");
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Save(server);
			Console.CancelKeyPress += (s, e) => { Save(server); };

			while (true)
			{
				var ctx = listener.GetContext();
				Task.Run(() => Serve(server, ctx));
			}
		}

		static int Usage(string error)
		{
			Console.Error.WriteLine("GameServer: " + error);
			Console.Error.WriteLine("usage: dotnet run --project stubs/GameServer -- [--port N] [--state FILE] [--config FILE] [--review]");
			return 2;
		}

		static void Save(Server server)
		{
			lock (server.S) { try { server.S.Save(server.StatePath); } catch (Exception) { } }
		}

		// Binds 127.0.0.1 only. Port 0: a free port from the system, tried again if another process takes it first.
		static HttpListener Listen(int wanted, out int port)
		{
			for (int attempt = 0; ; attempt++)
			{
				port = wanted;
				if (wanted == 0)
				{
					var probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
				}
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try { listener.Start(); return listener; }
				catch (HttpListenerException) when (wanted == 0 && attempt < 10) { listener.Close(); }
			}
		}

		static void Serve(Server server, HttpListenerContext ctx)
		{
			var req = ctx.Request;
			var path = req.Url.AbsolutePath;
			string line;
			try
			{
				if (path.EndsWith("/serviceCheck"))
				{
					Reply(ctx, 200, "text/plain", Encoding.UTF8.GetBytes("OK"));
					line = req.HttpMethod + " " + path + " OK";
				}
				else if (path.StartsWith(Prefix) && req.HttpMethod == "POST")
				{
					var body = ReadBody(req);
					var answer = server.Handle(path.Substring(Prefix.Length), body, out line);
					Reply(ctx, 200, "application/octet-stream", answer);
				}
				else if (path.StartsWith("/admin/"))
				{
					var (code, text) = Admin(server, path.Substring(7), req);
					Reply(ctx, code, "application/json", Encoding.UTF8.GetBytes(text));
					line = req.HttpMethod + " " + req.Url.PathAndQuery + " " + code;
				}
				else
				{
					Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
					line = req.HttpMethod + " " + path + " 404";
				}
			}
			catch (Exception ex)
			{
				line = req.HttpMethod + " " + path + " failed: " + ex.Message;
				try { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message)); } catch (Exception) { }
			}
			Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
		}

		static byte[] ReadBody(HttpListenerRequest req)
		{
			using var ms = new MemoryStream();
			Stream input = req.InputStream;
			if ((req.Headers["Content-Encoding"] ?? "").Contains("gzip")) input = new GZipStream(input, CompressionMode.Decompress);
			input.CopyTo(ms);
			return ms.ToArray();
		}

		// Answers larger than 1 KB go gzip-compressed when the client accepts it, as the client's reader expects.
		static void Reply(HttpListenerContext ctx, int status, string type, byte[] data)
		{
			var res = ctx.Response;
			res.StatusCode = status;
			res.ContentType = type;
			if (data.Length > 1024 && (ctx.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
			{
				using var ms = new MemoryStream();
				using (var gz = new GZipStream(ms, CompressionLevel.Fastest, true)) gz.Write(data, 0, data.Length);
				data = ms.ToArray();
				res.AddHeader("Content-Encoding", "gzip");
			}
			res.ContentLength64 = data.Length;
			res.OutputStream.Write(data, 0, data.Length);
			res.Close();
		}

		// Test hooks, outside the game's protocol: what a console or a payment callback would do on a real server.
		static (int, string) Admin(Server server, string what, HttpListenerRequest req)
		{
			var q = req.QueryString;
			int Int(string key, int def) { return int.TryParse(q[key], out var v) ? v : def; }
			lock (server.S)
			{
				var S = server.S;
				if (what == "state") return (200, S.ToJson());
				var user = q["userNo"] != null && S.Users.TryGetValue(q["userNo"], out var u) ? u : null;
				if (what == "notice")
				{
					var n = new Notice { Seq = S.NextNoticeSeq++, LinkUrl = q["linkUrl"] ?? "", BannerUrl = q["bannerUrl"] ?? "" };
					S.Notices.Add(n);
					S.Save(server.StatePath);
					return (200, "{\"noticeSeq\":" + n.Seq + "}");
				}
				if (user == null) return (404, "{\"error\":\"no user " + q["userNo"] + "\"}");
				var now = S.Now();
				if (what == "markPaid")
				{
					var p = Catalog.Find(q["productId"]);
					if (p == null) return (404, "{\"error\":\"no product " + q["productId"] + "\"}");
					var purchase = user.Purchases.LastOrDefault(x => x.ProductId == p.Id && x.ConfirmDate == 0 && !x.Paid);
					if (purchase == null)
						user.Purchases.Add(purchase = new Purchase { PaymentSeq = S.NextPaymentSeq++, ProductId = p.Id, ProductSeq = p.Seq, Date = now });
					purchase.Paid = true;
					S.Save(server.StatePath);
					return (200, "{\"paymentSeq\":" + purchase.PaymentSeq + "}");
				}
				if (what == "giftMail")
				{
					var type = (STAR_MailType)Int("mailType", (int)STAR_MailType.MAIL_TP_ADMIN_GIFT);
					var days = Int("days", 0);
					var mail = server.AddMail(user, type, q["from"] ?? "", q["desc"] ?? "", Int("itemId", 0), Int("freeCount", 0), Int("chargeCount", 0),
						days > 0 ? days * 86400000L : Server.MailLifeMs(type), q["keepInfinite"] == "1" || q["keepInfinite"] == "true", now);
					S.Save(server.StatePath);
					return (200, "{\"mailSeq\":" + mail.Seq + "}");
				}
			}
			return (404, "{\"error\":\"unknown admin call " + what + "\"}");
		}
	}
}
