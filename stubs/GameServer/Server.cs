// Stand-in for the game's server side (not the real server): one HttpListener on 127.0.0.1 that serves
// the lobby config and NG-word file (/lobby/), the bundles (/bundles/, through BundleHost), the
// account, command and pay services (/game/ark/...), the web pages of news and ranks (/game/web/) and
// the sign-in stand-in (/signin/).
// State is in memory, and in a file when one is given.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Server
	{
		public int Port { get; private set; }

		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		public string GameUrl { get { return BaseUrl + "/game"; } }

		public readonly ServerSettings Settings;

		public readonly GameState State = new GameState();

		public SignInStandIn SignIn { get; private set; }

		private HttpListener listener;
		private string stateFile;
		private LobbyHost lobbyHost;
		private ArkEndpoint ark;

		public Server(ServerSettings settings = null)
		{
			Settings = settings ?? ServerSettings.Load();
		}

		/// <summary>
		/// Listens on http://127.0.0.1:port/; port 0 picks a free port. With a state file, the
		/// accounts are read from it and written back after every command.
		/// </summary>
		public void Start(int port = 0, string stateFile = null)
		{
			this.stateFile = stateFile;
			if (stateFile != null && File.Exists(stateFile))
				State.Load(stateFile);
			lobbyHost = new LobbyHost(this);
			SignIn = new SignInStandIn(this);
			ark = new ArkEndpoint(this);

			for (int attempt = 0; ; attempt++)
			{
				Port = port != 0 ? port : FreePort();
				listener = new HttpListener();
				listener.Prefixes.Add(BaseUrl + "/");
				try
				{
					listener.Start();
					break;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (port != 0 || attempt >= 5)
						throw;
				}
			}

			Task.Run(AcceptLoop);
			Console.WriteLine("[GameServer] listening on " + BaseUrl);
		}

		public void Stop()
		{
			if (listener == null)
				return;
			listener.Close();
			listener = null;
		}

		/// <summary>
		/// For tests only: the pay service never marks an order paid by itself.
		/// </summary>
		public bool MarkOrderPaid(string orderId)
		{
			return ark.Store.MarkOrderPaid(orderId);
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private async Task AcceptLoop()
		{
			HttpListener current = listener;
			while (current != null && current.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await current.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(ctx));
			}
		}

		private void Serve(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			try
			{
				if (path.StartsWith("/bundles/"))
				{
					if (!BundleHost.Handle(ctx, Uri.UnescapeDataString(path.Substring("/bundles/".Length))))
						Reply(ctx, 404, "text/plain", "not found");
				}
				else if (path.StartsWith("/lobby/"))
				{
					lobbyHost.Handle(ctx, path.Substring("/lobby/".Length));
				}
				else if (path.StartsWith("/signin/"))
				{
					SignIn.Handle(ctx, path.Substring("/signin/".Length));
				}
				else if (path.StartsWith("/game/pay/"))
				{
					ark.Store.PayPage(ctx, path.Substring("/game/pay/".Length));
				}
				else if (path.StartsWith("/game/web/"))
				{
					WebPages.Handle(this, ctx, path.Substring("/game/web/".Length));
				}
				else if (path.StartsWith("/game/ark/") && ctx.Request.HttpMethod == "POST")
				{
					JObject body;
					using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
						body = JObject.Parse(reader.ReadToEnd());
					JObject reply = ark.Handle(path.Substring("/game/ark/".Length), body);
					if (stateFile != null)
						lock (State)
							State.Save(stateFile);
					if (reply == null)
						Reply(ctx, 404, "text/plain", "not found");
					else
						Reply(ctx, 200, "application/json", reply.ToString(Formatting.None));
				}
				else
				{
					Reply(ctx, 404, "text/plain", "not found");
				}
			}
			catch (JsonException e)
			{
				Reply(ctx, 400, "text/plain", e.Message);
			}
			catch (Exception e)
			{
				Console.WriteLine("[GameServer] " + path + ": " + e);
				Reply(ctx, 500, "text/plain", "server error");
			}
		}

		public static void Reply(HttpListenerContext ctx, int code, string contentType, string text)
		{
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				ctx.Response.StatusCode = code;
				ctx.Response.ContentType = contentType + "; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		/// <summary>
		/// dotnet run --project stubs/GameServer [-- --port N] [--state FILE]; else GAME_SERVER_PORT,
		/// else 5055.
		/// </summary>
		public static void Main(string[] args)
		{
			int port = 5055;
			string env = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (!string.IsNullOrEmpty(env))
				port = int.Parse(env);
			string state = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
				if (args[i] == "--state")
					state = args[i + 1];
			}

			var server = new Server();
			server.Start(port, state);

			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
			server.Stop();
		}
	}
}
