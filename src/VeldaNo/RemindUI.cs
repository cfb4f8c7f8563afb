/*
 * Shows or hides a reminder badge with an optional text label and remembers the last unread count
 * given. showRemind records whether ShowRemind ran before Start, so Start hides the badge only
 * when nothing has asked for it yet.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class RemindUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject remindObj;
        [SerializeField]
        private Text unreadText;

        private bool showRemind;

        public int CurUnreadNum { get; private set; }

        private void Start()
        {
            if (!showRemind)
            {
                HideRemind();
            }
        }

        /// <summary>
        /// 顯示提示
        /// </summary>
        public void ShowRemind()
        {
            // This overload leaves the label and CurUnreadNum as they were.
            showRemind = true;
            remindObj.SetActive(true);
        }

        /// <summary>
        /// 顯示提示附加紀錄有幾份未讀
        /// </summary>
        /// <param name="unreadNum"></param>
        public void ShowRemind(int unreadNum)
        {
            if (unreadText != null)
            {
                unreadText.text = unreadNum.ToString();
                unreadText.gameObject.SetActive(true);
            }

            CurUnreadNum = unreadNum;
            ShowRemind();
        }

        /// <summary>
        /// 顯示提示附加文字（不寫入紀錄）
        /// </summary>
        /// <param name="remindContent"></param>
        /// <param name="unreadNum"></param>
        public void ShowRemind(string remindContent, int unreadNum)
        {
            if (unreadText != null)
            {
                unreadText.text = remindContent;
                unreadText.gameObject.SetActive(true);
            }

            // The custom text is shown, but CurUnreadNum is still set from unreadNum.
            CurUnreadNum = unreadNum;
            ShowRemind();
        }

        /// <summary>
        /// 隱藏提示
        /// </summary>
        public void HideRemind()
        {
            // CurUnreadNum is not reset here, so it keeps the last value given.
            showRemind = false;
            remindObj.SetActive(false);

            if (unreadText != null)
            {
                unreadText.gameObject.SetActive(false);
            }
        }
    }
}
