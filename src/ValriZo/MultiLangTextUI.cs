/*
 * Sets a Text's string from a list indexed by language; subclasses reuse both the list and the
 * Text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ValriZo
{
	public class MultiLangTextUI : IBaseMultiLangUI
	{
		public List<string> Contents{ get { return contents; } }
		public Text ContentText{ get { return contentText; } }

		[SerializeField]
		protected Text contentText;

		[SerializeField]
		public List<string> contents = new List<string> ();

		public void SetTextUI(Text text){
			contentText = text;
		}


		public override void RefreshUI (int langIndex)
		{
			if(contentText!=null)
				contentText.text = Contents [langIndex].Replace("\\n","\n");
		}


		public override void AddLangResource (int langIndex)
		{
			contents.Insert (langIndex, string.Empty);
		}

		public override void RemoveLangResource (int langIndex)
		{
			contents.RemoveAt (langIndex);
		}
	}
}
