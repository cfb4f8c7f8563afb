/*
 * Maps device languages to indices into a list of language keys through two parallel lists,
 * SystemLanguages and LanguageKeyIndexies, which must stay position-aligned.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace ValriZo
{
	public class LanguageMap:ScriptableObject
	{
		public List<string> TotalLanguageKeys = new List<string>();	
		public List<SystemLanguage> SystemLanguages = new List<SystemLanguage>();	
		public List<int> LanguageKeyIndexies = new List<int> ();

		public LanguageMap ()
		{
			
		}

		public void Reset(){
			// Adds one entry per SystemLanguage enum value, each pointing at key index 0, and
			// leaves the key list empty.
			Array systemLangs = Enum.GetValues (typeof(SystemLanguage));
			TotalLanguageKeys.Clear ();
			SystemLanguages.Clear ();
			LanguageKeyIndexies.Clear ();
			foreach (var systemLang in systemLangs) {
				SystemLanguages.Add ((SystemLanguage)systemLang);
				LanguageKeyIndexies.Add (0);
			}
		}

		public int GetLangIndex(string langKey){

			if (TotalLanguageKeys.Count > 0 && TotalLanguageKeys.Contains (langKey))
				return TotalLanguageKeys.IndexOf (langKey);
			else {
				Debug.LogFormat ("Can't find {0} in TotalLanguageKeys list", langKey);
				// An unknown key falls back to index 0, the first language.
				return 0;
			}
		}

		public string GetLangKey(SystemLanguage systemLanguage){
			if (SystemLanguages.Contains (systemLanguage)) {
				int systemIndex = SystemLanguages.IndexOf (systemLanguage);
				if (LanguageKeyIndexies.Count > systemIndex) {
					// Example: a language at position 3 whose LanguageKeyIndexies[3] is 2 returns
					// TotalLanguageKeys[2]; out-of-range data yields string.Empty.
					if (TotalLanguageKeys.Count > LanguageKeyIndexies [systemIndex]) {
						return TotalLanguageKeys [LanguageKeyIndexies [systemIndex]];
					} else {
						return string.Empty;
					}
				} else {
					Debug.LogWarningFormat ("Can't find {0} in list(data error,check LanguageMap asset)", systemLanguage);
					return string.Empty;
				}

			} else {
				Debug.LogFormat ("Can't find {0} in list", systemLanguage);
				return string.Empty;
			}
		}

	}
}
