// Stand-in for the game's server side (not the real server): cid "appCid_Result", the stages of a
// game mode, the player's race records and the boosts running in each game mode.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class ResultService : CmdService
	{
		/// <summary>The boosts with a factor; "car_all_max" is a flag.</summary>
		static readonly string[] rateBuffs = { "sd_coin", "car_exp", "partner_exp", "team_exp", "n2o_restore" };

		public ResultService(Server server) : base(server, "appCid_Result", 12)
		{
			On("appCmd_GetStageList", 1, GetStageList);
			On("appCmd_GetRaceResult", 2, GetRaceResult);
			On("appCmd_GetBuffResult", 3, GetBuffResult);
		}

		/// <summary>
		/// {mode}: data {"&lt;mode&gt;": [stage ids]}.
		/// </summary>
		private JObject GetStageList(Account account, JObject data)
		{
			string mode = ((int)Need(data, "mode")).ToString();
			return Ok(new JObject { [mode] = Settings["stages"][mode]?.DeepClone() ?? new JArray() });
		}

		/// <summary>
		/// {mode}: data {"&lt;mode&gt;": {stage: {car: best time}}}.
		/// </summary>
		private JObject GetRaceResult(Account account, JObject data)
		{
			string mode = ((int)Need(data, "mode")).ToString();
			return Ok(new JObject { [mode] = account.RaceResults[mode]?.DeepClone() ?? new JObject() });
		}

		/// <summary>
		/// data {"&lt;mode&gt;": {boost: {Item, Vip, Team, Total}, car_all_max: 0|1}} for each mode boosts
		/// apply to: Item is the factor of the held boost items on auto use, Vip that of a running
		/// VIP, Total their product.
		/// </summary>
		private JObject GetBuffResult(Account account, JObject data)
		{
			JObject effects = (JObject)Settings["consume_effects"];
			var active = account.ConsumeItems.Properties()
				.Where(p => (int)p.Value["count"] > 0 && (int)p.Value["auto_use"] == 1 && effects[p.Name]?["buff"] != null)
				.Select(p => effects[p.Name]).ToList();
			bool vip = account.VipExpire > GameState.UnixNow;

			var buffs = new JObject();
			foreach (string key in rateBuffs)
			{
				double item = active.Where(e => (string)e["buff"] == key).Select(e => (double)e["rate"]).DefaultIfEmpty(1).Max();
				double vipRate = vip ? (double?)Settings["vip_buff"][key] ?? 1 : 1;
				buffs[key] = new JObject { ["Item"] = item, ["Vip"] = vipRate, ["Team"] = 1, ["Total"] = System.Math.Round(item * vipRate, 4) };
			}
			buffs["car_all_max"] = active.Any(e => (string)e["buff"] == "car_all_max") ? 1 : 0;

			var reply = new JObject();
			foreach (JToken mode in Settings["buff_modes"])
				reply[(string)mode] = buffs.DeepClone();
			return Ok(reply);
		}
	}
}
