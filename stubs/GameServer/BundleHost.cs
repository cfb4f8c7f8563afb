// Stands in for the game's asset-bundle download server: serves manifest.json and the bundles,
// built on request from the content folders <ContentRoot>/<bundleName>/<Category>/<file>.
// A bundle is a zip archive (stored, fixed timestamps, so the same content gives the same bytes
// and hash); <ContentRoot>/bundles.json names each bundle's download group (default Lobby).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class BundleHost
	{
		public const string ManifestFileName = "manifest.json";
		private const string GroupsFileName = "bundles.json";

		private static string contentRoot;

		/// <summary>
		/// The content folder; by default the Bundles folder next to the binaries, else src/Bundles
		/// found by walking up from them.
		/// </summary>
		public static string ContentRoot
		{
			get
			{
				if (contentRoot == null)
				{
					contentRoot = findContentRoot();
				}
				return contentRoot;
			}
			set { contentRoot = value; }
		}

		/// <summary>
		/// Answers "manifest.json" and "&lt;bundleName&gt;"; false for anything else.
		/// </summary>
		public static bool Handle(HttpListenerContext ctx, string relativePath)
		{
			relativePath = relativePath.Trim('/');
			byte[] body;
			string contentType = "application/octet-stream";
			if (relativePath == ManifestFileName)
			{
				body = Encoding.UTF8.GetBytes(BuildManifest().ToString(Formatting.Indented));
				contentType = "application/json";
			}
			else
			{
				body = BuildBundle(relativePath);
				if (body == null)
				{
					return false;
				}
			}

			ctx.Response.StatusCode = 200;
			ctx.Response.ContentType = contentType;
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.OutputStream.Close();
			return true;
		}

		/// <summary>
		/// {"bundles": {name: {"hash", "size", "group", "assets": ["Category/File.ext", ...]}}}
		/// </summary>
		public static JObject BuildManifest()
		{
			var groups = readGroups();
			var bundles = new JObject();
			foreach (var name in bundleNames())
			{
				var data = BuildBundle(name);
				var assets = new JArray();
				foreach (var file in bundleFiles(name))
				{
					assets.Add(file);
				}
				string group;
				bundles[name] = new JObject
				{
					["hash"] = hash(data),
					["size"] = data.Length,
					["group"] = groups.TryGetValue(name, out group) ? group : "Lobby",
					["assets"] = assets
				};
			}
			return new JObject { ["bundles"] = bundles };
		}

		/// <summary>
		/// The bundle's zip bytes, or null when no such bundle folder exists.
		/// </summary>
		public static byte[] BuildBundle(string bundleName)
		{
			if (ContentRoot == null || !bundleNames().Contains(bundleName))
			{
				return null;
			}

			var folder = Path.Combine(ContentRoot, bundleName);
			using (var ms = new MemoryStream())
			{
				using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					foreach (var file in bundleFiles(bundleName))
					{
						var entry = zip.CreateEntry(file, CompressionLevel.NoCompression);
						entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
						using (var stream = entry.Open())
						{
							var bytes = File.ReadAllBytes(Path.Combine(folder, file));
							stream.Write(bytes, 0, bytes.Length);
						}
					}
				}
				return ms.ToArray();
			}
		}

		private static List<string> bundleNames()
		{
			var names = new List<string>();
			if (ContentRoot != null && Directory.Exists(ContentRoot))
			{
				foreach (var dir in Directory.GetDirectories(ContentRoot))
				{
					names.Add(Path.GetFileName(dir));
				}
			}
			names.Sort(StringComparer.Ordinal);
			return names;
		}

		/// <summary>
		/// Paths relative to the bundle folder, '/' separated, in a fixed order.
		/// </summary>
		private static List<string> bundleFiles(string bundleName)
		{
			var folder = Path.Combine(ContentRoot, bundleName);
			var files = new List<string>();
			foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
			{
				files.Add(Path.GetRelativePath(folder, file).Replace('\\', '/'));
			}
			files.Sort(StringComparer.Ordinal);
			return files;
		}

		private static Dictionary<string, string> readGroups()
		{
			var path = Path.Combine(ContentRoot ?? "", GroupsFileName);
			if (!File.Exists(path))
			{
				return new Dictionary<string, string>();
			}
			return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
		}

		private static string hash(byte[] data)
		{
			using (var sha = SHA256.Create())
			{
				return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
			}
		}

		private static string findContentRoot()
		{
			var nextToBinaries = Path.Combine(AppContext.BaseDirectory, "Bundles");
			if (Directory.Exists(nextToBinaries))
			{
				return nextToBinaries;
			}
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				var candidate = Path.Combine(dir.FullName, "src", "Bundles");
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
			}
			return null;
		}
	}
}
