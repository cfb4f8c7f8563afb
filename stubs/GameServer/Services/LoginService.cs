// Stand-in for the game's server side (not the real server): cid "appCid_Login", the server check and
// the sign-in methods the login page asks for before anyone is signed in, and the arcade sign-in by QR code.
using System.Linq;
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
			On("appCmd_GetQRcode", 6, GetQRcode);
			On("appCmd_GameLoginRequest", 7, GameLoginRequest);
		}

		/// <summary>A scanned code that no arcade cabinet shows (the client's LocalMsg 303).</summary>
		public const int ErrUnknownQRCode = 21;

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

		/// <summary>
		/// {} -> a new code of this player for a cabinet to scan, kept with its expiry, and its lifetime in seconds.
		/// </summary>
		private JObject GetQRcode(Account account, JObject data)
		{
			int seconds = (int)Settings["arcade"]["qrcode_expired_seconds"];
			account.QRCode = GameState.RandomHex(16);
			account.QRCodeExpire = GameState.UnixNow + seconds;
			return Ok(new JObject { ["qrcode"] = account.QRCode, ["expired_seconds"] = seconds });
		}

		/// <summary>
		/// {qrcode: the code a cabinet shows} -> signs the player into that cabinet (kept as the player's
		/// arcade) and answers the cabinet's and the player's ark ids and the cabinet's Wi-Fi.
		/// </summary>
		private JObject GameLoginRequest(Account account, JObject data)
		{
			string qrcode = (string)Need(data, "qrcode");
			JToken cabinet = ((JArray)Settings["arcade"]["cabinets"]).FirstOrDefault(c => (string)c["qrcode"] == qrcode);
			if (cabinet == null)
				throw new BusinessError(ErrUnknownQRCode);
			account.ArcadeDeviceArkId = (string)cabinet["device_ark_id"];
			account.ArcadeLoginTime = GameState.UnixNow;
			return Ok(new JObject
			{
				["device_ark_id"] = account.ArcadeDeviceArkId,
				["player_ark_id"] = account.ArkId,
				["wifi_ssid"] = cabinet["wifi_ssid"],
				["wifi_password"] = cabinet["wifi_password"],
			});
		}
	}
}
