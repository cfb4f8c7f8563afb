/*
 * Sets a Text's font from a list indexed by language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ValriZo
{
	public class MultiLangFontUI : IBaseMultiLangUI
	{
		public List<Font> Fonts{ get { return fonts; } set { fonts = value; } }
		public Text ContentText{ get { return contentText; } }

		[SerializeField]
		private Text contentText;

		[SerializeField]
		private List<Font> fonts = new List<Font>();

		public void SetTextUI(Text text){
			contentText = text;
		}

		public override void AddLangResource (int langIndex)
		{
			fonts.Insert (langIndex, null);
		}

		public override void RefreshUI (int langIndex)
		{
			// Any exception, such as an index beyond the list or no Text assigned, is swallowed
			// and the font is left unchanged.
			try {
				contentText.font = fonts[langIndex];
			} catch {
				//找不到不做事
			}
		}

		public override void RemoveLangResource (int langIndex)
		{
			fonts.RemoveAt (langIndex);
		}

		//在UI上隨時切換語系
		public void OnEnable(){
			// Refreshes on each enable in play mode, so a language change made while the component
			// was disabled shows when it is enabled again.
			if (Application.isPlaying) {
				RefreshUI (LocalizationManager.Inst.CurrentLangIndex);
			}
		}
	}
}
