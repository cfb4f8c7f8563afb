// Stand-in for the game's server side (not the real server): cid "appCid_Gashapon", the gacha
// machines. The machines, their prices and prize pools are in the settings ("gacha_machines"); a
// draw is picked with real randomness, charged to the player and its prizes given into the account.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class GashaponService : CmdService
	{
		/// <summary>Error "EE": the machine is gone or has ended.</summary>
		public const int ErrNoMachine = 3;
		/// <summary>Error "EE": the machine has no such price.</summary>
		public const int ErrNoPrice = 4;
		/// <summary>Error "EE": not enough of the machine's currency.</summary>
		public const int ErrNotEnough = 5;
		/// <summary>Error "EE": the player does not meet the machine's limit (1: in a team).</summary>
		public const int ErrLimit = 8;

		public GashaponService(Server server) : base(server, "appCid_Gashapon", 17)
		{
			On("appCmd_GetGashaonMachines", 1, GetMachines);
			On("appCmd_BuyGashapon", 2, BuyGashapon);
		}

		private JArray Machines { get { return (JArray)Settings["gacha_machines"]; } }

		private static bool Running(JToken machine)
		{
			return !(bool)machine["event_limit"] || (long)machine["expire_time"] > GameState.UnixNow;
		}

		/// <summary>A chance as the client shows it: "12.5%".</summary>
		private static string Chance(double weight, double total)
		{
			return Math.Round(weight * 100 / total, 2) + "%";
		}

		/// <summary>
		/// {} -> {machine_list[{machine_id, event_limit, expire_time, entry_pic, bg_pic, currency_type,
		/// price_list[{draw_count, amount}], rare_list[{rare, chance}], all_win_list[{id, type, owner,
		/// amount, rare, chance}], limit}]} for the machines still running.
		/// </summary>
		private JObject GetMachines(Account account, JObject data)
		{
			var list = new JArray();
			foreach (JToken m in Machines.Where(Running))
			{
				JArray prizes = (JArray)m["prizes"];
				double total = prizes.Sum(p => (double)p["weight"]);
				list.Add(new JObject
				{
					["machine_id"] = m["machine_id"],
					["event_limit"] = m["event_limit"],
					["expire_time"] = m["expire_time"],
					["entry_pic"] = m["entry_pic"],
					["bg_pic"] = m["bg_pic"],
					["currency_type"] = m["currency_type"],
					["price_list"] = m["price_list"].DeepClone(),
					["rare_list"] = new JArray(prizes.GroupBy(p => (int)p["rare"]).OrderBy(g => g.Key).Select(g =>
						new JObject { ["rare"] = g.Key, ["chance"] = Chance(g.Sum(p => (double)p["weight"]), total) })),
					["all_win_list"] = new JArray(prizes.Select(p => new JObject
					{
						["id"] = p["id"],
						["type"] = p["type"],
						["owner"] = p["owner"],
						["amount"] = p["amount"],
						["rare"] = p["rare"],
						["chance"] = Chance((double)p["weight"], total),
					})),
					["limit"] = m["limit"],
				});
			}
			return Ok(new JObject { ["machine_list"] = list });
		}

		/// <summary>
		/// {machine_id, price_id} -> {reward_list[{id, type, owner, amount, rare, is_new,
		/// replace_currency, replace_amount}], player_profile{ark_id, sDCoin, diamond,
		/// diamond_consume, dd_coin}}. The price (index into price_list) is charged, then each draw
		/// picks a prize by weight; a car the player owns already is given as the machine's
		/// replacement currency instead.
		/// </summary>
		private JObject BuyGashapon(Account account, JObject data)
		{
			string id = (string)Need(data, "machine_id");
			JToken machine = Machines.FirstOrDefault(m => (string)m["machine_id"] == id);
			if (machine == null || !Running(machine))
				throw new BusinessError(ErrNoMachine);
			int priceId = (int)Need(data, "price_id");
			JArray prices = (JArray)machine["price_list"];
			if (priceId < 0 || priceId >= prices.Count)
				throw new BusinessError(ErrNoPrice);
			if ((int)machine["limit"] == 1 && server.State.TeamOf(account) == null)
				throw new BusinessError(ErrLimit);

			string field = ItemStoreService.CurrencyField[(int)machine["currency_type"]];
			long cost = (long)prices[priceId]["amount"];
			if ((long)account.Profile[field] < cost)
				throw new BusinessError(ErrNotEnough);
			account.Profile[field] = (long)account.Profile[field] - cost;
			if (field == "diamond")
				account.Profile["diamond_Consume"] = ((long?)account.Profile["diamond_Consume"] ?? 0) + cost;

			JArray prizes = (JArray)machine["prizes"];
			double total = prizes.Sum(p => (double)p["weight"]);
			JToken replace = machine["replace"];
			var rewards = new JArray();
			for (int n = (int)prices[priceId]["draw_count"]; n > 0; n--)
			{
				double roll = Random.Shared.NextDouble() * total;
				JToken prize = prizes.Last;
				foreach (JToken p in prizes)
				{
					roll -= (double)p["weight"];
					if (roll < 0)
					{
						prize = p;
						break;
					}
				}
				int rare = (int)prize["rare"];
				var reward = new JObject
				{
					["id"] = prize["id"],
					["type"] = prize["type"],
					["owner"] = prize["owner"],
					["amount"] = prize["amount"],
					["rare"] = rare,
					["is_new"] = false,
					["replace_currency"] = 0,
					["replace_amount"] = 0,
				};
				if (ItemStoreService.OwnsOnce(account, (int)prize["type"], (string)prize["id"], (string)prize["owner"] ?? ""))
				{
					int currency = (int)replace["currency_type"];
					long amount = (long)replace["amount_by_rare"][rare];
					account.Profile[ItemStoreService.CurrencyField[currency]] = (long)account.Profile[ItemStoreService.CurrencyField[currency]] + amount;
					reward["replace_currency"] = currency;
					reward["replace_amount"] = amount;
				}
				else
				{
					ItemStoreService.Give(account, Settings, (int)prize["type"], (string)prize["id"], (string)prize["owner"] ?? "", 1);
					reward["is_new"] = true;
				}
				rewards.Add(reward);
			}

			return Ok(new JObject
			{
				["reward_list"] = rewards,
				["player_profile"] = new JObject
				{
					["ark_id"] = account.ArkId,
					["sDCoin"] = account.Profile["sdCoin"],
					["diamond"] = account.Profile["diamond"],
					["diamond_consume"] = account.Profile["diamond_Consume"],
					["dd_coin"] = account.Profile["dd_coin"],
				},
			});
		}
	}
}
