// Stand-in for the game's server side (not the real server): cid "appCid_Rank", the addresses of the
// four leaderboard pages (served by WebPages).
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class RankService : CmdService
	{
		public RankService(Server server) : base(server, "appCid_Rank", 13)
		{
			On("appCmd_GetRankPageUrl", 1, GetRankPageUrl);
		}

		/// <summary>
		/// data{"&lt;RankType&gt;": url}: 1 global time attack, 2 global battle, 3 team, 4 activity.
		/// </summary>
		private JObject GetRankPageUrl(Account account, JObject data)
		{
			var urls = new JObject();
			foreach (int type in WebPages.RankTypes)
				urls[type.ToString()] = server.GameUrl + "/web/rank/" + type;
			return Ok(urls);
		}
	}
}
