// Stand-in for UnityEngine.ColorUtility (Unity engine): HTML colour string parsing and formatting.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class ColorUtility
	{
		static readonly Dictionary<string, string> s_Named = new Dictionary<string, string> {
			{ "red", "ff0000ff" }, { "cyan", "00ffffff" }, { "blue", "0000ffff" }, { "darkblue", "0000a0ff" },
			{ "lightblue", "add8e6ff" }, { "purple", "800080ff" }, { "yellow", "ffff00ff" }, { "lime", "00ff00ff" },
			{ "fuchsia", "ff00ffff" }, { "white", "ffffffff" }, { "silver", "c0c0c0ff" }, { "grey", "808080ff" },
			{ "black", "000000ff" }, { "orange", "ffa500ff" }, { "brown", "a52a2aff" }, { "maroon", "800000ff" },
			{ "green", "008000ff" }, { "olive", "808000ff" }, { "navy", "000080ff" }, { "teal", "008080ff" },
			{ "aqua", "00ffffff" }, { "magenta", "ff00ffff" } };

		// On failure color is set to the default value (0,0,0,0), as Unity does.
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = default(Color);
			if (string.IsNullOrEmpty(htmlString))
				return false;
			string hex;
			if (htmlString[0] == '#')
			{
				hex = htmlString.Substring(1);
				if (hex.Length == 3 || hex.Length == 4)
				{
					string e = "";
					foreach (char ch in hex) e += new string(ch, 2);
					hex = e;
				}
				if (hex.Length == 6)
					hex += "ff";
				if (hex.Length != 8)
					return false;
			}
			else if (!s_Named.TryGetValue(htmlString.ToLowerInvariant(), out hex))
				return false;
			uint v;
			if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
				return false;
			color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			return true;
		}

		public static string ToHtmlStringRGB(Color color)
		{
			Color32 c = color;
			return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
		}

		public static string ToHtmlStringRGBA(Color color)
		{
			Color32 c = color;
			return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
		}
	}
}
