/*
 * Shows content text with a confirm button whose caller-supplied action is replaced on every Show
 * and removed in Init, so only the latest action stays wired.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    public class ConfirmMsgPopUIHandler : BasePopMsgUIHandler
    {
        [SerializeField]
        protected Button confirmBtn;

        /// <summary>
        /// Kept so RemoveListener can remove exactly the listener added by the previous Show.
        /// Listeners added elsewhere on the button stay.
        /// </summary>
        protected UnityAction curConfirmAction = null;

        public override void Init()
        {
            if (curConfirmAction != null)
            {
                confirmBtn.onClick.RemoveListener(curConfirmAction);
                curConfirmAction = null;
            }
            base.Init();
        }

        public void Show(string content, UnityAction onConfirm)
        {
            base.Show(content);
            if (curConfirmAction != null)
            {
                confirmBtn.onClick.RemoveListener(curConfirmAction);
                curConfirmAction = null;
            }
            confirmBtn.onClick.AddListener(onConfirm);
            curConfirmAction = onConfirm;
        }
    }
}
