// Stand-in for UnityEngine.Application / Screen / SystemInfo (Unity engine): environment values the
// host may set; Quit ends the loop at the end of the frame, OpenURL records the address.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		static string s_PersistentDataPath;

		public static bool isPlaying { get; internal set; } = true;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string identifier { get; set; } = "com.game.client";

		/// <summary>Folder for PlayerPrefs and the game's own files; the host sets it (default: a folder in the temp dir).</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
					s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			set
			{
				s_PersistentDataPath = value;
				PlayerPrefs.Reload();
			}
		}

		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		/// <summary>Every address OpenURL was given, oldest first.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
		}

		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
		}

		public static void Quit(int exitCode)
		{
			Quit();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 320f;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "StandIn Phone";
		public static string operatingSystem { get; set; } = "Android OS 10 / API-29";

		/// <summary>A random id kept in a file under persistentDataPath, so it stays the same across restarts.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}

	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();

		public static int Range(int min, int max)
		{
			return max <= min ? min : s_Random.Next(min, max);
		}
	}
}
