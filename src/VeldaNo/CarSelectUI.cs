/*
 * Shows one car card. RefreshUI copies a car profile into the icon, the name with level, the type
 * badges, story progress and an optional sort number, while RefreshUIGray turns the card into a
 * grayed card with no slot. Start must run before SetButtionAction, because Start builds the
 * change and buy callbacks that SetButtionAction attaches to the buttons. Update and the pointer
 * handlers share press state: press time drives a 0.35-second long-press event, total drag
 * distance decides whether a click counts, and drag events go out with the card's sort index.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VeldaNo
{

    /// <summary>
    /// 車輛樣式介面
    /// </summary>
    public class CarSelectUI : MonoBehaviour,
        IPointerClickHandler,       // 只要指标按压到UI上就会被调用  需要实现一个方法:OnPointerClick
        IPointerEnterHandler,       // 只要指标移动到GameObejct上就会被调用 需要实现一个方法:OnPointerEnter
        IBeginDragHandler,          // 只要开始拖动就会被调用一次 需要实现一个方法:OnBeginDrag
        IDragHandler,               // 在拖动过程中会不断的调用 需要实现一个方法:OnDrag
        IEndDragHandler,            // 当拖动结束的那一帧会被调用 需要实现一个方法:OnEndDrag
        IPointerDownHandler,
        IPointerUpHandler,
        IPointerExitHandler
    {
        /// <summary>
        /// Click reports the model name, sort index and level; change reports the model name and
        /// sort index.
        /// </summary>
        public delegate void OnClickCar(string carID, int carSort, int carLevel);
        public delegate void OnOnChangeCar(string carID, int carSort);
        public delegate void OnBuyCar();

        /// <summary>
        /// 切換排序狀態
        /// </summary>
        public enum ChangeSortState
        {
            /// <summary>
            /// 未知
            /// </summary>
            Idle,

            /// <summary>
            /// 等待排序
            /// </summary>
            FromTarget,

            /// <summary>
            /// 目標方
            /// </summary>
            ToTarget,
        }

        #region 參數宣告
        [SerializeField]
        private GameObject _frame;
        [SerializeField]
        private GameObject _frameGray;
        [SerializeField]
        private Image _logo;
        [SerializeField]
        private Text _nameText;
        [SerializeField]
        private Text _storyText;
        [SerializeField]
        private Text _sortText;
        [SerializeField]
        private GameObject _sortObj;
        [SerializeField]
        private Button _carButton;
        [SerializeField]
        private Button _changeButton;
        [SerializeField]
        private Button _buyButton;
        [SerializeField]
        private GameObject _light;

        [SerializeField]
        private GameObject _defaultCarSign;

        [SerializeField]
        private GameObject _appCarSign;
        [SerializeField]
        private GameObject _vipCarSign;
        [SerializeField]
        private GameObject _trialCarSign;
        [SerializeField]
        private GameObject _teamCarSign;

        /// <summary>
        /// These are plain public delegate fields, so owners assign them directly, and
        /// SetButtionAction leaves them in place.
        /// </summary>
        public OnClickCar OnClickCarButton;
        public OnOnChangeCar OnChangeCarButton;
        public OnBuyCar OnBuyCarButton;

        [SerializeField]
        private SoundPlayer _sound;

        [SerializeField]
        private GameObject _upgradeMax;

        [SerializeField]
        private GameObject _upgradeMaxLight;

        /// <summary>
        /// 車輛ID
        /// </summary>
        private string _carID = string.Empty;

        /// <summary>
        /// Set only by RefreshUI; RefreshStoryInfo, ToggleLight and the upgrade checks read it, so
        /// RefreshUI must run before them.
        /// </summary>
        private CarProfile _carProfile;

        private int _carLevel;   // 车辆等级

        /// <summary>
        /// _isPointerDown and _pressedStartTime are set on pointer down, and up or exit clears
        /// _isPointerDown. _longPressTriggered keeps Update from firing more than once per press.
        /// _longPressLock turns long-press detection off altogether.
        /// </summary>
        private bool _isPointerDown;
        private bool _longPressTriggered;
        private float _pressedStartTime;
        private bool _longPressLock;
        /// <summary>
        /// 目前車輛排序
        /// </summary>
        private int _carSort = -1;
        /// <summary>
        /// -1 means the card has no slot, as RefreshUI's default and RefreshUIGray leave it.
        /// </summary>
        public int Index => _carSort;

        /// <summary>
        /// Stays Vector3.zero until SetOrigLocalPos captures the current local position.
        /// </summary>
        private Vector3 _origLocalPos;
        public Vector3 CurOrigPos => _origLocalPos;

        /// <summary>
        /// Every one of these carries Index so listeners know which slot raised it.
        /// SetButtionAction nulls them all, so subscribe after calling it.
        /// </summary>
        public event System.Action<int, PointerEventData> OnBeginDragRacingCarInfo;
        public event System.Action<int, PointerEventData> OnPointerEnterRacingCarInfo;
        public event System.Action<int, PointerEventData> OnDragRacingCarInfo;
        public event System.Action<int, PointerEventData> OnEndDragRacingCarInfo;

        public event System.Action<int> OnLongPressCarInfo;
        #endregion

        #region 基本功能
        /// <summary>
        /// Built once in Start and reused. The lambdas read _carID and _carSort when they run, so
        /// they report the values from the latest RefreshUI or SetSort.
        /// </summary>
        UnityEngine.Events.UnityAction _onChangeCarButton;
        UnityEngine.Events.UnityAction _onBuyCarButton;

        public void Start()
        {
            _onChangeCarButton = () =>
            {
                if (OnChangeCarButton != null)
                    OnChangeCarButton(_carID, _carSort);
            };

            _onBuyCarButton = () =>
            {
                if (OnBuyCarButton != null)
                    OnBuyCarButton();
            };
        }

        private void Update()
        {
            if (_longPressLock)
                return;

            // Uses scaled game time. Pressed at Time.time 10.0, the event fires on the first frame
            // at or after 10.35, unless pointer up or exit has cleared _isPointerDown first.
            if (base.gameObject.activeSelf && _isPointerDown && !_longPressTriggered && Time.time - _pressedStartTime >= 0.35f)
            {
                // Latched before invoking so later frames of the same press do not fire again;
                // OnPointerDown clears it.
                _longPressTriggered = true;

                if (OnLongPressCarInfo != null)
                    OnLongPressCarInfo(Index);
            }
        }

        /// <summary>
        /// 設定本身初始位置
        /// </summary>
        public void SetOrigLocalPos()
        {
            _origLocalPos = transform.localPosition;
        }

        /// <summary>
        /// 更新UI
        /// </summary>
        /// <param name="profile">車輛資料</param>
        /// <param name="sort">排序索引</param>
        /// <param name="showButton">顯示按鈕</param>
        public void RefreshUI(CarProfile profile, int sort = -1, bool showButton = true)
        {
            _carProfile = profile;
            _carID = profile.ModelName;
            _carLevel = profile.Level;
            _carSort = sort;
            // The icon is looked up by model name.
            _logo.sprite = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetIcon<Sprite>(_carID);

            // Each badge depends on its own CarType comparison, so at most one shows, and any
            // other car type shows none.
            _appCarSign.SetActive(profile.CarType == CarType.AppLogin);
            _vipCarSign.SetActive(profile.CarType == CarType.VIP);
            _trialCarSign.SetActive(profile.CarType == CarType.Trial);
            _teamCarSign.SetActive(profile.CarType == CarType.TeamLevelMax);

            string carName = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(_carID);
            // For example, level 5 gives the name, three spaces, a small white "Lv", then a
            // colored 5.
            _nameText.text = carName + "   <size=30><color=#FEFFFF>Lv</color></size> <color=#A1CFEC>" + profile.Level + "</color>";
            RefreshStoryInfo();

            // A non-negative sort shows the one-based sort badge, plus the change button when
            // showButton is true; a negative sort hides both whatever showButton is.
            if (sort >= 0)
            {
                _sortObj.SetActive(true);
                _sortText.gameObject.SetActive(true);
                SetSortText();
                _changeButton.gameObject.SetActive(showButton);
                ToggleIsDefaultSign();
                Debug.Log("max = " + CarProfile.IsCarUpgradeMax(_carProfile) + "  car = "+_carProfile.ModelName);
            }
            else
            {
                _sortObj.SetActive(false);
                _sortText.gameObject.SetActive(false);
                _changeButton.gameObject.SetActive(false);
                ToggleIsDefaultSign();
            }

            // Set after the sort branch, so the upgrade-max badge shows whether or not the card
            // has a slot.
            _upgradeMax.SetActive(CarProfile.IsCarUpgradeMax(_carProfile));
            _frameGray.SetActive(false);
            _frame.SetActive(true);

            // Each refresh turns clicking back on.
            CarButtonSetInteractable(true);
        }

        /// <summary>
        /// 更新UI灰化
        /// </summary>
        public void RefreshUIGray()
        {
            // Only the slot is cleared: Index and the change callback report -1, while the icon,
            // name and profile from the last RefreshUI stay.
            _carSort = -1;
            _frame.SetActive(false);
            _frameGray.SetActive(true);

            _sortObj.SetActive(false);
            _sortText.gameObject.SetActive(false);
            ToggleIsDefaultSign();
        }

        /// <summary>
        /// 更新劇情輪數資訊
        /// </summary>
        private void RefreshStoryInfo()
        {
            // Round 1 with no story entries means there is no progress to show, so the text is
            // hidden.
            if (_carProfile.StoryRound == 1 && _carProfile.Stories.Count == 0)//没有进入过story
            {
                _storyText.gameObject.SetActive(false);
                return;
            }
            else
                _storyText.gameObject.SetActive(true);

            // A template whose "{0}" is replaced with a round number below.
            string currStoryRoundText = ISingleton<UIConfigMgr>.Inst.GameSettingConfig.GetText("71");
            // Starts at 1, so a car whose keys never parse counts as chapter 1.
            int chapterHighest = 1;
            System.Collections.Generic.Dictionary<int, int> chapterStage = new System.Collections.Generic.Dictionary<int, int>();

            int stageCompleteNum = 0;
            foreach (var story in _carProfile.Stories)
            {
                // The chapter is the first two characters of the key; key "0305" gives "03", which
                // parses to 3. A failed TryParse sets chapterInt to 0, so completed stages with
                // such keys are tallied under chapter 0.
                string chapterStr = "" + story.Key[0] + story.Key[1];
                int chapterInt = 1;
                if (int.TryParse(chapterStr, out chapterInt))
                {
                    if (chapterInt > chapterHighest)
                    {
                        chapterHighest = chapterInt;
                    }
                }
                // Completed stages are counted in total and per chapter; the per-chapter count
                // decides below whether the highest chapter is finished.
                if (story.Value.State == StoryStatusCode.Complete)
                {
                    stageCompleteNum++;
                    if (chapterStage.ContainsKey(chapterInt))
                    {
                        chapterStage[chapterInt]++;
                    }
                    else
                        chapterStage.Add(chapterInt, 1);

                }
            }


            string currChapterText = string.Empty;

            // All three conditions must hold: round, highest chapter and total completed stages
            // each equal their maximum. The round then shows its maximum, and the chapter part
            // comes from a different text entry.
            if (_carProfile.StoryRound == CarProfile.StoryRoundMax &&
                chapterHighest == CarProfile.StoryChapterMax &&    // 轮数打满
                stageCompleteNum == CarProfile.StoryStageMax)
            {
                currStoryRoundText = currStoryRoundText.Replace("{0}", CarProfile.StoryRoundMax.ToString());
                currChapterText = ISingleton<UIConfigMgr>.Inst.GameSettingConfig.GetText("73"); // 通关
            }
            else
            {
                // When every stage of the highest chapter reached is complete and more chapters
                // exist, the next chapter is shown. For example, with StoryStagePerChapter 5 and
                // five completions in chapter 2, chapter 3 is displayed.
                if (chapterHighest < CarProfile.StoryChapterMax                               // 车辆阶段小于MAX
                    && chapterStage.ContainsKey(chapterHighest)
                    && chapterStage[chapterHighest] == CarProfile.StoryStagePerChapter)           // 有本阶段完成的情况
                {
                    chapterHighest++;                                                         // 阶段提高一个
                }

                currStoryRoundText = currStoryRoundText.Replace("{0}", _carProfile.StoryRound.ToString());
                currChapterText = ISingleton<UIConfigMgr>.Inst.GameSettingConfig.GetText("72");
                currChapterText = currChapterText.Replace("{0}", chapterHighest.ToString());
            }

            // Round and chapter text are joined with two spaces.
            _storyText.text = currStoryRoundText + "  " + currChapterText;
        }

        /// <summary>
        /// 設定功能元件監聽行為
        /// </summary>
        public void SetButtionAction()
        {
            // Existing listeners are cleared first, so repeated calls do not stack handlers.
            _carButton.onClick.RemoveAllListeners();
            _changeButton.onClick.RemoveAllListeners();
            _buyButton.onClick.RemoveAllListeners();
            _carButton.onClick.RemoveAllListeners();

            // Drops every subscriber to the drag, enter and long-press events.
            OnBeginDragRacingCarInfo = null;
            OnPointerEnterRacingCarInfo = null;
            OnDragRacingCarInfo = null;
            OnEndDragRacingCarInfo = null;

            OnLongPressCarInfo = null;

            _changeButton.onClick.AddListener(_onChangeCarButton);
            _buyButton.onClick.AddListener(_onBuyCarButton);
            // The car button only plays a sound; the click callback comes through OnPointerClick.
            _carButton.onClick.AddListener(_sound.Play);
        }

        /// <summary>
        /// 設定排序
        /// </summary>
        /// <param name="sort">排序</param>
        public void SetSort(int sort)
        {
            // Changes the slot and its number without touching which objects are visible.
            _carSort = sort;
            SetSortText();
        }

        /// <summary>
        /// 設定排序文字
        /// </summary>
        public void SetSortText()
        {
            // Shown one-based: slot 0 displays "1".
            _sortText.text = (_carSort + 1).ToString();
        }

        public void LockLongPress(bool isLock)
        {
            // While locked, Update skips long-press detection, but the pointer handlers still
            // update press state.
            _longPressLock = isLock;
        }


        /// <summary>
        /// 切換燈光
        /// </summary>
        /// <param name="open">開啟</param>
        public void ToggleLight(bool open)
        {
            _light.SetActive(open);
            if (open)
            {
                // The upgrade-max glow joins the light only for a car at max upgrade.
                _upgradeMaxLight.SetActive(CarProfile.IsCarUpgradeMax(_carProfile));
            }
            else
            {
                _upgradeMaxLight.SetActive(false);
            }
        }

        public void ToggleIsDefaultSign()
        {
        }
        #endregion

        #region 拖曳相關
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (base.gameObject.activeSelf)
            {
                if (OnBeginDragRacingCarInfo != null)
                    OnBeginDragRacingCarInfo(Index, eventData);

                // Seeds the previous position so the first OnDrag measures from where the drag
                // began.
                this._preDragPos = eventData.position;
            }
        }

        private Vector2 _preDragPos;
        private float _dragAccum;

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (base.gameObject.activeSelf)
            {
                // Movement since the previous drag event, in screen pixels.
                var dt = (_preDragPos - eventData.position).magnitude;

                // Every step adds to the total that OnPointerClick tests, even steps too small to
                // be forwarded.
                _dragAccum += dt;

                // Only steps over 5 pixels are forwarded. A drag made of many small steps
                // therefore raises no drag events, yet it can still cancel the click.
                if (dt > 5f)
                {
                    if (OnDragRacingCarInfo != null)
                        OnDragRacingCarInfo(Index, eventData);
                }

                // Updated on every call so each step is measured from the last event.
                this._preDragPos = eventData.position;
            }
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (base.gameObject.activeSelf)
            {
                if (OnEndDragRacingCarInfo != null)
                    OnEndDragRacingCarInfo(Index, eventData);
            }
        }

        public void SetShowSelf()
        {
            // Unity cannot start a coroutine on an inactive object, so a hidden card is skipped.
            if (base.gameObject.activeSelf)
                StartCoroutine(ShowSelf());
        }

        /// <summary>
        /// Hides both frames, waits one frame, then shows only the normal frame.
        /// </summary>
        private System.Collections.IEnumerator ShowSelf()
        {
            _frame.SetActive(false);

            _frameGray.SetActive(false);

            yield return null;

            _frame.SetActive(true);
        }
        #endregion

        #region 滑鬼相關
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (base.gameObject.activeSelf && OnPointerEnterRacingCarInfo != null)
                OnPointerEnterRacingCarInfo(Index, eventData);
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (base.gameObject.activeSelf)
            {

                // Starts a new press: clears the long-press latch, the drag total and the press
                // time.
                _isPointerDown = true;
                _longPressTriggered = false;
                _dragAccum = 0f;

                _pressedStartTime = Time.time;
            }
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (base.gameObject.activeSelf)
            {
                // Leaving the card cancels a pending long press; the drag total keeps its value.
                _isPointerDown = false;
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (base.gameObject.activeSelf)
            {
                // Release also raises OnEndDragRacingCarInfo, so listeners get it after a plain
                // tap as well as after a drag.
                if (OnEndDragRacingCarInfo != null)
                    OnEndDragRacingCarInfo(Index, eventData);

                _isPointerDown = false;
            }
        }

        /// <summary>
        /// False until RefreshUI or CarButtonSetInteractable sets it.
        /// </summary>
        private bool _canClickCarButton;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (base.gameObject.activeSelf)
            {
                // A click counts only if the total movement since pointer down is at most 5
                // pixels. Ten 1-pixel steps total 10 and reject the click, even though no drag
                // event went out.
                var absDrag = _dragAccum;
                var isInAccum = absDrag <= 5f;
                if (_canClickCarButton)
                {
                    if (isInAccum && OnClickCarButton != null)
                        OnClickCarButton(_carID, _carSort, _carLevel);
                }
            }
        }
        #endregion

        #region UI面板操作行為
        /// <summary>
        /// 切換開關物件
        /// </summary>
        public void Toggle(bool show)
        {
            gameObject.SetActive(show);
        }

        public void CarButtonSetInteractable(bool interactable)
        {
            _canClickCarButton = interactable;
        }
        #endregion
        /// <summary>
        /// An editor context-menu entry that hides the card.
        /// </summary>
        [ContextMenu("init ui")]
        void initInEditorUI()
        {
            Toggle(false);
        }
    }
}
