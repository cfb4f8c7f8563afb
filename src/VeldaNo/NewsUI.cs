/*
 * A pooled list row that shows one news entry. RefreshUI fills the category marker, title, content
 * and date from a NewsInfo and turns the link button back on. SwitchStatus sets the New and Hot
 * badges, and the caller assigns ID for its click handler to read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VeldaNo
{
    public class NewsUI : MonoBehaviour
    {
        public enum Status { Normal, New, Hot }

        [SerializeField]
        private Button linkbtn;
        public Button LinkBtn { get { return linkbtn; } }
        [SerializeField]
        private GameObject newIcon;
        [SerializeField]
        private GameObject hotIcon;
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text contentText;
        [SerializeField]
        private Text dateText;
        [SerializeField]
        private GameObject[] categoryTipArr;
        public string ID;

        #region UpdateUI
        public void SwitchStatus(Status status)
        {
            // Each icon is shown only for its own status; a Normal status shows neither.
            newIcon.SetActive(status == Status.New);
            hotIcon.SetActive(status == Status.Hot);
        }

        public void RefreshUI(NewsInfo data)
        {
            // Subtracting one maps category values onto markers. A type valued 2 lights marker 1.
            // A type valued 0 gives index -1, which matches no marker, so all markers are hidden.
            SetCategoryTip(data.Type);
            SetTitle(data.Title);
            SetContent(data.Content);
            SetDate(data.DisplayDateUIValue);
            // Turns the button back on because NewsUIHandler switches every row off when its
            // window hides.
            SwitchInteractable(true);
        }

        public void SetCategoryTip(NewsType category)
        {
            // An index outside the array, negative or too large, matches no i, so every marker is
            // switched off.
            int index = (int)category - 1;
            for (int i = 0; i < categoryTipArr.Length; i++)
            {
                categoryTipArr[i].SetActive(index == i);
            }
        }

        public void SetTitle(string title)
        {
            titleText.text = title;
        }

        public void SetContent(string content)
        {
            contentText.text = content;
        }

        public void SetDate(string date)
        {
            dateText.text = date;
        }

        public void SwitchInteractable(bool interactable)
        {
            linkbtn.interactable = interactable;
        }
        #endregion
    }
}
