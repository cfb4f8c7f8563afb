// Stand-in for the game's server side (not the real server): cid "appCid_ItemStore", the consumable
// items (boosts used automatically in races, car/partner level items, the rename item).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class ConsumeItemService : CmdService
	{
		/// <summary>Error "EE": the player holds none of the item.</summary>
		public const int ErrNotHeld = 20;
		/// <summary>Error "EE": the item cannot do that (auto use of a non-boost, use of a boost).</summary>
		public const int ErrWrongUse = 21;
		/// <summary>Error "EE": the car or partner is not the player's.</summary>
		public const int ErrNotOwned = 22;
		/// <summary>Error "EE": the car or partner is at the level the item gives already.</summary>
		public const int ErrMaxLevel = 23;
		/// <summary>Error "EE": the new name is empty, too long or holds a banned word.</summary>
		public const int ErrBadName = 24;

		public ConsumeItemService(Server server) : base(server, "appCid_ItemStore", 6)
		{
			On("appCmd_GetConsumeItem", 8, GetConsumeItem);
			On("appCmd_SetConsumeItem", 9, SetConsumeItem);
			On("appCmd_UseConsumeItem", 10, UseConsumeItem);
		}

		/// <summary>
		/// data: {itemId: {count, auto_use}} of the items held.
		/// </summary>
		private JObject GetConsumeItem(Account account, JObject data)
		{
			return Ok(new JObject(account.ConsumeItems.Properties().Where(p => (int)p.Value["count"] > 0)));
		}

		/// <summary>
		/// {auto_use: {id: 0|1}}: only held boosts are used automatically.
		/// </summary>
		private JObject SetConsumeItem(Account account, JObject data)
		{
			JObject autoUse = Need(data, "auto_use") as JObject;
			if (autoUse == null)
				throw new BusinessError(ErrBadRequest);
			foreach (JProperty p in autoUse.Properties())
			{
				if (Effect(p.Name)["buff"] == null)
					throw new BusinessError(ErrWrongUse);
				Held(account, p.Name);
			}
			foreach (JProperty p in autoUse.Properties())
				account.ConsumeItems[p.Name]["auto_use"] = (int)p.Value == 1 ? 1 : 0;
			return Ok();
		}

		/// <summary>
		/// {id, car, partner, name}: the car item sets the car's level, the partner item the
		/// partner's, the rename item the driver's name; one item is spent. data.count: how many are
		/// left.
		/// </summary>
		private JObject UseConsumeItem(Account account, JObject data)
		{
			string id = (string)Need(data, "id");
			JObject effect = Effect(id);
			JObject item = Held(account, id);
			if (effect["car_level"] != null)
			{
				JObject car = account.Cars.FirstOrDefault(c => (string)c["ModelName"] == (string)data["car"]);
				if (car == null)
					throw new BusinessError(ErrNotOwned);
				if ((int)car["Level"] >= (int)effect["car_level"])
					throw new BusinessError(ErrMaxLevel);
				car["Level"] = effect["car_level"];
			}
			else if (effect["partner_level"] != null)
			{
				string partner = (string)data["partner"] ?? "";
				JObject partners = (JObject)account.Profile["Partners"];
				if (!account.Profile["RaceListPartner"].Values<string>().Contains(partner) || partners[partner] == null)
					throw new BusinessError(ErrNotOwned);
				if ((int)partners[partner]["Level"] >= (int)effect["partner_level"])
					throw new BusinessError(ErrMaxLevel);
				partners[partner]["Level"] = effect["partner_level"];
			}
			else if (effect["name_max"] != null)
			{
				string name = ((string)data["name"] ?? "").Trim();
				if (name.Length == 0 || name.Length > (int)effect["name_max"]
					|| Settings["ng_words"].Values<string>().Any(w => name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
					throw new BusinessError(ErrBadName);
				account.Profile["Name"] = name;
				account.Profile["raw_name"] = name;
			}
			else
			{
				throw new BusinessError(ErrWrongUse);
			}
			item["count"] = (int)item["count"] - 1;
			return Ok(new JObject { ["count"] = item["count"] });
		}

		private JObject Effect(string id)
		{
			JObject effect = Settings["consume_effects"][id] as JObject;
			if (effect == null)
				throw new BusinessError(ErrWrongUse);
			return effect;
		}

		private static JObject Held(Account account, string id)
		{
			JObject item = account.ConsumeItems[id] as JObject;
			if (item == null || (int)item["count"] <= 0)
				throw new BusinessError(ErrNotHeld);
			return item;
		}
	}
}
