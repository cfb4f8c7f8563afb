/*
 * Drives a drop-down that picks a car style filter. Start builds one toggle callback per FilterAry
 * entry and closes the panel at once. RefreshUI then fills the pooled list with one entry per
 * filter, and SwitchActions ties the open button and those pooled toggles to the callbacks by
 * index, so RefreshUI must run before SwitchActions(true). The panel opens and closes by sliding
 * RectTransformPanel's bottom offset between ScreenHight and 0, with one slide coroutine at a
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeldaNo
{
    public class CarStyleFilterUI : MonoBehaviour
    {
        [SerializeField] private Button chooseFilterBtn;
        [SerializeField] private Text curFilterText;
        private UnityAction onChooseFilter;

        [SerializeField] private FilterItem[] FilterAry;
        private List<UnityAction<bool>> onFilterList = new List<UnityAction<bool>>();

        [SerializeField] private GameObject RootPanel;
        [SerializeField] private GameObject ContentListPanel;
        [SerializeField] private GamePool GamePoolListObj;
        [SerializeField] private ScrollRect ScrollRectMainPanel;
        [SerializeField] private RectTransform Arrow;
        [SerializeField] private RectTransform RectTransformPanel;

        [SerializeField] private SoundPlayer chooseItemSound = null;

        /// <summary>
        /// Holds the slide now running, so each open or close stops it before starting the next and
        /// two slides never move the panel at once.
        /// </summary>
        [SerializeField] private Coroutine CoroutineDropDonwn;
        private const float _standardRatio = 17.777779f;

        private float ScreenHight;
        private float DropDonwnTimer = 0.2f;
        private bool IsOpen = false;

        public event System.Action<CarInfo.StyleType> OnSelectingStyleChanged;
        public CarInfo.StyleType SelectingStyle { get; private set; }

        // Start is called before the first frame update
        void Start()
        {
            SetAccordingRatioModifyPanelSetting();
            SelectingStyle = CarInfo.StyleType.None;
            // Each press flips IsOpen. RootPanel is switched on in both directions so the closing
            // slide stays visible until CR_DropDonwnPlayReverse switches it off, and the main
            // scroll view is disabled while the panel is open.
            onChooseFilter = () =>{
                RootPanel.SetActive(true);
                IsOpen = !IsOpen;
                ScrollRectMainPanel.enabled = !IsOpen;
                if (IsOpen == true)
                {
                    if (CoroutineDropDonwn != null)
                    {
                        StopCoroutine(CoroutineDropDonwn);
                    }
                    CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayForward());
                    Arrow.rotation = new Quaternion(0f, 0f, 0f, 1f);
                }
                else
                {
                    if (CoroutineDropDonwn != null)
                    {
                        StopCoroutine(CoroutineDropDonwn);
                    }
                    CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayReverse());
                    Arrow.rotation = new Quaternion(0f, 0f, 180f, 1f);
                }
            };

            // Runs five times, for i from -1 to 3, reading FilterAry[0] to FilterAry[4], so
            // FilterAry needs at least five entries and onFilterList ends up with five callbacks
            // in that order.
            for( int i = -1; i < 4; ++i )
            {
                // Declared inside the loop so each callback keeps its own entry rather than the
                // last one.
                FilterItem filter = FilterAry[i + 1];
                UnityAction<bool> Callback = (value) =>
                {
                    if (value == true)
                    {
                        curFilterText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "12").Replace(@"\n", "\n") + " : " + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.CarStyleConfig, filter.NameKey).Replace(@"\n", "\n");
                        SelectingStyle = filter.Style;
                        if( OnSelectingStyleChanged != null )
                        {
                            OnSelectingStyleChanged(SelectingStyle);
                        }
                        StartCoroutine(CR_ClosePanel(0f));
                    }
                };
                onFilterList.Add(Callback);
            }
            // Starts hidden with no slide; this needs ScreenHight, which the first line of Start
            // has already computed.
            ForceClosePanel();
        }

        /// <summary>
        /// Sets the slide-out distance from the screen aspect. For example, 1080 by 2340 gives
        /// 21.67, which rounds to 22 and is not below 18, so ScreenHight becomes 21.67 / 17.78 *
        /// 1920 = 2340; 1080 by 1920 gives exactly 1920, and 1536 by 2048 gives 13.33, which is
        /// below the threshold, so the value stays 1920.
        /// </summary>
        private void SetAccordingRatioModifyPanelSetting()
        {
            float imageRatio = (float)Screen.height / Screen.width * 10;
            if (Mathf.Round(imageRatio) >= Mathf.Round(_standardRatio))
            {
                // imageRatio >= ratio
                ScreenHight = imageRatio / _standardRatio * 1920;
            }
            else
            {
                // imageRatio < ratio
                ScreenHight = 1920;
            }
        }

        /// <summary>
        /// Slides from wherever the offset is now, so an interrupted close reverses from its
        /// current spot. With the 0.2 s length, a frame at 0.1 s sits halfway; the last step may
        /// pass 1, which Vector2.Lerp clamps, and the final line snaps the offset to exactly 0.
        /// </summary>
        public IEnumerator CR_DropDonwnPlayForward()
        {
            Vector2 tmp = RectTransformPanel.offsetMin;
            Vector2 goal = new Vector2(RectTransformPanel.offsetMin.x, 0);
            float dur = 0;
            while (dur <= DropDonwnTimer)
            {
                dur += Time.deltaTime;
                RectTransformPanel.offsetMin = Vector2.Lerp(tmp, goal, (float)(dur / DropDonwnTimer));
                yield return null;
            }
            RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x, 0);
        }

        public IEnumerator CR_DropDonwnPlayReverse()
        {
            Vector2 tmp = RectTransformPanel.offsetMin;
            Vector2 goal = new Vector2(RectTransformPanel.offsetMin.x, ScreenHight);
            float dur = 0;
            while (dur <= DropDonwnTimer)
            {
                dur += Time.deltaTime;
                RectTransformPanel.offsetMin = Vector2.Lerp(tmp, goal, (float)(dur / DropDonwnTimer));
                yield return null;
            }
            // RootPanel is switched off only once the slide completes; if this coroutine is
            // stopped early, the panel stays active.
            RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x, ScreenHight);
            RootPanel.SetActive(false);
        }

        public IEnumerator CR_ClosePanel(float time)
        {
            yield return new WaitForSeconds(time);
            FilterClosePanel();
        }

        /// <summary>
        /// Returns all pooled items, then spawns five in FilterAry order. Item i is marked on when
        /// i equals the style's integer value, matching the (int)style + 1 index used into
        /// FilterAry.
        /// </summary>
        public void RefreshUI(CarInfo.StyleType style)
        {
            SelectingStyle = style;
            curFilterText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "12").Replace(@"\n", "\n") + " : " +
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.CarStyleConfig, FilterAry[(int)SelectingStyle + 1].NameKey).Replace(@"\n", "\n");
            GamePoolListObj.DespawnAll();
            for (int i = -1; i < 4; ++i)
            {
                var obj = GamePoolListObj.Spawn(ContentListPanel.transform);
                obj.GetComponent<FilterSelectListUIObj>().Setup(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.CarStyleConfig, FilterAry[i + 1].NameKey).Replace(@"\n", "\n"), (i == (int)SelectingStyle));
            }
        }

        /// <summary>
        /// Pairs the k-th used pool object's Toggle with onFilterList[k], so it relies on the pool
        /// listing objects in spawn order; more than five used objects would index past
        /// onFilterList. Calls should come in true/false pairs, since false removes exactly what
        /// true added.
        /// </summary>
        public void SwitchActions(bool enable)
        {
            if (enable == true)
            {
                chooseFilterBtn.onClick.AddListener(onChooseFilter);
                int size = GamePoolListObj.GetUseObjects().Count;
                for (int i = 0; i < size; ++i)
                {
                    GamePoolListObj.GetUseObjects()[i].GetComponent<Toggle>().onValueChanged.AddListener(onFilterList[i]);
                    GamePoolListObj.GetUseObjects()[i].GetComponent<Toggle>().onValueChanged.AddListener(SoundPlay);
                }
            }
            else
            {
                chooseFilterBtn.onClick.RemoveListener(onChooseFilter);
                int size = GamePoolListObj.GetUseObjects().Count;
                for (int i = 0; i < size; ++i)
                {
                    GamePoolListObj.GetUseObjects()[i].GetComponent<Toggle>().onValueChanged.RemoveListener(onFilterList[i]);
                    GamePoolListObj.GetUseObjects()[i].GetComponent<Toggle>().onValueChanged.RemoveListener(SoundPlay);
                }
            }
        }

        private void SoundPlay(bool ison)
        {
            if (ison == true)
            {
                chooseItemSound.Play();
            }
        }

        /// <summary>
        /// Closes with the slide and re-enables the main scroll view; ForceClosePanel does the same
        /// instantly and switches RootPanel off itself.
        /// </summary>
        public void FilterClosePanel()
        {
            IsOpen = false;
            Arrow.rotation = new Quaternion(0f, 0f, 180f, 1f);
            if (CoroutineDropDonwn != null)
            {
                StopCoroutine(CoroutineDropDonwn);
            }
            CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayReverse());
            ScrollRectMainPanel.enabled = true;
        }
        public void ForceClosePanel()
        {
            IsOpen = false;
            Arrow.rotation = new Quaternion(0f, 0f, 180f, 1f);
            RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x, ScreenHight);
            ScrollRectMainPanel.enabled = true;
            RootPanel.SetActive(false);
        }

        #region Module

        /// <summary>
        /// Inspector entry pairing a style with its text key; its place in FilterAry must equal the
        /// style's integer value plus one.
        /// </summary>
        [System.Serializable]
        public class FilterItem
        {
            public CarInfo.StyleType Style;
            public string NameKey;
        }

        #endregion
    }
}
