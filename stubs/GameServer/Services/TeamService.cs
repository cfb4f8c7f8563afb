// Stand-in for the game's server side (not the real server): cid "appCid_Team", the team ("car club")
// settings, the player's team, member records and join requests: finding, creating and joining a
// team, its settings and logo, leaving, the members' positions, buying member slots, team buffs and
// the team challenge. Costs and unlocks come from the settings' team_config, a new team from
// team_new, the logo parts from team_logo.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class TeamService : CmdService
	{
		/// <summary>TeamMemberPosAuthority bits on the client.</summary>
		public const int AuthorityGetRequestList = 1;
		public const int AuthorityCheckRequest = 2;
		public const int AuthorityKickMember = 3;
		public const int AuthoritySetPosition = 4;
		public const int AuthorityGetLogoList = 6;
		public const int AuthorityBuyMemberMax = 7;
		public const int AuthorityBuyTeamBuff = 8;
		public const int AuthoritySetChallenge = 9;
		public const int AuthorityCloseChallenge = 10;
		public const int AuthoritySetName = 15;
		public const int AuthoritySetLocation = 16;
		public const int AuthoritySetIntroduction = 17;
		public const int AuthoritySetBulletin = 18;
		public const int AuthoritySetLogo = 19;
		public const int AuthoritySetSetting = 20;

		/// <summary>Error "EE": the player may not do this in the team (no popup on the client).</summary>
		public const int ErrNoPermission = 10;
		/// <summary>Error "EE": the team is full.</summary>
		public const int ErrTeamFull = 19;
		/// <summary>Error "EE": no join request of the player with that team.</summary>
		public const int ErrNotRequesting = 32;
		/// <summary>Error "EE": the name is taken by another team.</summary>
		public const int ErrNameTaken = 33;
		/// <summary>Error "EE": not enough diamonds.</summary>
		public const int ErrNotEnoughDiamond = 35;
		/// <summary>Error "EE": the player's state does not allow it (in a team already, not in that team, ...).</summary>
		public const int ErrState = 42;
		/// <summary>Error "EE": the player the request names is no longer a member or asking to join.</summary>
		public const int ErrGone = 56;
		/// <summary>Error "EE": the team has too few members for it.</summary>
		public const int ErrFewMembers = 61;
		/// <summary>Error "EE": the team does not take join requests.</summary>
		public const int ErrClosed = 46;
		/// <summary>Error "EE": the member slots bought so far are not the count the request names.</summary>
		public const int ErrBuyTimes = 69;
		/// <summary>Error "EE": every member slot on sale is bought.</summary>
		public const int ErrNoMoreSlots = 70;

		/// <summary>The parts of a team logo, as the logo commands name them.</summary>
		private static readonly string[] LogoParts = { "frame", "frame_color", "pattern", "pattern_color", "trimming", "trimming_color" };

		/// <summary>setting.join_type of a team: 0 needs approval, 1 joins directly, 2 closed.</summary>
		public const int JoinCheck = 0, JoinDirectly = 1, JoinClosed = 2;

		public TeamService(Server server) : base(server, "appCid_Team", 10)
		{
			On("appCmd_CreateTeam", 1, CreateTeam);
			On("appCmd_GetTeamList", 2, GetTeamList);
			On("appCmd_UpdateTeamInfo", 3, UpdateTeamInfo);
			On("appCmd_GetLogoList", 4, GetLogoList);
			On("appCmd_GetTeamInfo", 5, GetTeamInfo);
			On("appCmd_LeaveTeam", 6, LeaveTeam);
			On("appCmd_GetMemberList", 7, GetMemberList);
			On("appCmd_JoinTeam", 8, JoinTeam);
			On("appCmd_CancelJoin", 9, CancelJoin);
			On("appCmd_GetRequestList", 10, GetRequestList);
			On("appCmd_CheckRequest", 11, CheckRequest);
			On("appCmd_KickMember", 12, KickMember);
			On("appCmd_SetPosition", 14, SetPosition);
			On("appCmd_FindLogoImage", 15, FindLogoImage);
			On("appCmd_SaveLogoImage", 16, SaveLogoImage);
			On("appCmd_BuyTeamBuff", 17, BuyTeamBuff);
			On("appCmd_GetChallenge", 18, GetChallenge);
			On("appCmd_SetChallenge", 19, SetChallenge);
			On("appCmd_GetChallengeRanking", 20, GetChallengeRanking);
			On("appCmd_CloseChallenge", 23, CloseChallenge);
			On("appCmd_BuyMemberMax", 24, BuyMemberMax);
			On("appCmd_GetConfig", 25, GetConfig);
			On("appCmd_GetMemberInfo", 26, GetMemberInfo);
		}

		private JObject Config { get { return (JObject)Settings["team_config"]; } }

		private int Position(string name)
		{
			return (int)Config["team_position"][name];
		}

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
			return Ok(View(team, account));
		}

		/// <summary>
		/// The team as the client's TeamInfo reads it, with the counts and the leader's name of now
		/// and whether the asking player has a join request with it.
		/// </summary>
		private JObject View(Team team, Account viewer)
		{
			var info = (JObject)team.Info.DeepClone();
			info["member_count"] = team.Members.Count;
			string leaderId = team.Members.FirstOrDefault(m => m.Value == Position("Leader")).Key;
			Account leader = leaderId == null ? null : server.State.ByAppPlayerId(leaderId);
			info["leader"] = leader == null ? "" : (string)leader.Profile["Name"];
			info["is_request"] = team.Requests.Contains(viewer.AppPlayerId) ? 1 : 0;
			info["team_challenge"] = new JObject { ["car_list"] = Unlocked(team, "challenge_car"), ["stage_list"] = Unlocked(team, "challenge_stage") };
			info.Remove("challenge");
			return info;
		}

		/// <summary>
		/// {team_id} or {name} searches one team (a name matches in part); otherwise {location?,
		/// join_type?} filters the teams.
		/// </summary>
		private JObject GetTeamList(Account account, JObject data)
		{
			var teams = server.State.Teams.AsEnumerable();
			if (data["team_id"] != null)
				teams = teams.Where(t => (string)t.Info["team_id"] == (string)data["team_id"]);
			else if (data["name"] != null)
				teams = teams.Where(t => ((string)t.Info["name"]).IndexOf((string)data["name"], StringComparison.OrdinalIgnoreCase) >= 0);
			else
			{
				if (data["location"] != null)
					teams = teams.Where(t => (int)t.Info["location"] == (int)data["location"]);
				if (data["join_type"] != null)
					teams = teams.Where(t => (int)t.Info["setting"]["join_type"] == (int)data["join_type"]);
			}
			return Ok(new JArray(teams.Select(t => View(t, account))));
		}

		/// <summary>
		/// {name, location, introduction}: a player in no team founds one and leads it, for
		/// create_team_diamond diamonds; a pending join request is dropped.
		/// </summary>
		private JObject CreateTeam(Account account, JObject data)
		{
			string name = (string)Need(data, "name");
			if (name.Trim().Length == 0)
				throw new BusinessError(ErrBadRequest);
			if (server.State.TeamOf(account) != null)
				throw new BusinessError(ErrState);
			if (server.State.Teams.Any(t => (string)t.Info["name"] == name))
				throw new BusinessError(ErrNameTaken);
			Pay(account, (int)Config["create_team_diamond"]);
			foreach (Team other in server.State.Teams)
				other.Requests.Remove(account.AppPlayerId);

			JObject fresh = (JObject)Settings["team_new"];
			var team = new Team { Info = (JObject)fresh.DeepClone() };
			team.Info["team_id"] = "T" + (server.State.Teams.Count + 1).ToString("D10");
			team.Info["name"] = name;
			team.Info["location"] = (int)Need(data, "location");
			team.Info["introduction"] = (string)data["introduction"] ?? "";
			team.Info["create_time"] = GameState.UnixNow;
			team.Info["active_time"] = GameState.UnixNow;
			server.State.Teams.Add(team);
			AddMember(team, account, Position("Leader"));
			return Ok(new JObject { ["player_profile"] = Coins(account) });
		}

		/// <summary>
		/// {team_id}: a team that lets anyone in takes the player at once (join_type 0); one that
		/// checks keeps a request (join_type 1). A player keeps one request at a time.
		/// </summary>
		private JObject JoinTeam(Account account, JObject data)
		{
			Team team = ById((string)Need(data, "team_id"));
			if (server.State.TeamOf(account) != null || server.State.Teams.Any(t => t.Requests.Contains(account.AppPlayerId)))
				throw new BusinessError(ErrState);
			int joinType = (int)team.Info["setting"]["join_type"];
			if (joinType == JoinClosed)
				throw new BusinessError(ErrClosed);
			if (team.Members.Count >= (int)team.Info["member_max"])
				throw new BusinessError(ErrTeamFull);
			if (joinType == JoinDirectly)
			{
				AddMember(team, account, Position("Member"));
				return Ok(new JObject { ["join_type"] = 0 });
			}
			team.Requests.Add(account.AppPlayerId);
			return Ok(new JObject { ["join_type"] = 1 });
		}

		/// <summary>{team_id}: withdraws the player's join request.</summary>
		private JObject CancelJoin(Account account, JObject data)
		{
			Team team = server.State.Teams.FirstOrDefault(t => (string)t.Info["team_id"] == (string)Need(data, "team_id"));
			if (team == null || !team.Requests.Remove(account.AppPlayerId))
				throw new BusinessError(ErrNotRequesting);
			return Ok();
		}

		/// <summary>
		/// {team_id, one of name|location|bulletin|introduction|join_type|the logo's parts}: the
		/// team's leaders change its settings; a new name costs change_name_diamond diamonds, a new
		/// logo change_logo_diamond after the first change.
		/// </summary>
		private JObject UpdateTeamInfo(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			int position = team.Members[account.AppPlayerId];
			// The client reads player_profile from every success reply.
			var reply = new JObject { ["player_profile"] = Coins(account) };
			if (data["name"] != null)
			{
				Require(position, AuthoritySetName);
				string name = (string)data["name"];
				if (name.Trim().Length == 0)
					throw new BusinessError(ErrBadRequest);
				if (server.State.Teams.Any(t => t != team && (string)t.Info["name"] == name))
					throw new BusinessError(ErrNameTaken);
				Pay(account, (int)Config["change_name_diamond"]);
				team.Info["name"] = name;
				reply["player_profile"] = Coins(account);
				return Ok(reply);
			}
			if (data["frame"] != null)
			{
				Require(position, AuthoritySetLogo);
				if ((int)team.Info["first_changed_logo"] != 0)
					Pay(account, (int)Config["change_logo_diamond"]);
				foreach (string part in LogoParts.Append("special"))
					team.Info["logo"][part] = (int)Need(data, part);
				team.Info["first_changed_logo"] = 1;
				reply["player_profile"] = Coins(account);
				return Ok(reply);
			}
			if (data["join_type"] != null)
			{
				Require(position, AuthoritySetSetting);
				team.Info["setting"]["join_type"] = (int)data["join_type"];
			}
			string[] keys = { "location", "introduction", "bulletin" };
			for (int i = 0; i < keys.Length; i++)
			{
				if (data[keys[i]] == null)
					continue;
				Require(position, AuthoritySetLocation + i);
				team.Info[keys[i]] = data[keys[i]].DeepClone();
			}
			return Ok(reply);
		}

		/// <summary>
		/// {team_id}: the logo parts and colours of team_logo that the team may use, each part
		/// {id: 1}.
		/// </summary>
		private JObject GetLogoList(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			Require(team.Members[account.AppPlayerId], AuthorityGetLogoList);
			var list = new JObject();
			foreach (JProperty part in ((JObject)Settings["team_logo"]).Properties())
				list[part.Name] = new JObject(part.Value.Select(id => new JProperty((string)id, 1)));
			return Ok(list);
		}

		/// <summary>The key of a logo's image: its six parts.</summary>
		private static string LogoKey(JObject data)
		{
			return string.Join("-", LogoParts.Select(part => (int)Need(data, part)));
		}

		/// <summary>{the logo's six parts}: the image saved for that logo, "" when none is.</summary>
		private JObject FindLogoImage(Account account, JObject data)
		{
			string image;
			server.State.LogoImages.TryGetValue(LogoKey(data), out image);
			return Ok(image ?? "");
		}

		/// <summary>{the logo's six parts, data}: keeps the logo's image (base64 PNG) for all teams.</summary>
		private JObject SaveLogoImage(Account account, JObject data)
		{
			server.State.LogoImages[LogoKey(data)] = (string)Need(data, "data");
			return Ok();
		}

		/// <summary>
		/// {team_id, buy_times}: buys the team's next member slots, buy_member_max's price and count
		/// at the number of slots bought so far, which the request names.
		/// </summary>
		private JObject BuyMemberMax(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			Require(team.Members[account.AppPlayerId], AuthorityBuyMemberMax);
			var bought = (JObject)team.Info["buy_member_max"];
			int times = (int)bought["buy_times"];
			JToken sale = Config["buy_member_max"];
			if ((int)Need(data, "buy_times") != times)
				throw new BusinessError(ErrBuyTimes);
			if (times >= sale["diamond"].Count())
				throw new BusinessError(ErrNoMoreSlots);
			Pay(account, (int)sale["diamond"][times]);
			int members = (int)sale["members"][times];
			bought["buy_times"] = times + 1;
			bought["buy_counts"] = (int)bought["buy_counts"] + members;
			team.Info["member_max"] = (int)team.Info["member_max"] + members;
			return Ok(new JObject
			{
				["buy_times"] = bought["buy_times"],
				["buy_counts"] = bought["buy_counts"],
				["member_max"] = team.Info["member_max"],
				["player_profile"] = Coins(account),
			});
		}

		/// <summary>
		/// {team_id, player_id}: the player leaves the team. A leader hands the lead to the member of
		/// the highest position; the last one out closes the team.
		/// </summary>
		private JObject LeaveTeam(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			bool leader = team.Members[account.AppPlayerId] == Position("Leader");
			RemoveMember(team, account.AppPlayerId);
			if (team.Members.Count == 0)
				server.State.Teams.Remove(team);
			else if (leader)
			{
				string next = team.Members.OrderBy(m => m.Value).First().Key;
				team.Members[next] = Position("Leader");
			}
			return Ok();
		}

		/// <summary>The members of the player's team and its member_max.</summary>
		private JObject GetMemberList(Account account, JObject data)
		{
			Team team = server.State.TeamOf(account);
			if (team == null)
				throw new BusinessError(ErrState);
			var list = new JArray();
			foreach (string id in team.Members.Keys)
			{
				Account player = server.State.ByAppPlayerId(id);
				if (player != null)
					list.Add(MemberRecord(player, team));
			}
			return Ok(new JObject { ["member_list"] = list, ["member_max"] = team.Info["member_max"] });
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
		/// {team_id, player_id:[ids], action 1 agree|0 reject}: answers join requests; agreed players
		/// become members while there is room.
		/// </summary>
		private JObject CheckRequest(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			Require(team.Members[account.AppPlayerId], AuthorityCheckRequest);
			bool agree = (int)Need(data, "action") == 1;
			foreach (string id in Need(data, "player_id").Select(t => (string)t))
			{
				if (!team.Requests.Contains(id))
					throw new BusinessError(ErrGone);
				Account player = server.State.ByAppPlayerId(id);
				if (agree && team.Members.Count >= (int)team.Info["member_max"])
					throw new BusinessError(ErrState);
				team.Requests.Remove(id);
				if (agree && player != null && server.State.TeamOf(player) == null)
					AddMember(team, player, Position("Member"));
			}
			return Ok();
		}

		/// <summary>{team_id, player_id}: a leader puts a member of a lower position out of the team.</summary>
		private JObject KickMember(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			int position = team.Members[account.AppPlayerId];
			Require(position, AuthorityKickMember);
			string id = (string)Need(data, "player_id");
			int target;
			if (!team.Members.TryGetValue(id, out target))
				throw new BusinessError(ErrGone);
			if (target <= position)
				throw new BusinessError(ErrNoPermission);
			RemoveMember(team, id);
			return Ok();
		}

		/// <summary>
		/// {team_id, player_id, position}: a leader sets a member of a lower position to a position
		/// below the leader's own; setting someone Leader hands over the lead.
		/// </summary>
		private JObject SetPosition(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			int position = team.Members[account.AppPlayerId];
			Require(position, AuthoritySetPosition);
			string id = (string)Need(data, "player_id");
			int to = (int)Need(data, "position");
			int target;
			if (!team.Members.TryGetValue(id, out target))
				throw new BusinessError(ErrGone);
			if (target <= position || to < position || !Config["team_position"].Values().Any(v => (int)v == to))
				throw new BusinessError(ErrNoPermission);
			if (to == Position("Leader"))
			{
				if (position != to)
					throw new BusinessError(ErrNoPermission);
				team.Members[account.AppPlayerId] = Position("ViceLeader");
			}
			team.Members[id] = to;
			return Ok();
		}

		/// <summary>
		/// {team_id, buff_id, days}: a member allowed to buys one of sale_buff's buffs for the team,
		/// price diamonds a day; a running buff runs that much longer.
		/// </summary>
		private JObject BuyTeamBuff(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			Require(team.Members[account.AppPlayerId], AuthorityBuyTeamBuff);
			if (team.Members.Count < (int)Config["sale_buff_member_need"])
				throw new BusinessError(ErrFewMembers);
			JToken buff = Config["sale_buff"].FirstOrDefault(b => (string)b["id"] == (string)Need(data, "buff_id"));
			int days = (int)Need(data, "days");
			if (buff == null || days < 1 || days > (int)buff["days_max"])
				throw new BusinessError(ErrBadRequest);
			Pay(account, (int)buff["price"] * days);
			var bought = (JObject)team.Info["buy_buff"];
			long from = Math.Max(GameState.UnixNow, (long?)bought[(string)buff["id"]]?["expire_time"] ?? 0);
			long expire = from + days * 86400L;
			bought[(string)buff["id"]] = new JObject { ["expire_time"] = expire, ["sd_coin"] = buff["sd_coin"], ["team_exp"] = buff["team_exp"] };
			return Ok(new JObject { ["expire_time"] = expire, ["player_profile"] = Coins(account) });
		}

		/// <summary>The team's running challenge, null when none runs (an ended one is dropped).</summary>
		private static JObject Challenge(Team team)
		{
			var challenge = team.Info["challenge"] as JObject;
			if (challenge != null && (long)challenge["end_time"] <= GameState.UnixNow)
			{
				team.Info.Remove("challenge");
				return null;
			}
			return challenge;
		}

		/// <summary>What level_unlock's key lists for the team's level and the levels below.</summary>
		private JArray Unlocked(Team team, string key)
		{
			int level = (int)team.Info["level"];
			return new JArray(((JObject)Config["level_unlock"]).Properties().Where(p => int.Parse(p.Name) <= level && p.Value[key] != null)
				.SelectMany(p => p.Value[key]).Select(t => t.DeepClone()));
		}

		/// <summary>The running challenge of the player's team; data null when none runs.</summary>
		private JObject GetChallenge(Account account, JObject data)
		{
			Team team = server.State.TeamOf(account);
			if (team == null)
				throw new BusinessError(ErrState);
			JObject challenge = Challenge(team);
			return Ok(challenge == null ? (JToken)JValue.CreateNull() : challenge.DeepClone());
		}

		/// <summary>
		/// {team_id, car, stage, days, rank_time?, bonus_rank?, bonus?}: starts the team's challenge on
		/// a car and stage that the team's level unlocks; the bonus comes out of the team's SD coins.
		/// </summary>
		private JObject SetChallenge(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			Require(team.Members[account.AppPlayerId], AuthoritySetChallenge);
			if (Challenge(team) != null)
				throw new BusinessError(ErrState);
			string car = (string)Need(data, "car"), stage = (string)Need(data, "stage");
			int days = (int)Need(data, "days");
			if (!Unlocked(team, "challenge_car").Any(c => (string)c == car) || !Unlocked(team, "challenge_stage").Any(c => (string)c == stage)
				|| !Config["team_challenge"]["days_list"].Any(d => (int)d == days))
				throw new BusinessError(ErrBadRequest);
			int bonus = (int?)data["bonus"] ?? 0;
			if (bonus > 0 && (bonus < (int)Config["team_challenge"]["least_bonus"] || bonus > (int)team.Info["sdcoin"]))
				throw new BusinessError(ErrState);
			team.Info["sdcoin"] = (int)team.Info["sdcoin"] - bonus;
			var challenge = new JObject
			{
				["challenge_id"] = (string)team.Info["team_id"] + "-" + GameState.UnixNow,
				["car"] = car,
				["stage"] = stage,
				["days"] = days,
				["end_time"] = GameState.UnixNow + days * 86400L,
			};
			foreach (string key in new[] { "rank_time", "bonus_rank", "bonus" })
			{
				if (data[key] != null)
					challenge[key] = data[key].DeepClone();
			}
			team.Info["challenge"] = challenge;
			return Ok(new JObject { ["challenge_id"] = challenge["challenge_id"], ["team_sdcoin"] = team.Info["sdcoin"] });
		}

		/// <summary>
		/// The ranking of the running challenge: no race of this app's players reaches the stand-in,
		/// so the list is empty while a challenge runs, and null when none does.
		/// </summary>
		private JObject GetChallengeRanking(Account account, JObject data)
		{
			Team team = server.State.TeamOf(account);
			if (team == null)
				throw new BusinessError(ErrState);
			JObject challenge = Challenge(team);
			var reply = new JObject { ["now"] = null, ["prev"] = null };
			if (challenge != null)
			{
				reply["now_car"] = challenge["car"];
				reply["now_stage"] = challenge["stage"];
				reply["now"] = new JArray();
			}
			return Ok(reply);
		}

		/// <summary>
		/// {team_id, challenge_id}: ends the running challenge early for close_diamond diamonds; its
		/// bonus goes back to the team.
		/// </summary>
		private JObject CloseChallenge(Account account, JObject data)
		{
			Team team = MyTeam(account, (string)Need(data, "team_id"));
			Require(team.Members[account.AppPlayerId], AuthorityCloseChallenge);
			JObject challenge = Challenge(team);
			if (challenge == null || (string)challenge["challenge_id"] != (string)Need(data, "challenge_id"))
				throw new BusinessError(ErrState);
			Pay(account, (int)Config["team_challenge"]["close_diamond"]);
			team.Info["sdcoin"] = (int)team.Info["sdcoin"] + ((int?)challenge["bonus"] ?? 0);
			team.Info.Remove("challenge");
			return Ok(new JObject { ["player_profile"] = Coins(account), ["team_sdcoin"] = team.Info["sdcoin"] });
		}

		private Team ById(string teamId)
		{
			Team team = server.State.Teams.FirstOrDefault(t => (string)t.Info["team_id"] == teamId);
			if (team == null)
				throw new BusinessError(ErrState);
			return team;
		}

		/// <summary>The player's team, which must be the one the request names.</summary>
		private Team MyTeam(Account account, string teamId)
		{
			Team team = server.State.TeamOf(account);
			if (team == null || (string)team.Info["team_id"] != teamId)
				throw new BusinessError(ErrState);
			return team;
		}

		private void Require(int position, int bit)
		{
			if (!HasAuthority(position, bit))
				throw new BusinessError(ErrNoPermission);
		}

		private void AddMember(Team team, Account player, int position)
		{
			foreach (Team other in server.State.Teams)
				other.Requests.Remove(player.AppPlayerId);
			team.Members[player.AppPlayerId] = position;
			player.Profile["TeamId"] = team.Info["team_id"];
		}

		private void RemoveMember(Team team, string playerId)
		{
			team.Members.Remove(playerId);
			Account player = server.State.ByAppPlayerId(playerId);
			if (player != null)
				player.Profile["TeamId"] = "";
		}

		/// <summary>Takes diamonds from the player; too few is the command's "not enough diamonds" error.</summary>
		public static void Pay(Account account, int diamonds)
		{
			long have = (long)account.Profile["diamond"];
			if (have < diamonds)
				throw new BusinessError(ErrNotEnoughDiamond);
			account.Profile["diamond"] = have - diamonds;
			account.Profile["diamond_Consume"] = ((long?)account.Profile["diamond_Consume"] ?? 0) + diamonds;
		}

		/// <summary>The player's coins, keyed as the client's PlayerProfile.UpdateCoin reads them.</summary>
		public static JObject Coins(Account account)
		{
			return new JObject
			{
				["ark_id"] = account.ArkId,
				["sDCoin"] = account.Profile["sdCoin"],
				["diamond"] = account.Profile["diamond"],
				["diamond_consume"] = account.Profile["diamond_Consume"],
				["dd_coin"] = account.Profile["dd_coin"],
			};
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
