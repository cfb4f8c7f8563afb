// Stand-in for the game's server side (not the real server): the in-memory accounts and their game
// data, kept in a file when the server is given one. Callers lock the GameState while they read or change it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Account
	{
		public string ArkId;
		public string AutoId;
		public string AppPlayerId;
		public string DeviceId;
		public string Token;
		public int LoginType;
		public string FromType;
		public string FromId;
		public long LastLoginTime;

		public bool Activated;
		/// <summary>The player profile, keyed as the client's VeldaNo.PlayerProfile fields.</summary>
		public JObject Profile;
		/// <summary>Car records, keyed as the client's appCmd_GetPlayerAllCar reader expects.</summary>
		public List<JObject> Cars = new List<JObject>();
		public List<JObject> Mails = new List<JObject>();
		/// <summary>Consumable items: item id -> {count, auto_use (0|1)}, as appCmd_GetConsumeItem lists them.</summary>
		public JObject ConsumeItems = new JObject();
		/// <summary>Race records: "&lt;GameMode int&gt;" -> stage id -> car id -> best time in seconds.</summary>
		public JObject RaceResults = new JObject();
		/// <summary>Items bought in the store: {id, type, owner} (owner: the car a part belongs to, else "").</summary>
		public List<JObject> Inventory = new List<JObject>();
		/// <summary>Store product ids whose hint (type 1) or unlock mark (type 2) the player has seen: "type:id".</summary>
		public List<string> ViewedProducts = new List<string>();
		public long VipExpire;
		public string LastDailyRewardDay;
		public int GhostScore;
		public int GhostGold;
		public int GhostSilver;
		public int GhostCopper;
		/// <summary>The player's last QR code for a cabinet to scan, and when it expires (unix seconds).</summary>
		public string QRCode;
		public long QRCodeExpire;
		/// <summary>The arcade cabinet the player signed into by QR code, and when.</summary>
		public string ArcadeDeviceArkId;
		public long ArcadeLoginTime;

		public string AppVersion;
		public int AppChannel;
		public string BundleVersion;
		public List<JObject> Logs = new List<JObject>();

		/// <summary>Replies by request_id, so a resent request is answered without running twice.</summary>
		public Dictionary<string, JObject> Replies = new Dictionary<string, JObject>();
	}

	public class Team
	{
		/// <summary>The team, keyed as the client's TeamInfo reader expects (team_id, name, level, ...).</summary>
		public JObject Info;
		/// <summary>Members: app player id -> position id (TeamConfig team_position).</summary>
		public Dictionary<string, int> Members = new Dictionary<string, int>();
		/// <summary>App player ids asking to join.</summary>
		public List<string> Requests = new List<string>();
	}

	public class GameState
	{
		public readonly List<Account> Accounts = new List<Account>();

		public readonly List<Team> Teams = new List<Team>();

		/// <summary>Team logo images (base64 PNG) by the logo's six parts ("frame-frame_color-...").</summary>
		public readonly Dictionary<string, string> LogoImages = new Dictionary<string, string>();

		private int nextAutoId = 1;

		public Account ByDevice(string deviceId)
		{
			return Accounts.FirstOrDefault(a => a.DeviceId == deviceId);
		}

		/// <summary>The account that an outside sign-in ("wechat", "facebook") user is bound to.</summary>
		public Account ByFrom(string fromType, string fromId)
		{
			return Accounts.FirstOrDefault(a => a.FromType == fromType && a.FromId == fromId);
		}

		public Account ByArkId(string arkId)
		{
			return Accounts.FirstOrDefault(a => a.ArkId == arkId);
		}

		public Account ByAppPlayerId(string appPlayerId)
		{
			return Accounts.FirstOrDefault(a => a.AppPlayerId == appPlayerId);
		}

		public Team TeamOf(Account account)
		{
			return Teams.FirstOrDefault(t => t.Members.ContainsKey(account.AppPlayerId));
		}

		/// <summary>
		/// The account of a signed-in session: the id must exist and the token be its current one.
		/// </summary>
		public Account BySession(string arkId, string token)
		{
			Account account = ByArkId(arkId);
			if (account == null || string.IsNullOrEmpty(token) || account.Token != token)
				return null;
			return account;
		}

		public Account Create(string deviceId, int loginType, string fromType, string fromId, ServerSettings settings)
		{
			int number = nextAutoId++;
			var account = new Account();
			account.AutoId = number.ToString();
			// A plain number: the client's order log reads it with int.Parse (BackendLog.CraeteConsumeOrderLog).
			account.ArkId = (500000000 + number).ToString();
			account.AppPlayerId = (100000000 + number).ToString();
			account.DeviceId = deviceId;
			account.LoginType = loginType;
			account.FromType = fromType;
			account.FromId = fromId;

			JObject start = (JObject)settings["new_account"];
			account.Activated = (bool)start["activated"];
			account.Profile = (JObject)start["profile"].DeepClone();
			account.Profile["ArkId"] = account.ArkId;
			account.Profile["Name"] = (string)start["name_prefix"] + account.AppPlayerId.Substring(account.AppPlayerId.Length - 4);
			account.Profile["raw_name"] = account.Profile["Name"];
			account.ConsumeItems = (JObject)start["consume_items"].DeepClone();
			account.RaceResults = (JObject)start["race_results"].DeepClone();
			foreach (JToken car in start["cars"])
				account.Cars.Add(NewCar((string)car, settings));
			account.Mails.Add(MailService.WelcomeMail(settings));

			Accounts.Add(account);
			return account;
		}

		/// <summary>
		/// A car record from the settings' template: no parts fitted, its custom outfit slots empty.
		/// </summary>
		public static JObject NewCar(string modelName, ServerSettings settings)
		{
			JObject car = (JObject)settings["car_record"].DeepClone();
			int slots = (int)car["custom_outfit_slots"];
			car.Remove("custom_outfit_slots");
			car["ModelName"] = modelName;
			car["OutfitList"] = new JArray(Enumerable.Range(0, slots).Select(i => car["OutfitCurrent"].DeepClone()));
			return car;
		}

		/// <summary>
		/// Writes the accounts, teams and logo images to a file, so a restarted server knows its players again.
		/// </summary>
		public void Save(string path)
		{
			// Written beside and moved into place, so a reader never finds the file half written.
			File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(new { Accounts, Teams, LogoImages, NextAutoId = nextAutoId }));
			File.Move(path + ".tmp", path, true);
		}

		public void Load(string path)
		{
			JObject saved = JObject.Parse(File.ReadAllText(path));
			Accounts.AddRange(saved["Accounts"].ToObject<List<Account>>());
			Teams.AddRange(saved["Teams"].ToObject<List<Team>>());
			foreach (var image in saved["LogoImages"]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>())
				LogoImages.Add(image.Key, image.Value);
			nextAutoId = (int)saved["NextAutoId"];
		}

		public static string NewToken()
		{
			return RandomHex(32);
		}

		public static string RandomHex(int length)
		{
			byte[] bytes = RandomNumberGenerator.GetBytes((length + 1) / 2);
			return Convert.ToHexString(bytes).ToLowerInvariant().Substring(0, length);
		}

		/// <summary>
		/// The game's day runs on UTC+8.
		/// </summary>
		public static DateTime Utc8Now { get { return DateTime.UtcNow.AddHours(8); } }

		public static long UnixNow { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
	}
}
