/*
 * Gives typed lookup of per-language config values. The constructor parses every TextAsset of a
 * MultiLangConfig with the subclass's analyze and selects the current language's table. When the
 * config raises OnLangChanged, that index's table is selected and the event is passed on.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValriZo
{
	public abstract class IBaseMLCA<T>
	{		
		private Dictionary<string,T> currentConfigData;
		private List<Dictionary<string,T>> allLangConfigData = new List<Dictionary<string,T>> ();
		private MultiLangConfig config;
		protected abstract Dictionary<string, T> analyze (string data);
		public event System.Action OnLangChanged;

		public IBaseMLCA(MultiLangConfig targetConfig){

			config = targetConfig;
			config.OnLangChanged += onLangChanged;


			//解所有語系的資料
			List<TextAsset> allCfgs = targetConfig.Configs;
			for (int i = 0; i < allCfgs.Count; i++) {
				allLangConfigData.Add( analyze (allCfgs [i].text) );
			}
			//設定當前語系的資料
			currentConfigData =  allLangConfigData[LocalizationManager.Inst.CurrentLangIndex];
		}

		~IBaseMLCA(){
			config.OnLangChanged -= onLangChanged;
		}

		/// <summary>
		/// A missing key returns default(T), e.g. null for string.
		/// </summary>
		public T GetValue(string key){
			if (currentConfigData.ContainsKey (key))
				return currentConfigData [key];
			else
				return default(T);
		}

		private void onLangChanged(int langIndex,TextAsset textAsset){
			// An appended table lands at langIndex only when langIndex equals the parsed count,
			// e.g. 2 tables and index 2.
			if (allLangConfigData.Count <= langIndex)
				allLangConfigData.Add (analyze (textAsset.text));

			currentConfigData = allLangConfigData [langIndex];

			if (OnLangChanged != null)
				OnLangChanged ();
		}
	}
}
