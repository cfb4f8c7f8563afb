/*
 * Exposes Show and Hide for the login pop-up by forwarding them to its serialized window handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class LoginPopUIHandler : MonoBehaviour
    {
        [SerializeField]
        private ValriZo.WindowHandler _window;

        public void Show()
        {
            _window.Show();
        }

        public void Hide()
        {
            _window.Hide(false);
        }
    }
}
