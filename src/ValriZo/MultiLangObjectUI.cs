/*
 * Shows one GameObject per language by activating only the entry at the language index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValriZo
{
	public class MultiLangObjectUI : IBaseMultiLangUI
	{
		public List<GameObject> Objects {
			get {
				return objects;
			}
		}

		[SerializeField]
		private List<GameObject> objects = new List<GameObject> ();

		public override void RefreshUI (int langIndex)
		{
			for (int i = 0; i < Objects.Count; i++) {
				// Example: three objects and index 1 leave only the second one active; an index
				// past the end deactivates them all.
				if (i == langIndex)
					Objects [i].SetActive (true);
				else
					Objects [i].SetActive (false);
			}

		}

		public override void AddLangResource (int langIndex)
		{
			Objects.Insert (langIndex, null);
		}

		public override void RemoveLangResource (int langIndex)
		{
			Objects.RemoveAt (langIndex);
		}
	}
}
