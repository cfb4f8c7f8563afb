// Stand-in for the game's server side (not the real server): cid "appCid_Banner", the banners of the
// news and store pages.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class BannerService : CmdService
	{
		public BannerService(Server server) : base(server, "appCid_Banner", 8)
		{
			On("appCmd_GetBannerData", 1, GetBannerData);
		}

		/// <summary>
		/// {type: 0 bulletin | 1 store, lang} -> the banners of that type.
		/// </summary>
		private JObject GetBannerData(Account account, JObject data)
		{
			int type = (int)Need(data, "type");
			return Ok(new JArray(((JArray)Settings["banners"]).Where(b => (int)b["type"] == type).Select(b => b.DeepClone())));
		}
	}
}
