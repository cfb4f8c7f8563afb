// Stand-in for the game's server side (not the real server): cid "appCid_Login", the server check and
// the sign-in methods the login page asks for before anyone is signed in.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class LoginService : CmdService
	{
		/// <summary>Error "EE" the client treats as "version update needed".</summary>
		public const int ErrVersionUpdate = 91;

		public LoginService(Server server) : base(server, "appCid_Login", 1)
		{
			On("appDirCmd_CheckServerInfo", 3, CheckServerInfo, direct: true);
			On("appDirCmd_LoginMethod", 4, LoginMethod, direct: true);
		}

		/// <summary>
		/// {check: client version, channel, lang} -> the game server URL, the notice URL (only when
		/// a notice is set) and the game/proxy list. A version below the forced one is refused.
		/// </summary>
		private JObject CheckServerInfo(Account account, JObject data)
		{
			string version = (string)Need(data, "check");
			if (ServerSettings.CompareVersions(version, Settings.ForceUpdateVersion) < 0)
				throw new BusinessError(ErrVersionUpdate);

			string notice = (string)Settings["notice"];
			return Ok(new JObject
			{
				["game_server"] = server.GameUrl,
				["notice_url"] = string.IsNullOrEmpty(notice) ? string.Empty : server.BaseUrl + "/lobby/notice.html",
				["server_list"] = new JObject { ["game"] = server.GameUrl, ["proxy"] = server.GameUrl },
			});
		}

		/// <summary>
		/// {channel} -> the sign-in methods (0 guest, 1 wechat, 2 facebook) for that channel, or the
		/// default list.
		/// </summary>
		private JObject LoginMethod(Account account, JObject data)
		{
			string channel = (string)Need(data, "channel");
			JObject byChannel = (JObject)Settings["login_methods"];
			JToken methods = byChannel[channel] ?? byChannel["default"];
			return Ok(methods.DeepClone());
		}
	}
}
