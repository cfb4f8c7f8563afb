// Stand-in for the game's server side (not the real server): cid "appCid_Player", the settings the
// arcade reads from the player profile: the race-car line-up and the quick-start shortcut.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class PlayerGarageService : CmdService
	{
		/// <summary>The client's DataMgr.RaceCarMax.</summary>
		public const int RaceCarMax = 6;

		/// <summary>Error "EE": a car the player does not own.</summary>
		public const int ErrCarNotOwned = 11;
		/// <summary>Error "EE": a line-up that is empty, too long or names a car twice.</summary>
		public const int ErrRaceListSize = 22;

		public PlayerGarageService(Server server) : base(server, "appCid_Player", 2)
		{
			On("appCmd_SetRaceList", 4, SetRaceList);
			On("appCmd_SetShortcut", 5, SetShortcut);
		}

		private static bool Owns(Account account, string modelName)
		{
			return account.Cars.Any(c => (string)c["ModelName"] == modelName);
		}

		/// <summary>
		/// {car_list:[model name]}: the line-up in race order, 1 to RaceCarMax owned cars, each once.
		/// </summary>
		private JObject SetRaceList(Account account, JObject data)
		{
			JArray list = Need(data, "car_list") as JArray;
			if (list == null)
				throw new BusinessError(ErrBadRequest);
			string[] cars = list.Select(c => (string)c).ToArray();
			if (cars.Length == 0 || cars.Length > RaceCarMax || cars.Distinct().Count() != cars.Length)
				throw new BusinessError(ErrRaceListSize);
			if (cars.Any(c => !Owns(account, c)))
				throw new BusinessError(ErrCarNotOwned);
			account.Profile["RaceListCar"] = new JArray(cars);
			return Ok();
		}

		/// <summary>
		/// The 14 shortcut fields, kept in the profile's ShortCut under the client's ShortCutInfo
		/// names; a default car, when one is named, must be owned.
		/// </summary>
		private JObject SetShortcut(Account account, JObject data)
		{
			string defaultCar = (string)data["default_car"] ?? string.Empty;
			if (defaultCar.Length > 0 && !Owns(account, defaultCar))
				throw new BusinessError(ErrCarNotOwned);
			account.Profile["ShortCut"] = new JObject
			{
				["Enable"] = (bool)Need(data, "enable"),
				["Tuning"] = (bool)Need(data, "tuning"),
				["GameMode"] = (int)Need(data, "mode"),
				["CarSelect"] = (bool)Need(data, "car_select"),
				["DefaultCar"] = defaultCar,
				["UseGearType"] = (bool)Need(data, "use_gear_type"),
				["GearType"] = (int)Need(data, "gear_type"),
				["Camera"] = (int)Need(data, "camera"),
				["Graphics"] = (bool)Need(data, "graphics"),
				["DriveAssist"] = (bool)Need(data, "drive_assist"),
				["FirstPersonHudStyleIdx"] = (int)Need(data, "first_person_hud_style_idx"),
				["TakePhoto"] = (bool)Need(data, "take_photo"),
				["ShowPlayerPhotoFront"] = (bool)Need(data, "show_player_photo_front"),
				["ShowPlayerPhotoBack"] = (bool)Need(data, "show_player_photo_back"),
			};
			return Ok();
		}
	}
}
