// Stand-in for the game's server side (not the real server): cid "appCid_ItemStore", the item store
// (its summary for the store entry page, the products on sale, buying, seen marks, equipping).
using System.Collections.Generic;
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
			On("appCmd_GetList", 1, GetList);
			On("appCmd_BuyItem", 5, BuyItem);
			On("appCmd_GetInfo", 3, GetInfo);
			On("appCmd_SetViewLogReply", 8, SetViewLogReply);
			On("appCmd_ChangeItem", 9, ChangeItem);
		}

		/// <summary>ItemType.Car and ItemType.VIP on the client.</summary>
		public const int TypeCar = 1, TypeVip = 40;

		/// <summary>ItemType.Buff and ItemType.Special on the client: consumables, held by count.</summary>
		public const int TypeBuff = 46, TypeSpecial = 49;

		/// <summary>CarSelectType on the client: Default (a car one may look at), Once (a car the player owns for good).</summary>
		public const string CarDefault = "0", CarOnce = "6";

		/// <summary>Error "EE": the item is owned already (or the VIP time is at its limit).</summary>
		public const int ErrOwned = 20, ErrVipLimit = 22;

		/// <summary>Error "EE": not enough of the price's currency.</summary>
		public const int ErrNotEnoughMoney = 35;

		/// <summary>Profile field of each price currency (ProductProfile.PriceType: 1 SD coin, 2 diamond, 3 DD coin).</summary>
		public static readonly IReadOnlyDictionary<int, string> CurrencyField = new Dictionary<int, string> { { 1, "sdCoin" }, { 2, "diamond" }, { 3, "dd_coin" } };

		/// <summary>The catalogue (ServerSettings.json "store_products"): the client's product fields plus type, owner, hint.</summary>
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
				["car_select_list"] = CarList(account, account.Cars.Select(c => (string)c["ModelName"]).Concat(OwnersOf(10, 30))),
				["exchange_car_list"] = CarList(account, OwnersOf(510, 530)),
				["button_msg"] = buttonMsg,
				["button_tag"] = buttonTag,
				["vip_time"] = account.VipExpire > GameState.UnixNow ? account.VipExpire : 0,
			});
		}

		/// <summary>The cars that products of the item types from..to fit (car parts: 10-30, exchange car parts: 510-530).</summary>
		private IEnumerable<string> OwnersOf(int from, int to)
		{
			return Products.Where(p => (int)p["type"] >= from && (int)p["type"] <= to).Select(p => (string)p["owner"]);
		}

		/// <summary>[{car, own, type, counts, time}] of those cars, each once: own 1 for the player's cars.</summary>
		private static JArray CarList(Account account, IEnumerable<string> cars)
		{
			return new JArray(cars.Where(c => !string.IsNullOrEmpty(c)).Distinct().Select(c =>
			{
				bool own = account.Cars.Any(x => (string)x["ModelName"] == c);
				return new JObject { ["car"] = c, ["own"] = own ? 1 : 0, ["type"] = own ? CarOnce : CarDefault, ["counts"] = 0, ["time"] = 0 };
			}));
		}

		/// <summary>
		/// {type, cash_type?, owner?:[car ids]} -> {"&lt;type&gt;": [product]}: the products of that type
		/// (of those cars when owners are given), each with the player's isOwn and isHint.
		/// </summary>
		private JObject GetList(Account account, JObject data)
		{
			int type = (int)Need(data, "type");
			var owners = data["owner"] is JArray list ? list.Select(o => (string)o).ToList() : null;
			var items = new JArray();
			foreach (JObject p in Products.Where(p => (int)p["type"] == type && (owners == null || owners.Contains((string)p["owner"] ?? ""))))
			{
				JObject item = (JObject)p.DeepClone();
				item["isOwn"] = OwnedCount(account, p);
				item["isHint"] = (bool?)p["hint"] == true && !account.ViewedProducts.Contains("1:" + p["id"]) ? 1 : 0;
				items.Add(item);
			}
			return Ok(new JObject { [type.ToString()] = items });
		}

		/// <summary>How many of the product's first item the player holds.</summary>
		private static int OwnedCount(Account account, JToken product)
		{
			return OwnedCount(account, ItemTypeOf((int)product["type"]), (string)product["content"][0]["itemID"], (string)product["owner"] ?? "");
		}

		/// <summary>How many of the item the player holds: cars in the garage, the count of a consumable held, else inventory entries of its type.</summary>
		public static int OwnedCount(Account account, int itemType, string itemId, string owner)
		{
			if (itemType == TypeCar)
				return account.Cars.Count(c => (string)c["ModelName"] == itemId);
			if (IsConsumable(itemType))
				return (int?)account.ConsumeItems[itemId]?["count"] ?? 0;
			return account.Inventory.Count(i => (string)i["id"] == itemId && (int)i["type"] == itemType && (string)i["owner"] == owner);
		}

		/// <summary>Whether the player holds the item already and can have it only once: anything but VIP days, consumables and currencies.</summary>
		public static bool OwnsOnce(Account account, int itemType, string itemId, string owner)
		{
			return !IsConsumable(itemType) && OwnedCount(account, itemType, itemId, owner) > 0;
		}

		/// <summary>
		/// {item_list:[{id, owner?, paint}], use_currency2, ...} -> the product (or one of its
		/// count_select_list amounts) is paid in its currency (currency2 when use_currency2) at its
		/// sale price and its content given (Give); a car's paint must be one of its car_paint, by
		/// default the first. Replies the balances, the inventory ids of that type and, for VIP, vip_time.
		/// </summary>
		private JObject BuyItem(Account account, JObject data)
		{
			JObject wanted = (JObject)((JArray)Need(data, "item_list")).FirstOrDefault() ?? throw new BusinessError(ErrBadRequest);
			JObject product = (JObject)Products.Concat(Products.SelectMany(p => p["count_select_list"] ?? new JArray()))
				.FirstOrDefault(p => (string)p["id"] == (string)wanted["id"]) ?? throw new BusinessError(ErrBadRequest);
			int type = (int)product["type"];
			JToken price = (bool?)data["use_currency2"] == true ? product["currency2"] : product;
			string field;
			if (price == null || !CurrencyField.TryGetValue((int)price["currency"], out field))
				throw new BusinessError(ErrBadRequest);
			string paint = (string)wanted["paint"];
			if (type == TypeCar && !string.IsNullOrEmpty(paint) && !(product["car_paint"]?.Any(p => (string)p == paint) ?? false))
				throw new BusinessError(ErrBadRequest);
			if (OwnsOnce(account, ItemTypeOf(type), (string)product["content"][0]["itemID"], (string)product["owner"] ?? ""))
				throw new BusinessError(ErrOwned);
			long days = product["content"].Sum(c => (long)c["itemCount"]);
			if (type == TypeVip && System.Math.Max(account.VipExpire, GameState.UnixNow) + days * 86400 > GameState.UnixNow + (long)Settings["vip"]["max_days"] * 86400)
				throw new BusinessError(ErrVipLimit);
			long cost = (long?)price["sale"] ?? (long)price["price"];
			if ((long)account.Profile[field] < cost)
				throw new BusinessError(ErrNotEnoughMoney);

			account.Profile[field] = (long)account.Profile[field] - cost;
			if (field == "diamond")
				account.Profile["diamond_Consume"] = (long)account.Profile["diamond_Consume"] + cost;
			if (type == TypeCar && string.IsNullOrEmpty(paint))
				paint = (string)product["car_paint"]?.FirstOrDefault();
			foreach (JToken content in product["content"])
				Give(account, Settings, ItemTypeOf(type), (string)content["itemID"], (string)product["owner"] ?? "", (long)content["itemCount"], paint);
			var reply = new JObject();
			if (type == TypeVip)
				reply["vip_time"] = account.VipExpire;
			reply["sDCoin"] = account.Profile["sdCoin"];
			reply["diamond"] = account.Profile["diamond"];
			reply["dd_coin"] = account.Profile["dd_coin"];
			reply["inventory"] = new JArray(account.Inventory.Where(i => (int)i["type"] == ItemTypeOf(type)).Select(i => (string)i["id"]));
			return Ok(reply);
		}

		/// <summary>
		/// Gives count of an item of that item type, as the store and the mail give it: a car to the
		/// garage (in the paint, when one is given), count VIP days to the VIP end, count boosts or
		/// special items to the consumables held, a currency's count to its profile field, anything
		/// else (a part for the owner car, a cosmetic) to the inventory.
		/// </summary>
		public static void Give(Account account, ServerSettings settings, int itemType, string itemId, string owner, long count, string paint = null)
		{
			string field;
			if (itemType == TypeCar)
			{
				JObject car = GameState.NewCar(itemId, settings);
				if (!string.IsNullOrEmpty(paint))
					car["OutfitCurrent"]["Paint"] = paint;
				account.Cars.Add(car);
			}
			else if (itemType == TypeVip)
				account.VipExpire = System.Math.Max(account.VipExpire, GameState.UnixNow) + count * 86400;
			else if (IsConsumable(itemType))
			{
				JObject held = (JObject)account.ConsumeItems[itemId] ?? new JObject { ["count"] = 0, ["auto_use"] = 0 };
				held["count"] = (long)held["count"] + count;
				account.ConsumeItems[itemId] = held;
			}
			else if (currencyByItemType.TryGetValue(itemType, out field))
				account.Profile[field] = (long)account.Profile[field] + count;
			else
				account.Inventory.Add(new JObject { ["id"] = itemId, ["type"] = itemType, ["owner"] = owner });
		}

		/// <summary>Profile field of each currency item type (Diamond 70, SdCoin 71, DdCoin 72).</summary>
		static readonly Dictionary<int, string> currencyByItemType = new Dictionary<int, string> { { 70, "diamond" }, { 71, "sdCoin" }, { 72, "dd_coin" } };

		/// <summary>Boosts and special items, bought in the store or the exchange.</summary>
		private static bool IsConsumable(int productType)
		{
			return ItemTypeOf(productType) == TypeBuff || ItemTypeOf(productType) == TypeSpecial;
		}

		/// <summary>An exchange product's type (Exchange_X, 5xx) is its item's type X plus 500.</summary>
		private static int ItemTypeOf(int productType)
		{
			return productType > 500 ? productType - 500 : productType;
		}

		/// <summary>
		/// {type: 1 hint | 2 unlock, view_list:[product ids]}: the player has seen those marks.
		/// </summary>
		private JObject SetViewLogReply(Account account, JObject data)
		{
			int type = (int)Need(data, "type");
			foreach (JToken id in (JArray)Need(data, "view_list"))
			{
				string key = type + ":" + id;
				if (!account.ViewedProducts.Contains(key))
					account.ViewedProducts.Add(key);
			}
			return Ok();
		}

		/// <summary>
		/// {id, owner, remove}: puts an owned cosmetic on (or takes it off) the player's profile
		/// field of its type.
		/// </summary>
		private JObject ChangeItem(Account account, JObject data)
		{
			string id = (string)Need(data, "id");
			JObject item = account.Inventory.FirstOrDefault(i => (string)i["id"] == id) ?? throw new BusinessError(ErrBadRequest);
			string field = (string)Settings["equip_fields"][(string)item["type"]] ?? throw new BusinessError(ErrBadRequest);
			JObject target = account.Profile;
			string[] path = field.Split('.');
			for (int i = 0; i < path.Length - 1; i++)
				target = (JObject)target[path[i]];
			target[path[path.Length - 1]] = (bool?)data["remove"] == true ? "" : id;
			return Ok();
		}
	}
}
