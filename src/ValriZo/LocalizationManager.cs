/*
 * Scene singleton holding the current language and the registered UI components and configs.
 * SetLang resolves a key to an index through the LanguageMap and passes the key to UIConfigMgr. It
 * refreshes nothing itself, so callers follow it with RefreshAllMultiLangUI and
 * RefreshAllMultiLangConfig to push the new index out.
 */
using System.Collections.Generic;
using UnityEngine;
using VeldaNo;

namespace ValriZo
{
	public class LocalizationManager : ISingletonMono<LocalizationManager>
	{
		[SerializeField]
		private LanguageMap languageMap;
		public LanguageMap LanguageMap{ get { return languageMap; } }

		public string CurrentLang{ get; private set; }
		public int CurrentLangIndex{ get; private set; }

		[SerializeField]
		private bool loadDeviceLangOnAwake = true;

		private List<IBaseMultiLangUI> multiLangUIs = new List<IBaseMultiLangUI>();
		private List<MultiLangConfig> multiLangConfigs = new List<MultiLangConfig>();

		protected override void init ()
		{
			// Runs from Awake of the surviving instance, so the device language is set before
			// Start of components loaded alongside it reads CurrentLangIndex.
			if(loadDeviceLangOnAwake)
				SetLangByLoadDeviceLang ();
		}

		protected override void onDestroy ()
		{
			languageMap = null;
			multiLangUIs.Clear ();
			multiLangConfigs.Clear ();
		}

		public void SetLang(string assignLangKey){
			CurrentLang = assignLangKey;
			// An unknown key gives index 0 while CurrentLang keeps the key as given.
			CurrentLangIndex = languageMap.GetLangIndex (CurrentLang);

			ISingleton<UIConfigMgr>.Inst.InitLanguageKey (CurrentLang);
		}

		public void SetLangByLoadDeviceLang(){
			SetLang( languageMap.GetLangKey (Application.systemLanguage));
		}

		public void RegisterMultiLangUI(IBaseMultiLangUI multiLangUI){
			// Duplicates are ignored, so each component is refreshed at most once per call.
			if (!multiLangUIs.Contains (multiLangUI))
				multiLangUIs.Add (multiLangUI);
		}

		public void UnRegisterMultiLangUI(IBaseMultiLangUI multiLangUI){
			if (multiLangUIs.Contains (multiLangUI))
				multiLangUIs.Remove (multiLangUI);
		}

		public void RefreshAllMultiLangUI(){
			for (int i = 0; i < multiLangUIs.Count; i++) {
				multiLangUIs [i].RefreshUI (CurrentLangIndex);
			}
		}

		public void RegisterMultiLangConfig(MultiLangConfig multiLangConfig){
			if (!multiLangConfigs.Contains (multiLangConfig))
				multiLangConfigs.Add (multiLangConfig);
		}

		public void UnRegisterMultiLangConfig(MultiLangConfig multiLangConfig){
			if (multiLangConfigs.Contains (multiLangConfig))
				multiLangConfigs.Remove (multiLangConfig);
		}

		public void RefreshAllMultiLangConfig(){
			for (int i = 0; i < multiLangConfigs.Count; i++) {
				multiLangConfigs [i].RefreshConfig (CurrentLangIndex);
			}
		}

	}
}
