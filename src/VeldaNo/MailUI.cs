/*
 * Shows one mail summary row. RefreshUI copies the title, the send time in local time, the goods
 * flag and the status icons from a MailResumeInfo, then computes the expiry text and enables the
 * button. SwitchStatus and UpdateValidDurationUI can be called again on their own later. Both read
 * CurInfo, so RefreshUI must run first.
 */
using System;
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// One pooled row of the mailbox list; MailUIHandler spawns and refills these, so RefreshUI
    /// resets every field. A mail expires ValidDuration seconds after SendTime (0 or less: never).
    /// </summary>
    public class MailUI : MonoBehaviour
    {
        [SerializeField]
        private Button openBtn;
        public Button OpenBtn { get { return openBtn; } }
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text sendTimeText;
        [SerializeField]
        private Text validDurationText;
        [SerializeField]
        private GameObject goodsIcon;
        [SerializeField]
        private GameObject unOpenIcon;
        [SerializeField]
        private GameObject openIcon;
        [SerializeField]
        private GameObject readIcon;

        /// <summary>
        /// Empty until the first RefreshUI.
        /// </summary>
        public string ID { get { return CurInfo != null ? CurInfo.ID : string.Empty; } }
        public bool IsValid { get; private set; }
        public MailResumeInfo CurInfo { get; private set; }

        public void RefreshUI(MailResumeInfo info)
        {
            CurInfo = info;
            titleText.text = info.Title;
            // SendTime is a Unix timestamp in seconds, read as UTC and shown in the device's time
            // zone.
            sendTimeText.text = DateTimeTools.GetDateTimeByTimestamp(info.SendTime).ToLocalTime().ToString("yyyy/MM/dd HH:mm");
            goodsIcon.SetActive(info.Goods);
            SwitchStatus(info.Status);
            UpdateValidDurationUI();
            // A pooled row may have been left disabled, so refilling it enables it again.
            SwitchInteractable(true);
        }

        /// <summary>
        /// Stores the status in CurInfo, so the handler's counters and sort see it.
        /// </summary>
        public void SwitchStatus(MailStatus status)
        {
            // Needs CurInfo set by RefreshUI; while it is still null this line throws.
            CurInfo.Status = status;
            unOpenIcon.SetActive(status == MailStatus.UnOpen);
            openIcon.SetActive(status == MailStatus.Open);
            readIcon.SetActive(status == MailStatus.OpenAndRead);
        }

        public void SwitchInteractable(bool interactable)
        {
            openBtn.interactable = interactable;
        }

        /// <summary>
        /// Recomputes IsValid and the time-left text (MailConfig texts 6/7/8: days, hours,
        /// minutes).
        /// </summary>
        public void UpdateValidDurationUI()
        {
            // A ValidDuration of 0 or less never expires and shows no text.
            if (CurInfo.ValidDuration <= 0)
            {
                IsValid = true;
                validDurationText.text = string.Empty;
                return;
            }
            int timeLeft;
            DateTimeTools.TimeLeftValueType timeLeftType;
            // For example, SendTime 1000000 plus ValidDuration 90000 ends at 1090000; with 30
            // hours left this gives Day 1, and with 90 seconds left it gives Minute 2.
            DateTimeTools.GetTimeLeft(DateTimeTools.GetDateTimeByTimestamp(CurInfo.SendTime + CurInfo.ValidDuration), out timeLeft, out timeLeftType);
            // A passed end gives Error: the mail becomes invalid and, through the final branch,
            // its text is empty.
            IsValid = timeLeftType != DateTimeTools.TimeLeftValueType.Error;
            // The day count shown is capped at 99999.
            if (timeLeftType == DateTimeTools.TimeLeftValueType.Day)
                validDurationText.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "6"), Math.Min(timeLeft, 99999));
            else if (timeLeftType == DateTimeTools.TimeLeftValueType.Hour)
                validDurationText.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "7"), timeLeft);
            else if (timeLeftType == DateTimeTools.TimeLeftValueType.Minute)
                validDurationText.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "8"), timeLeft);
            else
                validDurationText.text = string.Empty;
        }
    }
}
