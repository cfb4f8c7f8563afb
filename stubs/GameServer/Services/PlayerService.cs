// Stand-in for the game's server side (not the real server): cid "appCid_Player", the player profile,
// the app player id, the app info upload, the VIP state, the home region, the titles and the partners.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class PlayerService : CmdService
	{
		public PlayerService(Server server) : base(server, "appCid_Player", 2)
		{
			On("appCmd_GetPlayerProfile", 1, GetPlayerProfile);
			On("appCmd_GetLocationList", 6, GetLocationList);
			On("appCmd_SetLocation", 7, SetLocation);
			On("appCmd_GetTitleList", 8, GetTitleList);
			On("appCmd_SetTitle", 9, SetTitle);
			On("appCmd_GetPartnerList", 15, GetPartnerList);
			On("appCmd_GetAppPlayerID", 11, GetAppPlayerID);
			On("appCmd_UpdateAppInfo", 13, UpdateAppInfo);
			On("appCmd_GetVIPInfo", 16, GetVIPInfo);
		}

		/// <summary>
		/// {activated, player_profile}; the profile keys are the client's PlayerProfile field names.
		/// </summary>
		private JObject GetPlayerProfile(Account account, JObject data)
		{
			account.Profile["VipLv"] = VipLevel(account);
			return Ok(new JObject
			{
				["activated"] = account.Activated,
				["player_profile"] = account.Profile.DeepClone(),
			});
		}

		/// <summary>Error "EE": a region, title or partner that is not one of the list's (or not owned).</summary>
		public const int ErrNotInList = 20;

		/// <summary>
		/// data: the region ids one may pick.
		/// </summary>
		private JObject GetLocationList(Account account, JObject data)
		{
			return Ok(Settings["locations"].DeepClone());
		}

		/// <summary>
		/// {location:int}: one of the list; the profile keeps it as a string.
		/// </summary>
		private JObject SetLocation(Account account, JObject data)
		{
			int location = (int)Need(data, "location");
			if (!Settings["locations"].Values<int>().Contains(location))
				throw new BusinessError(ErrNotInList);
			account.Profile["location"] = location.ToString();
			return Ok();
		}

		/// <summary>
		/// data: every title id; the player owns those in the profile's Titles.
		/// </summary>
		private JObject GetTitleList(Account account, JObject data)
		{
			return Ok(Settings["titles"].DeepClone());
		}

		/// <summary>
		/// {title:int}: only an owned title can be shown.
		/// </summary>
		private JObject SetTitle(Account account, JObject data)
		{
			string title = ((int)Need(data, "title")).ToString();
			if (!account.Profile["Titles"].Values<string>().Contains(title))
				throw new BusinessError(ErrNotInList);
			account.Profile["titleCurrent"] = title;
			return Ok();
		}

		/// <summary>
		/// data: every partner id; the player owns those in the profile's RaceListPartner.
		/// </summary>
		private JObject GetPartnerList(Account account, JObject data)
		{
			return Ok(Settings["partners"].DeepClone());
		}

		private JObject GetAppPlayerID(Account account, JObject data)
		{
			return Ok(account.AppPlayerId);
		}

		/// <summary>
		/// {Version, Channel, BundleVersion}: kept on the account.
		/// </summary>
		private JObject UpdateAppInfo(Account account, JObject data)
		{
			account.AppVersion = (string)Need(data, "Version");
			account.AppChannel = (int?)data["Channel"] ?? 0;
			account.BundleVersion = (string)data["BundleVersion"];
			return Ok();
		}

		/// <summary>
		/// level from the diamonds spent against the level table; vip_time is the VIP end as a Unix
		/// time, 0 when none is running.
		/// </summary>
		private JObject GetVIPInfo(Account account, JObject data)
		{
			JObject vip = (JObject)Settings["vip"];
			return Ok(new JObject
			{
				["level"] = VipLevel(account),
				["vip_time"] = account.VipExpire > GameState.UnixNow ? account.VipExpire : 0,
				["diamond_consume_tab"] = vip["diamond_consume_tab"].DeepClone(),
				["sd_item_discount"] = vip["sd_item_discount"].DeepClone(),
				["diamond_item_discount"] = vip["diamond_item_discount"].DeepClone(),
				["level_gift"] = vip["level_gift"].DeepClone(),
			});
		}

		/// <summary>
		/// The number of level thresholds the diamonds spent have reached.
		/// </summary>
		public int VipLevel(Account account)
		{
			long spent = (long?)account.Profile["diamond_Consume"] ?? 0;
			int level = 0;
			foreach (JToken threshold in Settings["vip"]["diamond_consume_tab"])
			{
				if (spent >= (long)threshold)
					level++;
			}
			return level;
		}
	}
}
