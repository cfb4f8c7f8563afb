// Stand-in for the game's server side (not the real server): cid "appCid_Bulletin", the news list of
// the News page and the address of each bulletin's page (served by WebPages).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class BulletinService : CmdService
	{
		/// <summary>Error "EE": no bulletin with that id.</summary>
		public const int ErrNoBulletin = 10;

		public BulletinService(Server server) : base(server, "appCid_Bulletin", 12)
		{
			On("appCmd_GetBulletinList", 1, GetBulletinList);
			On("appCmd_GetBulletinUrl", 2, GetBulletinUrl);
		}

		/// <summary>
		/// {lang, platform} -> data{"0": all bulletins, "&lt;actType&gt;": those of the type}, each
		/// list top first, then by priority.
		/// </summary>
		private JObject GetBulletinList(Account account, JObject data)
		{
			string lang = (string)data["lang"];
			var all = ((JArray)Settings["bulletins"]).OrderByDescending(b => (bool)b["top"]).ThenBy(b => (int)b["priority"])
				.Select(b => Entry(b, lang)).ToList();
			var result = new JObject { ["0"] = new JArray(all) };
			foreach (var byType in all.GroupBy(b => (int)b["actType"]))
				result[byType.Key.ToString()] = new JArray(byType.Select(b => b.DeepClone()));
			return Ok(result);
		}

		/// <summary>{act_id, lang} -> data: the address of the bulletin's page.</summary>
		private JObject GetBulletinUrl(Account account, JObject data)
		{
			string id = (string)Need(data, "act_id");
			if (WebPages.Bulletin(Settings, id) == null)
				throw new BusinessError(ErrNoBulletin);
			return Ok(server.GameUrl + "/web/bulletin/" + id + "?lang=" + (string)data["lang"]);
		}

		private JObject Entry(JToken bulletin, string lang)
		{
			return new JObject
			{
				["act_id"] = bulletin["act_id"],
				["actType"] = bulletin["actType"],
				["top"] = bulletin["top"],
				["priority"] = bulletin["priority"],
				["actHot"] = bulletin["actHot"],
				["actHotday"] = bulletin["actHotday"],
				["title"] = WebPages.Text(bulletin["title"], lang),
				["abstract"] = WebPages.Text(bulletin["abstract"], lang),
				["htmlFileUrl"] = server.GameUrl + "/web/bulletin/" + (string)bulletin["act_id"] + "?lang=" + lang,
				["displayStartTime"] = bulletin["displayStartTime"],
			};
		}
	}
}
