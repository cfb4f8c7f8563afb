/*
 * Scrolling message pop-up with one confirm button. Each Show swaps the confirm listener, and once
 * the window has shown it scrolls back to the top one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class ScrollMsgPopUIHandler : BasePopMsgUIHandler
    {
        [SerializeField]
        private Button confirmBtn;

        [SerializeField]
        private ScrollRect scrollRect;

        private UnityEngine.Events.UnityAction curConfirmAction;

        public override void Init()
        {
            base.Init();
            if(curConfirmAction != null)
            {
                confirmBtn.onClick.RemoveListener(curConfirmAction);
                curConfirmAction = null;
            }
        }

        public void Show(string content, UnityEngine.Events.UnityAction onConfirm)
        {
            // Subscribed before base.Show so it catches this showing. onAfterShow unsubscribes
            // itself, so the handler runs once per Show.
            window.OnAfterShow += onAfterShow;
            base.Show(content);

            if (curConfirmAction != null)
            {
                confirmBtn.onClick.RemoveListener(curConfirmAction);
                curConfirmAction = null;
            }
            confirmBtn.onClick.AddListener(onConfirm);
            curConfirmAction = onConfirm;
        }

        private void onAfterShow()
        {
            window.OnAfterShow -= onAfterShow;
            StartCoroutine(resetScrollPos());
        }

        private IEnumerator resetScrollPos()
        {
            yield return null;
            // In a ScrollRect a vertical normalized position of 1 is the top; this is set one
            // frame after the window reports it has shown.
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
