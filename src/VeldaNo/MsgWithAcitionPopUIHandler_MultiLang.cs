/*
 * Shows the localized text on the yes/no pop-up. Both buttons hide it, and the yes button runs
 * onYes before hiding.
 */
using UnityEngine;

namespace VeldaNo
{
    public class MsgWithAcitionPopUIHandler_MultiLang : MsgWithAcitionPopUIHandler
    {
        [SerializeField]
        private LocalizationText _localizationText;

        public void ShowMultiLang(UnityEngine.Events.UnityAction onYes)
        {
            onYes += Hide;
            _localizationText.Refresh();
            Show(_localizationText.Target.text, onYes, Hide); 
        }
    }
}
