// Stand-in for the game's server side (not the real server): its settings, read from the embedded
// ServerSettings.json (the data a real server keeps in its own configuration).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class ServerSettings
	{
		public readonly JObject Root;

		public ServerSettings(JObject root)
		{
			Root = root;
		}

		/// <summary>
		/// The client versions the lobby config maps to the bundle URL; GAME_CLIENT_VERSIONS
		/// (comma separated) replaces the list from the file.
		/// </summary>
		public string[] ClientVersions
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_CLIENT_VERSIONS");
				if (!string.IsNullOrEmpty(env))
					return env.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
				return Root["client_versions"].ToObject<string[]>();
			}
		}

		public string ForceUpdateVersion { get { return (string)Root["force_update_version"]; } }

		public JToken this[string key] { get { return Root[key]; } }

		public static ServerSettings Load()
		{
			using (Stream stream = typeof(ServerSettings).Assembly.GetManifestResourceStream("GameServer.ServerSettings.json"))
			using (var reader = new StreamReader(stream))
				return new ServerSettings(JObject.Parse(reader.ReadToEnd()));
		}

		/// <summary>
		/// Compares "major.minor.hotfix" versions part by part; a missing or unreadable part counts
		/// as 0.
		/// </summary>
		public static int CompareVersions(string a, string b)
		{
			string[] pa = (a ?? string.Empty).Split('.');
			string[] pb = (b ?? string.Empty).Split('.');
			for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
			{
				int x = 0, y = 0;
				if (i < pa.Length) int.TryParse(pa[i], out x);
				if (i < pb.Length) int.TryParse(pb[i], out y);
				if (x != y)
					return x.CompareTo(y);
			}
			return 0;
		}
	}
}
