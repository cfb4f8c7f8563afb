/*
 * Asset holding one TextAsset per language index. Init registers it with LocalizationManager.
 * RefreshConfig, called from Init or by the manager, picks the entry for an index and raises
 * OnLangChanged, which IBaseMLCA uses to switch tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValriZo
{
	[CreateAssetMenu(fileName = "MultiLangConfig", menuName = "Localization/MultiLangConfig")]
	public class MultiLangConfig : ScriptableObject
	{
		protected LocalizationManager localizationManager;

		public bool RefreshConfigOnAwake = true;

		[SerializeField]
		protected List<TextAsset> configs = new List<TextAsset> ();
		public TextAsset CurrentConfig{ get; private set; }
		public List<TextAsset> Configs {
			get {
				return configs;
			}
		}
		//會指定目前的語系
		public event Action<int,TextAsset> OnLangChanged; 

		public void Init ()
		{
			localizationManager = LocalizationManager.Inst;

			if (localizationManager != null) {
				localizationManager.RegisterMultiLangConfig (this);
				if (RefreshConfigOnAwake)
					RefreshConfig (localizationManager.CurrentLangIndex);
			}
		}

		public void UnInit(){
			if (localizationManager != null)
				localizationManager.UnRegisterMultiLangConfig (this);
		}

		public void RefreshConfig (int langIndex)
		{
			CurrentConfig = configs [langIndex];
			if (OnLangChanged != null) {
				OnLangChanged (langIndex, CurrentConfig);
			}
		}

		public void AddLangConfig (int langIndex)
		{
			// Insert and remove keep the list aligned with language indices; a new slot starts
			// null and needs an asset before RefreshConfig selects it.
			configs.Insert (langIndex, null);
		}

		public void RemoveLangConfig (int langIndex)
		{
			configs.RemoveAt (langIndex);
		}
	}
}
