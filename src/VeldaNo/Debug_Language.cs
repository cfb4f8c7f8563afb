/*
 * Debug panel with two toggles that switch the localization language between zh_Hans and en, then
 * reload multi-language configs and refresh the UI.
 */
using Ark;
using UnityEngine.UI;
using UnityEngine;
using ValriZo;

namespace VeldaNo
{
    public class Debug_Language : MonoBehaviour
    {
        [SerializeField]
		Toggle zhHansTog;

        [SerializeField]
		Toggle enTog;

        LocalizationManager localizationManager;

		/// <summary>
		/// The listeners use localizationManager, which only Reset assigns, so Reset must run
		/// before either toggle is switched on.
		/// </summary>
		private void Start()
		{
			zhHansTog.onValueChanged.AddListener((bool on) =>
			{
				if (on)
				{
					localizationManager.SetLang("zh_Hans");
					localizationManager.RefreshAllMultiLangConfig();
					localizationManager.RefreshAllMultiLangUI();
				}
			});
			enTog.onValueChanged.AddListener((bool on) =>
			{
				if (on)
				{
					localizationManager.SetLang("en");
					localizationManager.RefreshAllMultiLangConfig();
					localizationManager.RefreshAllMultiLangUI();
				}
			});
		}
        public void Reset()
        {
			localizationManager = ISingletonMono<LocalizationManager>.Inst;

			// Setting isOn true raises the listener registered in Start when the value changes, so
			// the language is applied again before RefreshAllUI.
			if (localizationManager.CurrentLang == "zh_Hans")
			{
				zhHansTog.isOn = true;
			}
			else if (localizationManager.CurrentLang == "en")
			{
				enTog.isOn = true;
			}
			ValriZoFlow.Inst.RefreshAllUI();
        }
			
    }
}
