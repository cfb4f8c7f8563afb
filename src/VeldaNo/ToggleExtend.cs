using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// A Toggle paired with a reminder badge and an optional unread-count text. Start hides both.
    /// ShowRemind(int) fills in and shows the count before showing the badge. HideRemind hides
    /// both.
    /// </summary>
    public class ToggleExtend : MonoBehaviour
    {
        [SerializeField]
        private Toggle toggle;
        [SerializeField]
        private GameObject remindObj;
        [SerializeField]
        private Text unreadText;
        public Toggle Toggle { get { return toggle; } }

        private void Start()
        {
            HideRemind();
        }

        public void ShowRemind()
        {
            remindObj.SetActive(true);
        }

        /// <summary>
        /// The count appears only if unreadText is assigned. Plain ShowRemind leaves the count text
        /// as it was.
        /// </summary>
        public void ShowRemind(int unreadNum)
        {
            if(unreadText != null)
            {
                unreadText.text = unreadNum.ToString();
                unreadText.gameObject.SetActive(true);
            }

            ShowRemind();
        }

        public void HideRemind()
        {
            remindObj.SetActive(false);
            if(unreadText != null)
                unreadText.gameObject.SetActive(false);
        }
    }
}
