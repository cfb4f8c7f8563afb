// Stand-in for the game's server side (not the real server): the lobby-config host the boot downloads
// from (GET /lobby/LobbyConfig.json, the NG-word file, the login notice and the app download page).
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class LobbyHost
	{
		private readonly Server server;

		public LobbyHost(Server server)
		{
			this.server = server;
		}

		public void Handle(HttpListenerContext ctx, string name)
		{
			switch (name)
			{
				case "LobbyConfig.json":
					Server.Reply(ctx, 200, "application/json", LobbyConfig().ToString(Formatting.None));
					break;
				case "ngword.txt":
					// NGWord.SetNGWord reads the list under "filter".
					var words = new JObject { ["filter"] = server.Settings["ng_words"].DeepClone() };
					Server.Reply(ctx, 200, "text/plain", words.ToString(Formatting.None));
					break;
				case "notice.html":
					Server.Reply(ctx, 200, "text/html", "<html><body>" + WebUtility.HtmlEncode((string)server.Settings["notice"]) + "</body></html>");
					break;
				case "download.html":
					Server.Reply(ctx, 200, "text/html", "<html><body>" + WebUtility.HtmlEncode((string)server.Settings["download_text"]) + "</body></html>");
					break;
				default:
					Server.Reply(ctx, 404, "text/plain", "not found");
					break;
			}
		}

		/// <summary>
		/// Field names as in the client's LobbyConfig class. Every known client version maps to this
		/// server's bundle URL, and the force-update versions come from the settings.
		/// </summary>
		public JObject LobbyConfig()
		{
			string force = server.Settings.ForceUpdateVersion;
			string bundleUrl = server.BaseUrl + "/bundles/";
			string downloadUrl = server.BaseUrl + "/lobby/download.html";

			var bundles = new JObject();
			string latest = "0.0.0";
			foreach (string version in server.Settings.ClientVersions)
			{
				bundles[version] = bundleUrl;
				if (ServerSettings.CompareVersions(version, latest) > 0)
					latest = version;
			}

			return new JObject
			{
				["AndroidLastForceUpdateVersion"] = force,
				["IOSLastForceUpdateVersion"] = force,
				["GooglePlayLastForceUpdateVersion"] = force,
				["LastForceUpdateVersion"] = force,
				["AssetBundleUrlDic"] = bundles,
				["ServerURL"] = server.GameUrl,
				["AndroidDownloadURL"] = downloadUrl,
				["IOSDownloadURL"] = downloadUrl,
				["GooglePlayDownloadURL"] = downloadUrl,
				["AssetBundleURL"] = bundleUrl,
				["Version"] = latest,
				["QRCodeDecodeColorThreshold"] = (float)server.Settings["qrcode_decode_color_threshold"],
				["NGWordURL"] = server.BaseUrl + "/lobby/ngword.txt",
			};
		}
	}
}
