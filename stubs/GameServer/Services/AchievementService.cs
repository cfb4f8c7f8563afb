// Stand-in for the game's server side (not the real server): cid "appCid_Achievement", the daily
// login reward (once per game day, which starts at 00:00 UTC+8).
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class AchievementService : CmdService
	{
		public AchievementService(Server server) : base(server, "appCid_Achievement", 4)
		{
			On("appCmd_AchievementLoginReward", 1, AchievementLoginReward);
		}

		/// <summary>
		/// The first call of a game day grants the reward from the settings and adds it to the
		/// profile; later calls that day grant nothing. next_reward_seconds runs to the next day.
		/// </summary>
		private JObject AchievementLoginReward(Account account, JObject data)
		{
			var now = GameState.Utc8Now;
			string today = now.ToString("yyyyMMdd");
			var rewards = new JArray();
			if (account.LastDailyRewardDay != today)
			{
				account.LastDailyRewardDay = today;
				JObject reward = (JObject)Settings["daily_reward"];
				int count = (int)reward["item_count"];
				string field = (string)reward["profile_field"];
				account.Profile[field] = (long)account.Profile[field] + count;
				rewards.Add(new JObject
				{
					["item_id"] = reward["item_id"],
					["item_owner"] = string.Empty,
					["item_count"] = count,
					["item_type"] = reward["item_type"],
					["is_trial_convert_sd_coin"] = false,
					["is_full"] = false,
				});
			}
			return Ok(new JObject
			{
				["reward_item_list"] = rewards,
				["next_reward_seconds"] = (int)(now.Date.AddDays(1) - now).TotalSeconds + 1,
			});
		}
	}
}
