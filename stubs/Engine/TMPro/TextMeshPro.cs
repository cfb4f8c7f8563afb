// Stand-in for TextMesh Pro (TMPro.TMP_Text, TextMeshProUGUI, TextAlignmentOptions): text and alignment are stored, nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Only part of TextMesh Pro's alignment set is declared here; its Flush and GeoAligned members
	/// are absent.
	/// </summary>
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
		TopRight = 260,
		TopJustified = 264,
		Left = 513,
		Center = 514,
		Right = 516,
		Justified = 520,
		BottomLeft = 1025,
		Bottom = 1026,
		BottomRight = 1028,
		BaselineLeft = 2049,
		Baseline = 2050,
		BaselineRight = 2052,
		MidlineLeft = 4097,
		Midline = 4098,
		MidlineRight = 4100,
		CaplineLeft = 8193,
		Capline = 8194,
		CaplineRight = 8196
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public float fontSize { get; set; } = 36f;
		public bool enableAutoSizing { get; set; }
		public bool richText { get; set; } = true;

		public void SetText(string text) { this.text = text; }
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
