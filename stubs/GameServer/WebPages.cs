// Stand-in for the game's server side (not the real server): the web pages the News and Rank pages
// open in their web view, as plain HTML under {gameUrl}/web/: bulletin/<act_id>?lang=.. (a bulletin
// from the settings) and rank/<RankType> (a leaderboard computed from the accounts and teams).
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class WebPages
	{
		/// <summary>The client's RankType values: GlobalTimeAttack, GlobalBattle, Team, Act.</summary>
		public static readonly int[] RankTypes = { 1, 2, 3, 4 };

		const int RankRows = 100;

		public static void Handle(Server server, HttpListenerContext ctx, string path)
		{
			string html = null;
			string[] parts = path.Split('/');
			if (parts.Length == 2 && parts[0] == "bulletin")
			{
				JToken bulletin = Bulletin(server.Settings, parts[1]);
				string lang = ctx.Request.QueryString["lang"];
				if (bulletin != null)
					html = Page(Text(bulletin["title"], lang), "<p>" + WebUtility.HtmlEncode(Text(bulletin["body"], lang)) + "</p>");
			}
			else if (parts.Length == 2 && parts[0] == "rank" && RankTypes.Any(t => t.ToString() == parts[1]))
			{
				lock (server.State)
					html = RankPage(server.State, int.Parse(parts[1]));
			}
			if (html == null)
				Server.Reply(ctx, 404, "text/plain", "not found");
			else
				Server.Reply(ctx, 200, "text/html", html);
		}

		public static JToken Bulletin(ServerSettings settings, string id)
		{
			return ((JArray)settings["bulletins"]).FirstOrDefault(b => (string)b["act_id"] == id);
		}

		/// <summary>A text by language (en when the language has none); a plain string as it is.</summary>
		public static string Text(JToken text, string lang)
		{
			JObject byLang = text as JObject;
			if (byLang == null)
				return (string)text ?? string.Empty;
			return (string)(byLang[lang ?? string.Empty] ?? byLang["en"]) ?? string.Empty;
		}

		/// <summary>
		/// Time attack ranks the players by ghost car score, battle by wins, team by team level,
		/// activity by mileage; the best first.
		/// </summary>
		static string RankPage(GameState state, int type)
		{
			string title;
			IEnumerable<KeyValuePair<string, long>> rows;
			switch (type)
			{
				case 1:
					title = "Global time attack";
					rows = state.Accounts.Select(a => Row(a, a.GhostScore));
					break;
				case 2:
					title = "Global battle";
					rows = state.Accounts.Select(a => Row(a, Field(a, "WinSingle") + Field(a, "WinDouble") + Field(a, "WinFour")));
					break;
				case 3:
					title = "Team";
					rows = state.Teams.Select(t => new KeyValuePair<string, long>((string)t.Info["name"], (long?)t.Info["level"] ?? 0));
					break;
				default:
					title = "Activity";
					rows = state.Accounts.Select(a => Row(a, Field(a, "Milage")));
					break;
			}
			var table = new StringBuilder("<table>");
			int rank = 0;
			foreach (var row in rows.OrderByDescending(r => r.Value).Take(RankRows))
				table.Append("<tr><td>" + ++rank + "</td><td>" + WebUtility.HtmlEncode(row.Key) + "</td><td>" + row.Value + "</td></tr>");
			return Page(title, table.Append("</table>").ToString());
		}

		static KeyValuePair<string, long> Row(Account account, long value)
		{
			return new KeyValuePair<string, long>((string)account.Profile["Name"], value);
		}

		static long Field(Account account, string field)
		{
			return (long?)account.Profile[field] ?? 0;
		}

		static string Page(string title, string body)
		{
			string t = WebUtility.HtmlEncode(title);
			return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + t + "</title></head><body><h1>" + t + "</h1>" + body + "</body></html>";
		}
	}
}
