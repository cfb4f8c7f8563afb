// Stand-in for the game's server side (not the real server): cid "appCid_GhostCar", the player's
// ghost-car score, rank among all players and cups.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class GhostCarService : CmdService
	{
		public GhostCarService(Server server) : base(server, "appCid_GhostCar", 5)
		{
			On("appCmd_GetPlayInfo", 1, GetPlayInfo);
		}

		/// <summary>
		/// ranking is 1 + the players with a higher score, 0 while the player has no score.
		/// </summary>
		private JObject GetPlayInfo(Account account, JObject data)
		{
			int ranking = account.GhostScore > 0 ? 1 + server.State.Accounts.Count(a => a.GhostScore > account.GhostScore) : 0;
			return Ok(new JObject
			{
				["score"] = account.GhostScore,
				["ranking"] = ranking,
				["world_cup"] = new JObject { ["copper"] = account.GhostCopper, ["silver"] = account.GhostSilver, ["gold"] = account.GhostGold },
			});
		}
	}
}
