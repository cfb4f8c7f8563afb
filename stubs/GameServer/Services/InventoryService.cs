// Stand-in for the game's server side (not the real server): cid "appCid_Inventory", the items the
// player bought in the store.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class InventoryService : CmdService
	{
		public InventoryService(Server server) : base(server, "appCid_Inventory", 11)
		{
			On("appCmd_GetList", 1, GetList);
		}

		/// <summary>
		/// {type, owner?} -> [{id, owner}]: the player's items of that type (of that car when an
		/// owner is given).
		/// </summary>
		private JObject GetList(Account account, JObject data)
		{
			string type = (string)Need(data, "type");
			string owner = data["owner"] is JArray owners ? (string)owners.FirstOrDefault() : (string)data["owner"];
			return Ok(new JArray(account.Inventory
				.Where(i => (string)i["type"] == type && (string.IsNullOrEmpty(owner) || (string)i["owner"] == owner))
				.Select(i => new JObject { ["id"] = i["id"], ["owner"] = i["owner"] })));
		}
	}
}
