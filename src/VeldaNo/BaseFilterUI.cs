/*
 * Base for dropdown filters: a button toggles a panel that slides open or closed by animating the
 * bottom offset of RectTransformPanel, and pooled toggle bubbles inside it each receive one
 * callback from onFilterList. Subclasses fill onFilterList, spawn the bubbles and then call
 * SwitchActions(true), which pairs the i-th in-use pool object with onFilterList[i]. Each open or
 * close stops the coroutine stored in CoroutineDropDonwn before starting a new one, so only one
 * slide runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using VeldaNo;

namespace VeldaNo
{
    public class BaseFilterUI : MonoBehaviour
    {
        [SerializeField]
        Button chooseFilterBtn;
        [SerializeField]
        protected Text curFilterText;
        [SerializeField]
        GameObject RootPanel;
        [SerializeField]
        protected GameObject ContentListPanel; //當前清單
        [SerializeField]
        protected GamePool GamePoolListObj; //氣泡Prb
        [SerializeField]
        RectTransform Arrow; //箭頭
        [SerializeField]
        RectTransform RectTransformPanel;
        [SerializeField]
        SoundPlayer Sound;

        [SerializeField]
        Coroutine CoroutineDropDonwn;

        protected const float _standardRatio = 17.777779f;
        float DropDonwnTimer; //下滑時間
        /// <summary>
        /// Slide distance: opening drives offsetMin.y to -ScreenHight.
        /// </summary>
        protected float ScreenHight; //內容物高度
        bool IsOpen;

        UnityEngine.Events.UnityAction onChooseFilter;
        protected List<UnityEngine.Events.UnityAction<bool>> onFilterList = new List<UnityEngine.Events.UnityAction<bool>>();
        public int SelectingIndex { get; set; }

        public virtual void Start()
        {  
            // RootPanel is activated on every press, so the panel also stays visible during the
            // closing slide, which deactivates it when that slide ends.
            onChooseFilter = () =>
            {
                RootPanel.SetActive(true);
                IsOpen = !IsOpen;
                if (IsOpen)
                {
                    if (CoroutineDropDonwn != null)
                        StopCoroutine(CoroutineDropDonwn);
                    CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayForward());
                    // The identity rotation marks the open state; each closing path sets the other
                    // rotation.
                    Arrow.rotation = new Quaternion(0, 0, 0, 1);
                }
                else
                {
                    if (CoroutineDropDonwn != null)
                        StopCoroutine(CoroutineDropDonwn);
                    CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayReverse());
                    Arrow.rotation = new Quaternion(0, 0, 180, 1);
                }
            };

            ForceClosePanel();
        }

        /// <summary>
        /// Lerps offsetMin from its current value to y = -ScreenHight over DropDonwnTimer seconds.
        /// Starting from the current value lets an interrupted slide resume: with a 0.3 s timer, a
        /// close 0.1 s into an open starts from the part-way offset and still takes 0.3 s. The
        /// final assignment snaps exactly to the goal.
        /// </summary>
        public IEnumerator CR_DropDonwnPlayForward()
        {
            Vector2 tmp = RectTransformPanel.offsetMin;//原先的size
            Vector2 goal = new Vector2(RectTransformPanel.offsetMin.x, -ScreenHight);
            float dur = 0;
            while (dur <= DropDonwnTimer)
            {
                dur += Time.deltaTime;
                RectTransformPanel.offsetMin = Vector2.Lerp(tmp, goal, dur / DropDonwnTimer);
                yield return null;
            }
            RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x, -ScreenHight);
        }

        /// <summary>
        /// Same slide toward y = 0; RootPanel is deactivated only when the slide runs to its end,
        /// so an open that stops this coroutine leaves the panel active.
        /// </summary>
        public IEnumerator CR_DropDonwnPlayReverse()
        {
            Vector2 tmp = RectTransformPanel.offsetMin;//原先的size
            Vector2 goal = new Vector2(RectTransformPanel.offsetMin.x, 0);
            float dur = 0;
            while (dur <= DropDonwnTimer)
            {
                dur += Time.deltaTime;
                RectTransformPanel.offsetMin = Vector2.Lerp(tmp, goal, dur / DropDonwnTimer);
                yield return null;
            }
            RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x, 0);
            RootPanel.SetActive(false);
        }

        /// <summary>
        /// Lets a subclass request the animated close from inside a toggle callback after an
        /// optional delay.
        /// </summary>
        public IEnumerator CR_ClosePanel(float time = 0f)
        {
            yield return new WaitForSeconds(time);
            FilterClosePanel();
        }

        /// <summary>
        /// Passing true rebinds from scratch: RemoveAllListeners comes first so repeated calls do
        /// not stack handlers, and each toggle then gets its filter callback plus the click sound.
        /// </summary>
        public void SwitchActions(bool enable)
        {
            if (enable)
            {
                chooseFilterBtn.onClick.RemoveAllListeners();
                chooseFilterBtn.onClick.AddListener(onChooseFilter);

                int Count = GamePoolListObj.GetUseObjects().Count;
                for (int i = 0; i < Count; ++i)
                {
                    Toggle toggle = GamePoolListObj.GetUseObjects()[i].GetComponent<Toggle>();
                    toggle.onValueChanged.RemoveAllListeners();
                    // onFilterList must hold at least as many entries as there are in-use bubbles,
                    // or this indexing throws.
                    toggle.onValueChanged.AddListener(onFilterList[i]); // 點選氣泡
                    toggle.onValueChanged.AddListener(Sound.Play);
                }
            }
            else
            {
                // Passing false strips every listener from the button and from each bubble toggle,
                // including any listeners added elsewhere.
                chooseFilterBtn.onClick.RemoveAllListeners();
                int Count = GamePoolListObj.GetUseObjects().Count;
                for (int i = 0; i < Count; ++i)
                {
                    Toggle toggle = GamePoolListObj.GetUseObjects()[i].GetComponent<Toggle>();
                    toggle.onValueChanged.RemoveAllListeners();
                }
            }
        }

        /// <summary>
        /// Animated close; unlike onChooseFilter it does not reactivate RootPanel before sliding.
        /// </summary>
        public void FilterClosePanel()
        {
            IsOpen = false;
            Arrow.rotation = new Quaternion(0, 0, 180, 1);
            if (CoroutineDropDonwn != null)
                StopCoroutine(CoroutineDropDonwn);
            CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayReverse());
        }

        /// <summary>
        /// Instant close with no animation; Start calls it so the panel begins hidden and the arrow
        /// begins in the closed rotation.
        /// </summary>
        public void ForceClosePanel()
        {
            IsOpen = false;
            Arrow.rotation = new Quaternion(0, 0, 180, 1);
            RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x, ScreenHight);
            RootPanel.SetActive(false);
        }
    }
}
