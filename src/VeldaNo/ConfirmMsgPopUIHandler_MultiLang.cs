/*
 * Opens the window without setting new content. Awake adds Hide to the confirm button once, and
 * Show(onConfirm) swaps the caller's action as the base class does.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;


namespace VeldaNo
{
    public class ConfirmMsgPopUIHandler_MultiLang : ConfirmMsgPopUIHandler
    {
        public void Awake()
        {
            // Added once and never removed by the swaps below. Because it is added first, it runs
            // before the caller's action.
            confirmBtn.onClick.AddListener(Hide);
        }

        public void ShowMultiLang(UnityAction onConfirm)
        {
            Show(onConfirm);
        }

        public void Show(UnityAction onConfirm)
        {
            if (curConfirmAction != null)
            {
                confirmBtn.onClick.RemoveListener(curConfirmAction);
                curConfirmAction = null;
            }
            confirmBtn.onClick.AddListener(onConfirm);
            curConfirmAction = onConfirm;
            window.Show();
        }
    }
}
