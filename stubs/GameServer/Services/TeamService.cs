// Stand-in for the game's server side (not the real server): cid "appCid_Team", the team ("car club")
// settings, the player's team, member records and join requests.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class TeamService : CmdService
	{
		/// <summary>TeamMemberPosAuthority.GetRequestList bit on the client.</summary>
		public const int AuthorityGetRequestList = 1;

		public TeamService(Server server) : base(server, "appCid_Team", 10)
		{
			On("appCmd_GetConfig", 25, GetConfig);
			On("appCmd_GetMemberInfo", 26, GetMemberInfo);
			On("appCmd_GetTeamInfo", 5, GetTeamInfo);
			On("appCmd_GetRequestList", 10, GetRequestList);
		}

		private JObject Config { get { return (JObject)Settings["team_config"]; } }

		private JObject GetConfig(Account account, JObject data)
		{
			return Ok(Config.DeepClone());
		}

		/// <summary>
		/// {player_id} -> that player's member record, {} when the player is in no team.
		/// </summary>
		private JObject GetMemberInfo(Account account, JObject data)
		{
			Account player = server.State.ByAppPlayerId((string)Need(data, "player_id"));
			Team team = player == null ? null : server.State.TeamOf(player);
			if (team == null)
				return Ok(new JObject());
			return Ok(MemberRecord(player, team));
		}

		/// <summary>
		/// The player's own team, {} when in none.
		/// </summary>
		private JObject GetTeamInfo(Account account, JObject data)
		{
			Team team = server.State.TeamOf(account);
			if (team == null)
				return Ok(new JObject());
			var info = (JObject)team.Info.DeepClone();
			info["member_count"] = team.Members.Count;
			return Ok(info);
		}

		/// <summary>
		/// The join requests of the player's team, for positions allowed to see them; otherwise an
		/// empty list.
		/// </summary>
		private JObject GetRequestList(Account account, JObject data)
		{
			var list = new JArray();
			Team team = server.State.TeamOf(account);
			if (team != null && HasAuthority(team.Members[account.AppPlayerId], AuthorityGetRequestList))
			{
				foreach (string id in team.Requests)
				{
					Account player = server.State.ByAppPlayerId(id);
					if (player != null)
						list.Add(PlayerRecord(player));
				}
			}
			return Ok(list);
		}

		/// <summary>
		/// position_permissions lists the authority bits per position id; 0 stands for all.
		/// </summary>
		public bool HasAuthority(int position, int bit)
		{
			JToken bits = Config["position_permissions"][position.ToString()];
			return bits != null && bits.Any(b => (int)b == 0 || (int)b == bit);
		}

		/// <summary>
		/// The keys the client's TeamPendingInfo reads.
		/// </summary>
		public static JObject PlayerRecord(Account player)
		{
			JObject p = player.Profile;
			var cars = p["RaceListCar"] as JArray;
			int location, title;
			int.TryParse((string)p["location"], out location);
			int.TryParse((string)p["titleCurrent"], out title);
			return new JObject
			{
				["player_id"] = player.AppPlayerId,
				["ranking"] = p["Ranking"],
				["name"] = p["Name"],
				["raceListCar"] = cars != null && cars.Count > 0 ? (string)cars[0] : string.Empty,
				["location"] = location,
				["titleCurrent"] = title,
				["sDCoin"] = p["sdCoin"],
				["defeatLocalRace"] = p["DefeatLocalRace"],
				["defeatGlobalRace"] = p["DefeatGlobalRace"],
				["milage"] = p["Milage"],
				["trophyGold"] = p["TrophyGold"],
				["trophySilver"] = p["TrophySilver"],
				["trophyCopper"] = p["TrophyCopper"],
				["avatar"] = p["Avatar"].DeepClone(),
				["last_play_time"] = player.LastLoginTime,
			};
		}

		/// <summary>
		/// PlayerRecord plus the keys the client's TeamMemberInfo reads.
		/// </summary>
		public static JObject MemberRecord(Account player, Team team)
		{
			JObject record = PlayerRecord(player);
			record["position"] = team.Members[player.AppPlayerId];
			record["donate_point"] = 0;
			record["donate_sdcoin"] = 0;
			record["donate_exp"] = 0;
			return record;
		}
	}
}
