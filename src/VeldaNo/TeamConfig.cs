/*
 * Turns one team config JSON object into TeamConfig. It reads costs, position IDs, purchasable
 * buffs, member-cap purchase arrays, per-level unlock contents, challenge car and stage lists, and
 * per-position permission bitmasks. Setup fills the challenge condition maps before it builds the
 * TeamLevelUnlockData entries. Each TeamLevelUnlockData constructor looks those conditions up
 * through the TeamConfig held by the DataMgr singleton. GetMemberPos, GetMemberPosID and
 * CheckPosAuthority answer lookups from the parsed fields, so they depend on Setup having run
 * first.
 */
using ValriZo;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
	public struct TeamConfig
	{
		public int Cost_CreateTeam;
		public int Cost_ModifyLogo;
		public int Cost_ModifyTeamName;
		public int Cost_ForceEndChallenge;
		public int PosID_Leader;
		public int PosID_ViceLeader;
		public int PosID_Cadre;
		public int PosID_Member;
		public int BuyBuffMemberThreshold;
		public TeamBuff[] Buff;
		public int[] BuyMemberCountMax_Cost;
		public int[] BuyMemberCountMax_AddCount;
		public SortedList<int, TeamLevelUnlockData> LevelUnlockData;
		public int ChallengeRewardMin;
		public int CanBuyChallengeLevel;
		public Tuple<int, string, string>[] ChallengeCarList;
		public Tuple<int, string>[] ChallengeStageList;
		public Dictionary<int, Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>>> ChallengeCar_Condition;
		public Dictionary<int, Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>>> ChallengeStage_Condition;
		public int[] ChallengeDayList;
		public Dictionary<TeamMemberPos, TeamMemberPosAuthority> PosAuthority;

		/// <summary>
		/// Keys that are missing fall back to fixed defaults: buff member threshold 3, challenge
		/// days 1 to 7, minimum reward 1000, force-end cost 30. When there is no "level_unlock"
		/// key, every level and challenge field is set to null or 0, so callers must handle null
		/// lists.
		/// </summary>
		public void Setup(JSON json)
		{
			Cost_CreateTeam = json.ToInt("create_team_diamond");
			Cost_ModifyLogo = json.ToInt("change_logo_diamond");
			Cost_ModifyTeamName = json.ToInt("change_name_diamond");

			var posJSON = json.ToJSON("team_position");
			PosID_Leader = posJSON.ToInt("Leader");
			PosID_ViceLeader = posJSON.ToInt("ViceLeader");
			PosID_Cadre = posJSON.ToInt("Cadre");
			PosID_Member = posJSON.ToInt("Member");

			if (json.fields.ContainsKey("sale_buff_member_need"))
				BuyBuffMemberThreshold = json.ToInt("sale_buff_member_need");
			else
				BuyBuffMemberThreshold = 3;
			// Buffs whose Setup returns false, which means their currency is not diamond, are left
			// out, so Buff can be shorter than the JSON array.
			var buffJSONs = json.ToArray<JSON>("sale_buff");
			var buffs = new List<TeamBuff>();
			for (int i = 0; i < buffJSONs.Length; ++i)
			{
				var buff = new TeamBuff();
				if (buff.Setup(buffJSONs[i]))
					buffs.Add(buff);
			}
			Buff = buffs.ToArray();

			var buyMaxJSON = json.ToJSON("buy_member_max");
			// Cost and count are read as two separate arrays from the same object, and nothing
			// here checks that their lengths match.
			BuyMemberCountMax_Cost = buyMaxJSON.ToArray<int>("diamond");
			BuyMemberCountMax_AddCount = buyMaxJSON.ToArray<int>("members");

			if (json.fields.ContainsKey("team_challenge"))
			{
				var chJSON = json.ToJSON("team_challenge");
				ChallengeDayList = chJSON.ToArray<int>("days_list");
				ChallengeRewardMin = chJSON.ToInt("least_bonus");
				Cost_ForceEndChallenge = chJSON.ToInt("close_diamond");
			}
			else
			{
				ChallengeDayList = new[] { 1, 2, 3, 4, 5, 6, 7 };
				ChallengeRewardMin = 1000;
				Cost_ForceEndChallenge = 30;
			}

			if (json.fields.ContainsKey("level_unlock"))
			{
				ChallengeCar_Condition = new Dictionary<int, Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>>>();
				ChallengeStage_Condition = new Dictionary<int, Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>>>();
				// The condition maps are filled before the level entries are constructed below,
				// because each TeamLevelUnlockData constructor reads its conditions from the
				// DataMgr singleton's TeamConfig while it is being built.
				if (json.fields.ContainsKey("level_unlock_event"))
				{
					var levelUnlockEventJSON = json.ToJSON("level_unlock_event");
					ParseChallengeUnlockCondition(levelUnlockEventJSON, "challenge_car", ChallengeCar_Condition);
					ParseChallengeUnlockCondition(levelUnlockEventJSON, "challenge_stage", ChallengeStage_Condition);
				}

				var unlockJSON = json.ToJSON("level_unlock");
				// SortedList keeps levels in ascending order, and the loop below depends on that
				// order. int.Parse throws on a key that is not numeric, and a repeated level would
				// make Add throw. Levels with no unlock content are skipped.
				LevelUnlockData = new SortedList<int, TeamLevelUnlockData>(unlockJSON.fields.Count);
				foreach (var strLevel in unlockJSON.fields.Keys)
				{
					var data = new TeamLevelUnlockData(int.Parse(strLevel), unlockJSON.ToJSON(strLevel));
					if (data.IsValid())
						LevelUnlockData.Add(data.Level, data);
				}
				var carList = new List<Tuple<int, string, string>>();
				var stageList = new List<Tuple<int, string>>();
				foreach (var p in LevelUnlockData)
				{
					var level = p.Key;
					var data = p.Value;
					// Because levels are visited in ascending order and the check only passes
					// while the value is 0 or below, this records the lowest level that unlocks
					// buying a team challenge. The break keeps only that first hit.
					if (CanBuyChallengeLevel <= 0)
					{
						foreach (var o in data.GetData(TeamLevelUnlockData.UnlockType.CanBuyTeamChallenge))
						{
							CanBuyChallengeLevel = level;
							break;
						}
					}
					foreach (var o in data.GetData(TeamLevelUnlockData.UnlockType.ChallengeCar))
					{
						var carID = o as string;
						// The car info key is the part of the ID before the first underscore, so
						// "abc_2" looks up "abc". If GetInfo returned null for an unknown car, the
						// Style access would throw.
						var style = ISingleton<UIConfigMgr>.Inst.CarInfoConfig.GetInfo(carID.Split('_')[0]).Style.ToString();
						carList.Add(new Tuple<int, string, string>(level, carID, style));
					}
					foreach (var o in data.GetData(TeamLevelUnlockData.UnlockType.ChallengeStage))
					{
						var strStage = o as string;
						stageList.Add(new Tuple<int, string>(level, strStage));
					}
				}
				ChallengeCarList = carList.ToArray();
				ChallengeStageList = stageList.ToArray();
			}
			else
			{
				LevelUnlockData = null;
				CanBuyChallengeLevel = 0;
				ChallengeCarList = null;
				ChallengeStageList = null;
				ChallengeCar_Condition = null;
				ChallengeStage_Condition = null;
			}

			// Each key is a position ID and each value is a list of permission bit numbers. For
			// example, [1, 3] gives (1<<1)|(1<<3) = 10. A 0 anywhere in the list sets the value to
			// -1, which has all bits set and grants every permission. IDs that match no configured
			// position all map to Member, so two such keys would make Add throw.
			var posAuthorityJSON = json.ToJSON("position_permissions");
			PosAuthority = new Dictionary<TeamMemberPos, TeamMemberPosAuthority>();
			foreach (var key in posAuthorityJSON.fields.Keys)
			{
				var pos = GetMemberPos(int.Parse(key));
				var authority = 0;
				var authorityList = posAuthorityJSON.ToArray<int>(key);
				for (int i = 0; i < authorityList.Length; ++i)
				{
					if (authorityList[i] == 0)
					{
						authority = -1;
						break;
					}
					authority |= (1 << authorityList[i]);
				}
				PosAuthority.Add(pos, (TeamMemberPosAuthority)authority);
			}
		}

		/// <summary>
		/// IDs that match none of the first three configured IDs, including unknown ones, are
		/// treated as Member.
		/// </summary>
		public TeamMemberPos GetMemberPos(int posID)
		{
			if (posID == PosID_Leader)
				return TeamMemberPos.Leader;
			else if (posID == PosID_ViceLeader)
				return TeamMemberPos.ViceLeader;
			else if (posID == PosID_Cadre)
				return TeamMemberPos.Cadre;
			return TeamMemberPos.Member;
		}

		public int GetMemberPosID(TeamMemberPos pos)
		{
			if (pos == TeamMemberPos.Leader)
				return PosID_Leader;
			else if (pos == TeamMemberPos.ViceLeader)
				return PosID_ViceLeader;
			else if (pos == TeamMemberPos.Cadre)
				return PosID_Cadre;
			return PosID_Member;
		}

		/// <summary>
		/// The test passes if any requested bit is set, so a value that combines several flags
		/// needs only one of them to match. Positions with no entry are refused.
		/// </summary>
		public bool CheckPosAuthority(TeamMemberPos pos, TeamMemberPosAuthority authority)
		{
			TeamMemberPosAuthority ownAuthority;
			if (PosAuthority.TryGetValue(pos, out ownAuthority))
				return (ownAuthority & authority) > 0;
			return false;
		}

		/// <summary>
		/// Expects the shape level -&gt; typeKey -&gt; item ID -&gt; { "team_member": n }. Levels
		/// without typeKey are skipped, and only the team_member condition is recognised. Level
		/// keys go through int.Parse, which throws on text that is not numeric.
		/// </summary>
		void ParseChallengeUnlockCondition(JSON src, string typeKey, Dictionary<int, Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>>> target)
		{
			if (src == null || src.Count() == 0)
				return;
			foreach (var strLevel in src.fields.Keys)
			{
				var level = int.Parse(strLevel);
				var rowJson = src.ToJSON(strLevel);
				if (!rowJson.ContainsKey(typeKey))
					continue;
				var setJson = rowJson.ToJSON(typeKey);
				foreach (var id in setJson.fields.Keys)
				{
					var conditionJson = setJson.ToJSON(id);
					if (conditionJson.ContainsKey("team_member"))
						ParseChallengeUnlockCondition(target, level, id, TeamLevelUnlockData.UnlockCondition.TeamMemberNum, conditionJson.ToInt("team_member"));
				}
			}
		}

		/// <summary>
		/// Creates the per-level map on first use. If an ID is already present for that level, the
		/// first condition is kept and later ones are ignored.
		/// </summary>
		void ParseChallengeUnlockCondition(Dictionary<int, Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>>> target, int level, string id, TeamLevelUnlockData.UnlockCondition condition, int data)
		{
			Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>> set = null;
			if (!target.TryGetValue(level, out set))
			{
				set = new Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>>();
				target.Add(level, set);
			}
			if (!set.ContainsKey(id))
				set.Add(id, new Tuple<TeamLevelUnlockData.UnlockCondition, int>(condition, data));
		}
	}

	/// <summary>
	/// Flattens one level's unlock JSON into a list of UnlockData. Numeric rewards become a single
	/// entry holding their value, logo lists keep only their length, and string ID lists produce
	/// one entry per ID.
	/// </summary>
	public struct TeamLevelUnlockData
	{
		public readonly int Level;
		public readonly UnlockData[] UnlocContent;

		public TeamLevelUnlockData(int level, JSON json)
		{
			this.Level = level;

			var list = new List<UnlockData>();

			int iBuff = json.ToInt("level_buff");
			if (iBuff > 0)
				list.Add(new UnlockData(UnlockType.AddBuff, iBuff));

			// Only the exact value 1 enables challenge buying.
			bool canBuyTeamChallenge = json.ToInt("team_challenge") == 1;
			if (canBuyTeamChallenge)
				list.Add(new UnlockData(UnlockType.CanBuyTeamChallenge, true));

			int addMemCountMax = json.ToInt("add_member");
			if (addMemCountMax > 0)
				list.Add(new UnlockData(UnlockType.AddMemberCountMax, addMemCountMax));

			// logo

			int[] logoTrimList = json.ContainsKey("logo_trimming") ? json.ToArray<int>("logo_trimming") : null;
			if (logoTrimList != null && logoTrimList.Length > 0)
				list.Add(new UnlockData(UnlockType.LogoTrimming, logoTrimList.Length));

			int[] logoPatternList = json.ContainsKey("logo_pattern") ? json.ToArray<int>("logo_pattern") : null;
			if (logoPatternList != null && logoPatternList.Length > 0)
				list.Add(new UnlockData(UnlockType.LogoPattern, logoPatternList.Length));

			int[] logoFrameList = json.ContainsKey("logo_frame") ? json.ToArray<int>("logo_frame") : null;
			if (logoFrameList != null && logoFrameList.Length > 0)
				list.Add(new UnlockData(UnlockType.LogoFrame, logoFrameList.Length));

			string[] licencePlateList = json.ContainsKey("LicensePlate") ? json.ToArray<string>("LicensePlate") : null;
			if (licencePlateList != null && licencePlateList.Length > 0)
			{
				foreach (var id in licencePlateList)
					list.Add(new UnlockData(UnlockType.LicensePlate, id));
			}

			string[] photoFrameList = json.ContainsKey("PhotoFrame") ? json.ToArray<string>("PhotoFrame") : null;
			if (photoFrameList != null && photoFrameList.Length > 0)
			{
				foreach (var id in photoFrameList)
					list.Add(new UnlockData(UnlockType.PhotoFrame, id));
			}

			string[] paintList = json.ContainsKey("Paint") ? json.ToArray<string>("Paint") : null;
			if (paintList != null && paintList.Length > 0)
			{
				foreach (var id in paintList)
					list.Add(new UnlockData(UnlockType.Paint, id));
			}

			string[] stickerList = json.ContainsKey("Sticker") ? json.ToArray<string>("Sticker") : null;
			if (stickerList != null && stickerList.Length > 0)
			{
				foreach (var id in stickerList)
					list.Add(new UnlockData(UnlockType.Sticker, id));
			}

			string[] wheelList = json.ContainsKey("Wheel") ? json.ToArray<string>("Wheel") : null;
			if (wheelList != null && wheelList.Length > 0)
			{
				foreach (var id in wheelList)
					list.Add(new UnlockData(UnlockType.Wheel, id));
			}

			string[] ledList = json.ContainsKey("LEDPattern") ? json.ToArray<string>("LEDPattern") : null;
			if (ledList != null && ledList.Length > 0)
			{
				foreach (var id in ledList)
					list.Add(new UnlockData(UnlockType.LEDPattern, id));
			}

			string[] titleList = json.ContainsKey("Title") ? json.ToArray<string>("Title") : null;
			if (titleList != null && titleList.Length > 0)
			{
				foreach (var id in titleList)
					list.Add(new UnlockData(UnlockType.Title, id));
			}

			string[] challengeCarList = json.ContainsKey("challenge_car") ? json.ToArray<string>("challenge_car") : null;
			if (challengeCarList != null && challengeCarList.Length > 0)
			{
				foreach (var id in challengeCarList)
				{
					UnlockCondition condition;
					int conditionParam;
					// The condition is looked up in the DataMgr singleton's TeamConfig. If that
					// config has no entry for this level and ID, the unlock has no condition and a
					// parameter of -1.
					ParseCondition(Level, ISingleton<DataMgr>.Inst.TeamConfig.ChallengeCar_Condition, id, out condition, out conditionParam);
					list.Add(new UnlockData(UnlockType.ChallengeCar, id, condition, conditionParam));
				}
			}

			string[] challengeStageList = json.ContainsKey("challenge_stage") ? json.ToArray<string>("challenge_stage") : null;
			if (challengeStageList != null && challengeStageList.Length > 0)
			{
				foreach (var id in challengeStageList)
				{
					UnlockCondition condition;
					int conditionParam;
					ParseCondition(Level, ISingleton<DataMgr>.Inst.TeamConfig.ChallengeStage_Condition, id, out condition, out conditionParam);
					list.Add(new UnlockData(UnlockType.ChallengeStage, id, condition, conditionParam));
				}
			}

			string specialCar = json.fields.ContainsKey("use_special_car") ? json.ToString("use_special_car") : null;
			if (!string.IsNullOrEmpty(specialCar))
				list.Add(new UnlockData(UnlockType.UseSpecialCar, specialCar));

			UnlocContent = list.ToArray();
		}

		/// <summary>
		/// A level with no recognised unlock keys gives an empty array and is rejected by
		/// TeamConfig.Setup.
		/// </summary>
		public bool IsValid()
		{
			return UnlocContent != null && UnlocContent.Length > 0;
		}

		public enum UnlockType : byte
		{
			None,
			AddBuff,
			CanBuyTeamChallenge,
			AddMemberCountMax,
			LogoTrimming,
			LogoPattern,
			LogoFrame,
			LicensePlate,
			PhotoFrame,
			Paint,
			Sticker,
			Wheel,
			LEDPattern,
			Title,
			ChallengeCar,
			ChallengeStage,
			UseSpecialCar,
			Automotive,
		}

		public struct UnlockData
		{
			public readonly UnlockType Type;
			public readonly object Data;
			public readonly UnlockCondition Condition;
			public readonly int ConditionParam;

			public UnlockData(UnlockType type, object data, UnlockCondition condition, int conditionParam)
			{
				Type = type;
				Data = data;
				Condition = condition;
				ConditionParam = conditionParam;
			}

			/// <summary>
			/// Unconditional entries use None and a parameter of -1, the same defaults
			/// ParseCondition returns when it finds no match.
			/// </summary>
			public UnlockData(UnlockType type, object data)
				: this(type, data, UnlockCondition.None, -1)
			{ }
		}

		public enum UnlockCondition : Byte
		{
			None,
			TeamMemberNum,
		}

		/// <summary>
		/// Lazily yields the Data of matching entries in stored order. On a default instance
		/// UnlocContent is null, so enumerating would throw.
		/// </summary>
		public IEnumerable<object> GetData(UnlockType type)
		{
			foreach (var unlockData in UnlocContent)
				if (unlockData.Type == type)
					yield return unlockData.Data;
		}

		/// <summary>
		/// The outputs keep the None and -1 defaults unless both the level and the ID are found in
		/// checkData.
		/// </summary>
		static void ParseCondition(int level, Dictionary<int, Dictionary<string, Tuple<UnlockCondition, int>>> checkData, string id, out UnlockCondition condition, out int conditionParam)
		{
			condition = UnlockCondition.None;
			conditionParam = -1;

			Dictionary<string, Tuple<UnlockCondition, int>> set = null;
			if (!checkData.TryGetValue(level, out set))
				return;

			Tuple<UnlockCondition, int> tuple = null;
			if (!set.TryGetValue(id, out tuple))
				return;

			condition = tuple.Item1;
			conditionParam = tuple.Item2;
		}
	}

	public struct TeamBuffSetting
	{
		public int SDCoinUp;
		public int TeamExpUp;

		public void Setup(JSON json)
		{
			SDCoinUp = json.ToInt("sd_coin");
			TeamExpUp = json.ToInt("team_exp");
		}
	}

	public struct TeamBuff
	{
		public string ID;
		public CurrencyType Currency;
		public int Price;
		public TeamBuffSetting Buff;
		public int BuyDayMax;

		/// <summary>
		/// The buff fields are read from the same object as the item fields. days_max defaults to
		/// 7. A currency other than diamond logs an error and returns false, after the fields have
		/// already been filled.
		/// </summary>
		public bool Setup(JSON json)
		{
			ID = json.ToString("id");
			Currency = (CurrencyType)json.ToInt("currency");
			Price = json.ToInt("price");
			Buff.Setup(json);
			if (json.fields.ContainsKey("days_max"))
				BuyDayMax = json.ToInt("days_max");
			else
				BuyDayMax = 7;
			if (Currency != CurrencyType.Diamond)
			{
				Debug.LogError("Team buff currency must be diamond");
				return false;
			}
			return true;
		}
	}
}
