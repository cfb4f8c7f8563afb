// Stand-in for the game's server side (not the real server): cid "appCid_Car", the player's cars,
// their fitted parts (OutfitCurrent) and their custom outfit slots (OutfitList).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class CarService : CmdService
	{
		/// <summary>Error "EE": a car the player does not own.</summary>
		public const int ErrCarNotOwned = 11;
		/// <summary>Error "EE": a custom outfit slot the car does not have.</summary>
		public const int ErrNoOutfitSlot = 12;
		/// <summary>Error "EE": a part the player does not have for this car.</summary>
		public const int ErrNotCarPart = 13;

		/// <summary>The outfit key of each part item type (the client's ItemType numbers).</summary>
		public static readonly Dictionary<int, string> SlotByType = new Dictionary<int, string>
		{
			{ 10, "Paint" }, { 11, "Decal" }, { 12, "Sticker" }, { 13, "Glass" },
			{ 20, "HeadLight" }, { 21, "TailLight" }, { 22, "Wheel" }, { 23, "Caliper" }, { 24, "Wing" },
			{ 25, "LEDPattern" }, { 26, "LEDColor" }, { 27, "LicensePlate" },
			{ 28, "Speedometer" }, { 29, "Tachometer" }, { 30, "TachometerStyle" },
		};

		public CarService(Server server) : base(server, "appCid_Car", 9)
		{
			On("appCmd_GetPlayerAllCar", 1, GetPlayerAllCar);
			On("appCmd_SetCurrentOutfit", 3, SetCurrentOutfit);
			On("appCmd_SetCustomOutfit", 4, SetCustomOutfit);
			On("appCmd_UseCustomOutfit", 5, UseCustomOutfit);
			On("appCmd_RemoveOutfit", 10, RemoveOutfit);
		}

		/// <summary>
		/// The player's cars (ModelName, CarType, Level, OutfitCurrent, OutfitList, Upgrades, ...).
		/// </summary>
		private JObject GetPlayerAllCar(Account account, JObject data)
		{
			return Ok(new JArray(account.Cars.Select(c => c.DeepClone())));
		}

		private static JObject Car(Account account, JObject data)
		{
			string modelName = (string)Need(data, "model_name");
			JObject car = account.Cars.FirstOrDefault(c => (string)c["ModelName"] == modelName);
			if (car == null)
				throw new BusinessError(ErrCarNotOwned);
			return car;
		}

		private static JObject Slot(JObject car, JToken index)
		{
			JArray slots = (JArray)car["OutfitList"];
			int i = index.Type == JTokenType.Integer ? (int)index : -1;
			if (i < 0 || i >= slots.Count)
				throw new BusinessError(ErrNoOutfitSlot);
			return (JObject)slots[i];
		}

		/// <summary>
		/// Puts each part into its slot of the outfit. A part is one the player owns for this car (or
		/// for any car), or one already on the car, such as the paint it was bought in.
		/// </summary>
		private static void Fit(Account account, JObject outfit, JObject car, JToken parts)
		{
			JArray list = parts as JArray;
			if (list == null)
				throw new BusinessError(ErrBadRequest);
			string modelName = (string)car["ModelName"];
			var onCar = new[] { (JObject)car["OutfitCurrent"] }.Concat(((JArray)car["OutfitList"]).Cast<JObject>())
				.SelectMany(o => o.Properties()).Where(p => (string)p.Value != "").ToList();
			var changes = new List<KeyValuePair<string, string>>();
			foreach (string id in list.Select(p => (string)p))
			{
				JObject item = account.Inventory.FirstOrDefault(i => (string)i["id"] == id
					&& ((string)i["owner"] == modelName || string.IsNullOrEmpty((string)i["owner"])));
				string slot = null;
				if (item != null)
					SlotByType.TryGetValue((int)item["type"], out slot);
				else
					slot = onCar.Where(p => (string)p.Value == id).Select(p => p.Name).FirstOrDefault();
				if (slot == null)
					throw new BusinessError(ErrNotCarPart);
				changes.Add(new KeyValuePair<string, string>(slot, id));
			}
			foreach (var change in changes)
				outfit[change.Key] = change.Value;
		}

		/// <summary>{model_name, outfit_list}: fits the parts on the car as it is now.</summary>
		private JObject SetCurrentOutfit(Account account, JObject data)
		{
			JObject car = Car(account, data);
			Fit(account, (JObject)car["OutfitCurrent"], car, Need(data, "outfit_list"));
			return Ok();
		}

		/// <summary>{outfit_id, model_name, outfit_list}: fits the parts in one custom outfit slot.</summary>
		private JObject SetCustomOutfit(Account account, JObject data)
		{
			JObject car = Car(account, data);
			Fit(account, Slot(car, Need(data, "outfit_id")), car, Need(data, "outfit_list"));
			return Ok();
		}

		/// <summary>{outfit_id, model_name}: the car takes the parts of that custom outfit slot.</summary>
		private JObject UseCustomOutfit(Account account, JObject data)
		{
			JObject car = Car(account, data);
			car["OutfitCurrent"] = Slot(car, Need(data, "outfit_id")).DeepClone();
			return Ok();
		}

		/// <summary>
		/// {model_name, type_list, custom_id?}: empties the slots of those part types, in the custom
		/// outfit slot when custom_id is given, else on the car as it is now.
		/// </summary>
		private JObject RemoveOutfit(Account account, JObject data)
		{
			JObject car = Car(account, data);
			JObject outfit = data["custom_id"] == null ? (JObject)car["OutfitCurrent"] : Slot(car, data["custom_id"]);
			JArray types = Need(data, "type_list") as JArray;
			if (types == null)
				throw new BusinessError(ErrBadRequest);
			var slots = new List<string>();
			foreach (JToken type in types)
			{
				string slot;
				if (type.Type != JTokenType.Integer || !SlotByType.TryGetValue((int)type, out slot))
					throw new BusinessError(ErrBadRequest);
				slots.Add(slot);
			}
			foreach (string slot in slots)
				outfit[slot] = "";
			return Ok();
		}
	}
}
