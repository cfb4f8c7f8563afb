// Stand-in for the game's server side (not the real server): cid "appCid_Player", binding an account to
// a WeChat user: whom the WeChat user is bound to, and moving the WeChat user to another account.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class WeChatBindService : CmdService
	{
		/// <summary>Error "EE": the access token is not the outside sign-in user's.</summary>
		public const int ErrBadToken = 30;

		/// <summary>The keys of a bound profile as the client reads them; each is the profile key of that name in any case.</summary>
		static readonly string[] profileKeys = { "name", "raw_name", "dd_coin", "ranking", "rankingEXP", "sDCoin", "diamond", "diamond_consume",
			"diamond_accu", "milage", "teamID", "titleCurrent", "winLocal", "winSingle", "winDouble", "winFour", "trophyGold", "trophySilver",
			"trophyCopper", "raceListCar", "defeatLocalRace", "defeatGlobalRace", "sd4DefeatLocal", "sd4DefeatGlobal", "titles", "location", "avatar" };

		public WeChatBindService(Server server) : base(server, "appCid_Player", 2)
		{
			On("appCmd_GetWeChatBindStatus", 2, GetWeChatBindStatus);
			On("appCmd_Rebind", 3, Rebind);
		}

		/// <summary>
		/// {from_id, access_token} -> {activated, bind, bind_ark_id, player_profile (only when bound to an
		/// activated account), car_info: ark id -> [{car id: level}] of the caller and the bound account}.
		/// </summary>
		private JObject GetWeChatBindStatus(Account account, JObject data)
		{
			string fromId = (string)Need(data, "from_id");
			CheckToken("wechat", fromId, data);
			Account bound = server.State.ByFrom("wechat", fromId);

			JObject cars = new JObject { [account.ArkId] = CarLevels(account) };
			JObject reply = new JObject
			{
				["activated"] = bound != null && bound.Activated,
				["bind"] = bound != null,
				["bind_ark_id"] = bound != null ? bound.ArkId : string.Empty,
				["car_info"] = cars,
			};
			if (bound != null && bound.Activated)
			{
				JObject profile = new JObject { ["ark_id"] = bound.ArkId };
				foreach (string key in profileKeys)
					profile[key] = bound.Profile.GetValue(key, StringComparison.OrdinalIgnoreCase)?.DeepClone();
				reply["player_profile"] = profile;
				cars[bound.ArkId] = CarLevels(bound);
			}
			return Ok(reply);
		}

		/// <summary>
		/// {target_id, from_id, from_type, access_token}: the WeChat user leaves the account it was bound
		/// to and is bound to the target account.
		/// </summary>
		private JObject Rebind(Account account, JObject data)
		{
			string fromId = (string)Need(data, "from_id");
			string fromType = (string)Need(data, "from_type");
			CheckToken(fromType, fromId, data);
			Account target = server.State.ByArkId((string)Need(data, "target_id"));
			if (target == null)
				throw new BusinessError(ErrBadRequest);

			Account bound = server.State.ByFrom(fromType, fromId);
			if (bound != null)
				bound.FromType = bound.FromId = null;
			target.FromType = fromType;
			target.FromId = fromId;
			return Ok();
		}

		private void CheckToken(string fromType, string fromId, JObject data)
		{
			if (!server.SignIn.Owns(fromType, fromId, (string)data["access_token"]))
				throw new BusinessError(ErrBadToken);
		}

		private static JArray CarLevels(Account account)
		{
			JArray levels = new JArray();
			foreach (JObject car in account.Cars)
				levels.Add(new JObject { [(string)car["ModelName"]] = car["Level"] });
			return levels;
		}
	}
}
