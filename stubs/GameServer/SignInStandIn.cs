// Stand-in for the outside sign-in services (not WeChat's or Facebook's): what the WeChat app and the
// Facebook SDK answer a sign-in with, for the one stand-in user of each ("sign_in" in
// ServerSettings.json), and WeChat's user-info address. POST /signin/wechat -> {access_token, openid};
// POST /signin/facebook -> {access_token, id}; GET /signin/wechat/userinfo?access_token=&openid= ->
// {openid, nickname, headimgurl, unionid, sex}. The game server asks it whose a token is.
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class SignInStandIn
	{
		private readonly Server server;

		/// <summary>The access tokens given out: token -> "service:user id" (the unionid for WeChat).</summary>
		private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

		public SignInStandIn(Server server)
		{
			this.server = server;
		}

		/// <summary>
		/// True when the token was given out for that user of that service ("wechat", "facebook").
		/// </summary>
		public bool Owns(string service, string userId, string token)
		{
			string owner;
			lock (tokens)
				return token != null && tokens.TryGetValue(token, out owner) && owner == service + ":" + userId;
		}

		public void Handle(HttpListenerContext ctx, string path)
		{
			JObject wechat = (JObject)server.Settings["sign_in"]["wechat"];
			JObject facebook = (JObject)server.Settings["sign_in"]["facebook"];
			JObject answer;
			if (path == "wechat")
				answer = new JObject { ["access_token"] = Give("wechat", (string)wechat["unionid"]), ["openid"] = wechat["openid"] };
			else if (path == "facebook")
				answer = new JObject { ["access_token"] = Give("facebook", (string)facebook["id"]), ["id"] = facebook["id"] };
			else if (path == "wechat/userinfo" && ctx.Request.QueryString["openid"] == (string)wechat["openid"]
				&& Owns("wechat", (string)wechat["unionid"], ctx.Request.QueryString["access_token"]))
				answer = (JObject)wechat.DeepClone();
			else if (path == "wechat/userinfo")
				answer = new JObject { ["errcode"] = 40001, ["errmsg"] = "invalid credential" };
			else
			{
				Server.Reply(ctx, 404, "text/plain", "not found");
				return;
			}
			Server.Reply(ctx, 200, "application/json", answer.ToString(Formatting.None));
		}

		private string Give(string service, string userId)
		{
			string token = GameState.NewToken();
			lock (tokens)
				tokens[token] = service + ":" + userId;
			return token;
		}
	}
}
