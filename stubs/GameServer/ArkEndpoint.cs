// Stand-in for the game's server side (not the real server): the account (sign-in) service and the
// command entry point that the client's Ark.LandeTo talks to (POST {gameUrl}/ark/getKey, login,
// oldPlayerLogin, bind, cmd). Replies are {"status":"<ResultStatus name>","data":{...}}.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class ArkEndpoint
	{
		private readonly Server server;
		/// <summary>The services of each cid; a cid's commands may be split over several services.</summary>
		private readonly Dictionary<string, List<CmdService>> services = new Dictionary<string, List<CmdService>>();

		public readonly StoreService Store;

		public ArkEndpoint(Server server)
		{
			this.server = server;
			Store = new StoreService(server);
			Add(new LoginService(server));
			Add(new PlayerService(server));
			Add(new WeChatBindService(server));
			Add(new BackendLogService(server));
			Add(new AchievementService(server));
			Add(new GhostCarService(server));
			Add(new ResultService(server));
			Add(new MailService(server));
			Add(new BulletinService(server));
			Add(new RankService(server));
			Add(new TeamService(server));
			Add(new ItemStoreService(server));
			Add(new ConsumeItemService(server));
			Add(new BannerService(server));
			Add(new InventoryService(server));
			Add(new CarService(server));
			Add(new GashaponService(server));
			Add(new PlayerGarageService(server));
			Add(Store);
		}

		private void Add(CmdService service)
		{
			List<CmdService> list;
			if (!services.TryGetValue(service.Cid, out list))
				services[service.Cid] = list = new List<CmdService>();
			list.Add(service);
		}

		/// <summary>
		/// Null for an unknown path (HTTP 404).
		/// </summary>
		public JObject Handle(string action, JObject body)
		{
			lock (server.State)
			{
				switch (action)
				{
					case "getKey":
						return Reply("Success", new JObject { ["key"] = GameState.RandomHex(32) });
					case "login":
						return Login(body);
					case "oldPlayerLogin":
						return OldPlayerLogin(body);
					case "bind":
						return Bind(body);
					case "cmd":
						return Cmd(body);
					default:
						return null;
				}
			}
		}

		private static JObject Reply(string status, JToken data)
		{
			return new JObject { ["status"] = status, ["data"] = data ?? new JObject() };
		}

		/// <summary>
		/// Guest/device sign-in: finds the account of the device id or creates it; a new token each
		/// time. An outside sign-in (from_type wechat or facebook, with the token its app gave) finds
		/// or creates the account of that user instead.
		/// </summary>
		private JObject Login(JObject body)
		{
			string deviceId = (string)body["device_id"];
			string fromType = (string)body["from_type"], fromId = (string)body["from_id"];
			if (string.IsNullOrEmpty(deviceId))
				return Reply("InvalidToken", null);
			bool outside = fromType == "wechat" || fromType == "facebook";
			if (outside && !server.SignIn.Owns(fromType, fromId, (string)body["from_token"]))
				return Reply("InvalidToken", null);

			Account account = outside ? server.State.ByFrom(fromType, fromId) : server.State.ByDevice(deviceId);
			bool isNew = account == null;
			if (isNew)
				account = server.State.Create(outside ? null : deviceId, (int?)body["login_type"] ?? 0, fromType, fromId, server.Settings);
			return SignedIn(account, isNew);
		}

		/// <summary>
		/// Binds the signed-in account to an outside sign-in user that no other account has.
		/// </summary>
		private JObject Bind(JObject body)
		{
			Account account = server.State.BySession((string)body["ark_id"], (string)body["ark_token"]);
			string fromType = (string)body["from_type"], fromId = (string)body["from_id"];
			if (account == null || !server.SignIn.Owns(fromType, fromId, (string)body["from_token"]))
				return Reply("InvalidToken", null);
			Account bound = server.State.ByFrom(fromType, fromId);
			if (bound != null && bound != account)
				return Reply("ThirdPartyError", null);
			account.FromType = fromType;
			account.FromId = fromId;
			return Reply("Success", null);
		}

		/// <summary>
		/// Sign-in again with the stored ids; the auto id must belong to the same account.
		/// </summary>
		private JObject OldPlayerLogin(JObject body)
		{
			Account account = server.State.ByArkId((string)body["ark_id"]);
			if (account == null || account.AutoId != (string)body["auto_id"])
				return Reply("InvalidToken", null);
			return SignedIn(account, false);
		}

		private JObject SignedIn(Account account, bool isNew)
		{
			account.Token = GameState.NewToken();
			account.LastLoginTime = GameState.UnixNow;
			return Reply("Success", new JObject
			{
				["ark_id"] = account.ArkId,
				["ark_token"] = account.Token,
				["auto_id"] = account.AutoId,
				["is_new_player"] = isNew,
			});
		}

		private JObject Cmd(JObject body)
		{
			string cid = (string)body["ark_type"];
			string cmd = (string)body["cmd"];
			bool direct = (bool?)body["direct"] ?? false;
			JObject data = body["data"] as JObject ?? new JObject();

			// Only the appDirCmd_* commands may come without a signed-in session.
			Account account = server.State.BySession((string)body["ark_id"], (string)body["ark_token"]);
			CmdService service = null;
			List<CmdService> list;
			if (services.TryGetValue(cid ?? string.Empty, out list))
				service = list.Find(s => s.Knows(cmd)) ?? list[0];
			if (account == null && !(direct && service != null && service.IsDirect(cmd)))
				return Reply("InvalidToken", null);

			if (service == null)
			{
				Console.WriteLine("[GameServer] unknown cid " + cid + " (cmd " + cmd + ")");
				return Reply("Ok", CmdService.UnknownCmd(0));
			}

			string requestId = (string)data["request_id"];
			JObject reply;
			if (account != null && requestId != null && account.Replies.TryGetValue(requestId, out reply))
				return Reply("Ok", reply);

			reply = service.Handle(account, cmd, data);
			if (account != null && requestId != null)
				account.Replies[requestId] = reply;
			return Reply("Ok", reply);
		}
	}
}
