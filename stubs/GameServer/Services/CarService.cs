// Stand-in for the game's server side (not the real server): cid "appCid_Car", the player's cars.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class CarService : CmdService
	{
		public CarService(Server server) : base(server, "appCid_Car", 9)
		{
			On("appCmd_GetPlayerAllCar", 1, GetPlayerAllCar);
		}

		/// <summary>
		/// The player's cars (ModelName, CarType, Level, OutfitCurrent, OutfitList, Upgrades, ...).
		/// </summary>
		private JObject GetPlayerAllCar(Account account, JObject data)
		{
			return Ok(new JArray(account.Cars.Select(c => c.DeepClone())));
		}
	}
}
