/*
 * Base pop-up message box. Init clears the text, hides the window and relays the window's
 * after-hide event as its own OnAfterHide; Show sets the text and opens the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class BasePopMsgUIHandler : MonoBehaviour
    {
        [SerializeField]
        protected ValriZo.WindowHandler window;
        [SerializeField]
        protected Text contentText;

        public event Action OnAfterHide;

        public virtual void Init()
        {
            contentText.text = string.Empty;
            window.Hide(true);
            // Each Init call adds another subscription, so OnAfterHide fires once for every Init
            // call made.
            window.OnAfterHide += onAfterHide;
        }

        public virtual void Show(string content)
        {
            contentText.text = content;
            window.Show();
        }

        public virtual void Hide()
        {
            window.Hide(true);
        }

        private void onAfterHide()
        {
            if (OnAfterHide != null)
            {
                OnAfterHide();
            }
        }
    }
}
