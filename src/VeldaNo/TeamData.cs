/*
 * Holds client-side models built from server JSON: a team's state and its active buffs, a player's
 * public profile, and a team member that adds a position and donation totals to that profile. Each
 * model's Setup reads the JSON, and a null or empty object clears the ID so that IsValid reports
 * false. TeamMemberInfo answers permission questions by mapping its position through TeamConfig in
 * the DataMgr singleton. UpdateWorkingTeamBuffExpire lets a buff purchase be applied without a
 * full reload.
 */
using ValriZo;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace VeldaNo
{
	public class TeamInfo
	{
		public string TeamID { get; private set; }
		public string TeamName;
		public int Level { get; private set; }
		public int ExpFrom { get; private set; }
		public int Exp { get; private set; }
		public int ExpNext { get; private set; }
		public int Point { get; private set; }
		public int SDCoin;
		public int MemberCount;
		public int MemberCountMax;
		//	state
		public int Location = -1;
		//	setting
		public string Introduction;
		public string Bulletin;
		public TeamJoinSetting JoinSetting = TeamJoinSetting.Check;
		//	other info
		public string LeaderName;
		public ModifyTeamLogoPriceState ModifyLogoPriceState;
		public bool IsRequesting;
		public int ActivePoint { get; private set; }
		public long ActiveTime { get; private set; }
		public long CreateTime { get; private set; }

		/// <summary>
		/// Matches one uppercase letter followed by exactly ten digits at the start. "A0123456789"
		/// matches, but "A01234567890" does not, because \b needs a non-word character or the end
		/// after the tenth digit.
		/// </summary>
		public static readonly Regex TeamIDRegex = new Regex(@"^[A-Z]\d{10}\b");

		public TeamLogo Logo { get; private set; }

		//	effect
		// lv buff
		public int LevelBuff_SDCoinUp;
		public int LevelBuff_TeamExpUp;
		public int LevelBuff_CarExpUp;
		public int LevelBuff_PartnerExpUp;
		// work buff
		public Dictionary<string, WorkingTeamBuff> WorkingBuff = new Dictionary<string, WorkingTeamBuff>();
		// paper challenge
		public HashSet<string> ChallengeCar;
		public HashSet<string> ChallengeStage;
		// max member buff
		public int BuyMemberCountMax_Times;
		public int BuyMemberCountMax_AddCount;

		/// <summary>
		/// Kept as a value type inside WorkingBuff, so any change has to be written back into the
		/// dictionary.
		/// </summary>
		public struct WorkingTeamBuff
		{
			public DateTime ExpireTime;
			public TeamBuffSetting Buff;

			/// <summary>
			/// Returns false when the expiry time is already past, which lets callers drop stale
			/// buffs.
			/// </summary>
			public bool Setup(JSON json)
			{
				ExpireTime = DateTimeTools.GetDateTimeByTimestamp(json.ToInt64("expire_time"));
				Buff.Setup(json);
				return !IsOutOfExpire();
			}

			public bool Setup(TeamBuff targetBuff, long expireTimestamp)
			{
				ExpireTime = DateTimeTools.GetDateTimeByTimestamp(expireTimestamp);
				Buff = targetBuff.Buff;
				return !IsOutOfExpire();
			}

			public bool IsOutOfExpire()
			{
				return ExpireTime < DateTime.UtcNow;
			}

			/// <summary>
			/// Returns null when GetTimeLeft gives None. Day counts are capped at 99999, and any
			/// type other than Day or Hour uses the third text.
			/// </summary>
			public string GetLeftTimeStr()
			{
				int leftCount;
				DateTimeTools.TimeLeftValueType leftType;
				DateTimeTools.GetTimeLeft(ExpireTime, out leftCount, out leftType);
				if (leftType == DateTimeTools.TimeLeftValueType.None)
					return null;
				if (leftType == DateTimeTools.TimeLeftValueType.Day)
					return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "6"), Math.Min(leftCount, 99999));
				if (leftType == DateTimeTools.TimeLeftValueType.Hour)
					return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "7"), leftCount);
				return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "8"), leftCount);
			}
		}

		public bool IsValid()
		{
			return !string.IsNullOrEmpty(TeamID);
		}

		/// <summary>
		/// An empty payload only clears TeamID and leaves the other fields as they were. Later
		/// blocks overwrite level buffs, challenge sets and member-cap purchases only when their
		/// keys are present, so values from an earlier call can remain.
		/// </summary>
		public void Setup(JSON json)
		{
			if (json == null || json.fields.Count == 0)
			{
				TeamID = null;
				return;
			}
			TeamID = json.ToString("team_id");
			TeamName = json.ToString("name");
			Level = json.ToInt("level");
			ExpFrom = json.ToInt("exp_from");
			Exp = json.ToInt("exp");
			ExpNext = json.ToInt("exp_next");
			Point = json.ToInt("point");
			SDCoin = json.ToInt("sdcoin");
			MemberCount = json.ToInt("member_count");
			MemberCountMax = json.ToInt("member_max");
			Location = json.ToInt("location");
			Introduction = json.ToString("introduction");
			Bulletin = json.ToString("bulletin");
			{
				// The logo object is created once and refilled on each later call.
				if (Logo == null)
					Logo = new TeamLogo();
				Logo.Setup(json.ToJSON("logo"));
			}
			SetupJoinSetting(json.ToJSON("setting"));
			LeaderName = json.ToString("leader");
			// A value of 0 marks that the first logo change is still free.
			ModifyLogoPriceState = json.ToInt("first_changed_logo") == 0 ? ModifyTeamLogoPriceState.FreeForFirst : ModifyTeamLogoPriceState.Normal;

			if (json.fields.ContainsKey("is_request"))
				IsRequesting = json.ToInt("is_request") == 1;
			else
				IsRequesting = false;

			//	time
			ActivePoint = json.ToInt("active_point");
			ActiveTime = json.ToInt64("active_time");
			CreateTime = json.ToInt64("create_time");

			{
				// Cleared first so that buffs no longer sent by the server disappear. Entries that
				// have already expired are not added.
				WorkingBuff.Clear();
				if (json.fields.ContainsKey("buy_buff"))
				{
					var json2 = json.ToJSON("buy_buff");
					foreach (var key in json2.fields.Keys)
					{
						var buff = new WorkingTeamBuff();
						if (buff.Setup(json2.ToJSON(key)))
							WorkingBuff.Add(key, buff);
					}
				}
			}
			{
				if (json.fields.ContainsKey("level_buff"))
				{
					var json2 = json.ToJSON("level_buff");
					{
						LevelBuff_SDCoinUp = json2.ToInt("sd_coin");
						LevelBuff_TeamExpUp = json2.ToInt("team_exp");
						LevelBuff_CarExpUp = json2.ToInt("car_exp");
						LevelBuff_PartnerExpUp = json2.ToInt("partner_exp");
					}
				}
			}
			{
				if (json.fields.ContainsKey("team_challenge"))
				{
					var json2 = json.ToJSON("team_challenge");
					if (json2 != null)
					{
						ChallengeCar = new HashSet<string>(json2.ToArray<string>("car_list"));
						ChallengeStage = new HashSet<string>(json2.ToArray<string>("stage_list"));
					}
				}
			}
			{
				if (json.fields.ContainsKey("buy_member_max"))
				{
					var json2 = json.ToJSON("buy_member_max");
					BuyMemberCountMax_Times = json2.ToInt("buy_times");
					BuyMemberCountMax_AddCount = json2.ToInt("buy_counts");
				}
			}
		}

		/// <summary>
		/// Gives "5/20", or with a full team "&lt;color=#57BF67&gt;20&lt;/color&gt;/20" as Unity
		/// rich text, which colours the current count.
		/// </summary>
		public string GetMemberCountStr()
		{
			var budid = new StringBuilder();
			if (MemberCount == MemberCountMax)
				budid.Append("<color=#57BF67>");
			budid.Append(MemberCount);
			if (MemberCount == MemberCountMax)
				budid.Append("</color>");
			budid.Append("/");
			budid.Append(MemberCountMax);
			return budid.ToString();
		}

		void SetupJoinSetting(JSON json)
		{
			// 0 means Check and 1 means Directly. Any other value, including a missing one if
			// ToInt returns 0... falls back to No_Or_NoLimit only for values other than 0 and 1.
			var type = json.ToInt("join_type");
			switch (type)
			{
				case 0:
					JoinSetting = TeamJoinSetting.Check;
					break;
				case 1:
					JoinSetting = TeamJoinSetting.Directly;
					break;
				default:
					JoinSetting = TeamJoinSetting.No_Or_NoLimit;
					break;
			}
		}

		/// <summary>
		/// An existing entry is copied out, given its new expiry and written back, because the
		/// struct is a copy. A new entry is added whatever Setup returns, so a timestamp already in
		/// the past is still stored.
		/// </summary>
		public void UpdateWorkingTeamBuffExpire(TeamBuff buff, long timestamp)
		{
			WorkingTeamBuff teamBuff;
			if (WorkingBuff.TryGetValue(buff.ID, out teamBuff))
			{
				teamBuff.ExpireTime = DateTimeTools.GetDateTimeByTimestamp(timestamp);
				WorkingBuff[buff.ID] = teamBuff;
			}
			else
			{
				teamBuff.Setup(buff, timestamp);
				WorkingBuff.Add(buff.ID, teamBuff);
			}
		}
	}

	public class TeamPendingInfo
	{
		public string PlayerID { get; private set; }
		public PlayerRank Ranking { get; private set; }
		public string PlayerName { get; private set; }
		public string Car { get; private set; }
		public int Location { get; private set; }
		public int TitleCurrent { get; private set; }
		public int SDCoin { get; private set; }
		public int LocalWins { get; private set; }
		public int GlobalWins { get; private set; }
		public float Mileage { get; private set; }
		public int TrophyGold { get; private set; }
		public int TrophySilver { get; private set; }
		public int TrophyCopper { get; private set; }
		public Avatar Avatar { get; private set; }
		public DateTime LastPlayTime { get; protected set; }

		public bool IsValid()
		{
			return !string.IsNullOrEmpty(PlayerID);
		}

		/// <summary>
		/// A null or empty payload clears PlayerID only. The avatar is rebuilt on each successful
		/// call.
		/// </summary>
		public virtual void Setup(JSON json)
		{
			if (json == null || json.fields.Count == 0)
			{
				PlayerID = null;
				return;
			}
			PlayerID = json.ToString("player_id");
			Ranking = (PlayerRank)json.ToInt("ranking");
			PlayerName = json.ToString("name");
			{
				this.Car = json.ToString("raceListCar");
				Location = json.ToInt("location");
				TitleCurrent = json.ToInt("titleCurrent");
				SDCoin = json.ToInt("sDCoin");
				LocalWins = json.ToInt("defeatLocalRace");
				GlobalWins = json.ToInt("defeatGlobalRace");
				Mileage = json.ToFloat("milage");
				TrophyGold = json.ToInt("trophyGold");
				TrophySilver = json.ToInt("trophySilver");
				TrophyCopper = json.ToInt("trophyCopper");
				this.Avatar = new Avatar();
				this.Avatar.Setup(json.ToJSON("avatar"));
			}
			LastPlayTime = DateTimeTools.GetDateTimeByTimestamp(json.ToInt64("last_play_time"));
		}
	}

	public class TeamMemberInfo : TeamPendingInfo
	{
		public TeamMemberPos Position;

		public int Donate_Point { get; private set; }
		public int Donate_SDCoin { get; private set; }
		public int Donate_Exp { get; private set; }

		/// <summary>
		/// Stops after the base call when the payload had no player, leaving Position and donation
		/// totals unchanged. Position IDs that are not recognised become Member through
		/// GetMemberPos.
		/// </summary>
		public override void Setup(JSON json)
		{
			base.Setup(json);
			if (!IsValid())
				return;
			Position = ISingleton<DataMgr>.Inst.TeamConfig.GetMemberPos(json.ToInt("position"));
			LastPlayTime = DateTimeTools.GetDateTimeByTimestamp(json.ToInt64("last_play_time"));
			Donate_Point = json.ToInt("donate_point");
			Donate_SDCoin = json.ToInt("donate_sdcoin");
			Donate_Exp = json.ToInt("donate_exp");
		}

		public bool CanEditLogo()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetTeamLogo);
		}

		public bool CanEditName()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetTeamName);
		}

		public bool CanEditLocation()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetTeamLocation);
		}

		public bool CanEditBulletin()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetTeamBulletin);
		}

		public bool CanEditJoinSetting()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetTeamSetting);
		}

		public bool CanEditIntroduction()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetTeamIntroduction);
		}

		public bool CanCheckRequest()
		{
			return CheckAuthority(TeamMemberPosAuthority.CheckRequest);
		}

		public bool CanAssignCadre()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetPositionCadre);
		}

		public bool CanAssignViceLeader()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetPositionViceLeader);
		}

		public bool CanBuyChallenge()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetTeamChallenge);
		}

		public bool CanCloseChallenge()
		{
			return CheckAuthority(TeamMemberPosAuthority.CloseTeamChallenge);
		}

		public bool CanBuyBuff()
		{
			return CheckAuthority(TeamMemberPosAuthority.BuyTeamBuff);
		}

		public bool CanKickMember()
		{
			return CheckAuthority(TeamMemberPosAuthority.KickMember);
		}

		public bool CanAssignLeader()
		{
			return CheckAuthority(TeamMemberPosAuthority.SetPositionLeader);
		}

		public bool CanBuyMemberMax()
		{
			return CheckAuthority(TeamMemberPosAuthority.BuyMemberMax);
		}

		/// <summary>
		/// Every Can* method comes down to this bit test against the PosAuthority map parsed by
		/// TeamConfig.
		/// </summary>
		bool CheckAuthority(TeamMemberPosAuthority authority)
		{
			return ISingleton<DataMgr>.Inst.TeamConfig.CheckPosAuthority(Position, authority);
		}

		/// <summary>
		/// Future times give a negative delta and take the first branch. Months and years are
		/// whole-number divisions, so 95 days gives 3 and 800 days gives 2.
		/// </summary>
		public static string GetLastPlayTimeStr(DateTime dateTime)
		{
			if (dateTime.Year < 2019) // this year, no user can fornd team!
				return ProfileUIHandler.NoneString;

			var delta = DateTime.UtcNow - dateTime;
			if (delta.Days <= 0)
				return ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_49");
			else if (delta.Days < 30)
				return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_50"), delta.Days);
			else if (delta.Days < 365)
				return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_51"), delta.Days / 30);
			else
				return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_52"), delta.Days / 365);
		}
	}
}
