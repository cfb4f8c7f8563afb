/*
 * Shows a per-language format string filled with stored arguments, e.g. "Score {0}" with argument
 * 5 shows "Score 5".
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValriZo
{
	public class MultiLangFormatTextUI : MultiLangTextUI
	{
		private object[] formatValues;

		public void SetFormatValue(params object[] arg){
			formatValues = arg;
			contentText.text = string.Format(Contents [LocalizationManager.Inst.CurrentLangIndex], formatValues);
		}

		public override void RefreshUI (int langIndex)
		{
			// Until SetFormatValue is called, the text is left as is.
			if (formatValues != null) {
				contentText.text = string.Format(Contents [langIndex], formatValues);
			} 
		}
	}
}
