// Stand-in for the game's server side (not the real server): cid "appCid_ItemStore", the item store
// (its summary for the store entry page).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class ItemStoreService : CmdService
	{
		/// <summary>ItemType.SecretarySkin on the client.</summary>
		public const int TypeSecretarySkin = 64;

		public ItemStoreService(Server server) : base(server, "appCid_ItemStore", 6)
		{
			On("appCmd_GetInfo", 3, GetInfo);
		}

		/// <summary>The catalogue: {id, type, owner, hint} per product.</summary>
		private JArray Products { get { return (JArray)Settings["store_products"]; } }

		/// <summary>
		/// {lang} -> products per item type, the owners on sale, the types and ids to hint, the
		/// store entry button texts and tags, and the player's VIP end.
		/// </summary>
		private JObject GetInfo(Account account, JObject data)
		{
			var counts = new JObject();
			foreach (var group in Products.GroupBy(p => (string)p["type"]))
				counts[group.Key] = group.Count();

			var hints = Products.Where(p => (bool?)p["hint"] == true).ToList();
			var hints2 = new JObject();
			foreach (var group in hints.GroupBy(p => (string)p["type"]))
				hints2[group.Key] = new JArray(group.Select(p => (string)p["id"]));

			var buttonMsg = new JObject();
			var buttonTag = new JObject();
			int buttons = (int)Settings["store_entry_buttons"];
			for (int i = 1; i <= buttons; i++)
			{
				buttonMsg["Button" + i] = new JArray();
				buttonTag["Button" + i] = 0;
			}

			return Ok(new JObject
			{
				["store_item_count"] = counts,
				["outfit_all_owner"] = new JArray(Products.Select(p => (string)p["owner"]).Where(o => !string.IsNullOrEmpty(o)).Distinct()),
				["secretary_all_owner"] = new JArray(Products.Where(p => (int)p["type"] == TypeSecretarySkin).Select(p => (string)p["owner"]).Distinct()),
				["hint_icon_list"] = new JArray(hints2.Properties().Select(p => p.Name)),
				["hint_icon_list2"] = hints2,
				["car_select_list"] = new JArray(),
				["exchange_car_list"] = new JArray(),
				["button_msg"] = buttonMsg,
				["button_tag"] = buttonTag,
				["vip_time"] = account.VipExpire > GameState.UnixNow ? account.VipExpire : 0,
			});
		}
	}
}
