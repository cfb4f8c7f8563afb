// Stand-in for the game's server side (not the real server): cid "appCid_BackendLog", the login and
// event logs the client uploads; they are kept on the account.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class BackendLogService : CmdService
	{
		public BackendLogService(Server server) : base(server, "appCid_BackendLog", 3)
		{
			On("appCmd_LoginLog", 1, LoginLog);
			On("appCmd_SaveLog", 3, SaveLog);
		}

		/// <summary>
		/// {log_data{app_version, app_channel, ...}}
		/// </summary>
		private JObject LoginLog(Account account, JObject data)
		{
			account.Logs.Add(new JObject { ["log_name"] = "LoginLog", ["log_data"] = Need(data, "log_data").DeepClone(), ["time"] = GameState.UnixNow });
			return Ok();
		}

		/// <summary>
		/// {log_name: UserInfo | SessionLength | GameConsumeFailed, log_data{...}}
		/// </summary>
		private JObject SaveLog(Account account, JObject data)
		{
			account.Logs.Add(new JObject { ["log_name"] = (string)Need(data, "log_name"), ["log_data"] = Need(data, "log_data").DeepClone(), ["time"] = GameState.UnixNow });
			return Ok();
		}
	}
}
