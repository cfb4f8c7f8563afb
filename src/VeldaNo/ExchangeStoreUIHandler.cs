/*
 * Drives an exchange-store window that lists products by item-type tab for one selected car and
 * shows that car through a showroom camera. Window events drive the lifecycle: onShowBefore wires
 * the tabs and runs checkData, which may first fetch the player's cars and re-run itself.
 * checkData then picks the car, builds its model, shows only tabs with stock, turns one on and
 * sets remind marks. onAfterShow starts a chain of list requests, one item type at a time, and a
 * car picked during that chain waits for the current response. Panel, TweenPlayToggleGroup and
 * SoundPlayToggleGroup are indexed in step with allItemToggles.
 */
using ValriZo;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class ExchangeStoreUIHandler : MonoBehaviour
    {
        #region Inspector

        [SerializeField] private WindowHandler window;
        [SerializeField] private Button closeBtn;

        #endregion

        #region Variables

        // System
        private CarSystem carSystem;
        /// <summary>
        /// Each system is created in Awake; carSystem and playerSystem have their callbacks cleared
        /// in OnDestroy.
        /// </summary>
        private PlayerSystem playerSystem;

        // DataTimer
        private DataTimer carsDataTimer;
        /// <summary>
        /// Fetched from DataTimerMgr on every show; ShouldRefresh on carsDataTimer decides whether
        /// checkData must first request the player's cars.
        /// </summary>
        private DataTimer racingCarDataTimer;

        // Actions
        private UnityEngine.Events.UnityAction onCloseAction;

        // waiting ui id
        private List<int> waitingIdList = new List<int>();

        #endregion

        #region MyRegion

        #region Toggle

        [SerializeField] private ScrollRect productTypeScroll;
        [SerializeField] private Transform productTypeScrollTrans;
        [SerializeField] private ToggleGroup toggleGroup;
        [SerializeField] private ItemTypeToggle[] allItemToggles;
        /// <summary>
        /// Entry i plays the tab animation for allItemToggles[i]; it is bound in onAfterShow, not
        /// onShowBefore, so the tab turned on while the window opens only snaps via ResetViewToTo.
        /// </summary>
        [SerializeField] private List<ArkTweenPlayer> TweenPlayToggleGroup;
        /// <summary>
        /// Entry i is bound to allItemToggles[i] in AddTabSound, which runs only after checkData
        /// has turned on the first tab.
        /// </summary>
        [SerializeField] private List<SoundPlayer> SoundPlayToggleGroup;

        /// <summary>
        /// Built once in init, one closure per toggle, so each show can add and remove the very
        /// same delegate instances.
        /// </summary>
        private UnityEngine.Events.UnityAction<bool>[] onAllItemToggleActions;


        #endregion

        #region Panel Values

        /// <summary>
        /// Panel[i] is the product list that opens when allItemToggles[i] turns on.
        /// </summary>
        [SerializeField] private IBaseStoreUI[] Panel;

        [SerializeField] private ScrollRect ProductScrollRect;

        /// <summary>
        /// Set by CR_OpenItemList once a panel has been shown; it is null if that panel does not
        /// implement IBaseStoreUIHandler.
        /// </summary>
        private IBaseStoreUIHandler NowPanelIBaseStoreUIHandler;
        #endregion

        private LobbyUIHandler lobbyUIHandler;

        #region CarUI
        [SerializeField] private FilterSelectCarUIHandler FilterselectCarUI;
        private CarProfile selectingCarProfile;
        private CarOutfitIDProfile curCarOutfit;
        private Dictionary<string, CarProfileOrigin> curCarProfileDic;

        #endregion

        #region CarImgDisplay
        [SerializeField] private RawImage CarImg;
        [SerializeField] private Image BG;
        [SerializeField] private Canvas CarImgCanvas;
        [SerializeField] private Vector2 CarImgPos;
        /// <summary>
        /// Starts at 0, so the first SetAccordingRatioModifyPanelSetting call always applies the
        /// layout unless the ratio is exactly 0.
        /// </summary>
        private float PreRatio;
        /// <summary>
        /// Compared only after rounding, so it acts as 18 in IsHightAspect.
        /// </summary>
        private const float _standardRatio = 17.777779f;

        [SerializeField] private UnityEngine.UI.ContentSizeFitter ContentSizeFitter;
        [SerializeField] private RectTransform ContentPanel;

        private Camera CarCamera;
        /// <summary>
        /// Created once in Awake at 1280x1280 and used only when the screen is not high-aspect.
        /// </summary>
        private RenderTexture CarRenderTexture;
        #endregion

        /// <summary>
        /// Reset on each show, because onHideBefore removes the sound listeners that AddTabSound
        /// adds.
        /// </summary>
        private bool HasAddTadSound;

        #endregion

        #region Actions
        protected StoreSystem storeSystem;
        /// <summary>
        /// Holds the item type of the request in flight, used only in the failure log.
        /// </summary>
        private ItemType preGetItemType;
        private DataTimer preDataTimer;
        /// <summary>
        /// True while a list request is pending; onSelectedCar checks it so car changes never
        /// overlap a request.
        /// </summary>
        private bool isListPreGeting;
        /// <summary>
        /// Set by onSelectedCar; when true, onPreGetListResponse runs ChangeCar instead of
        /// continuing the chain.
        /// </summary>
        private bool isCarChange;
        /// <summary>
        /// Model keys built as "Default_" plus each CarName in StoreInfo.CarSelectList, passed to
        /// AppCarMgr when the selected car is not owned by the player.
        /// </summary>
        private List<string> carDiaplayLists = new List<string>();
        /// <summary>
        /// Only the most recent pick is kept, so if several cars are chosen during one request,
        /// ChangeCar applies only the last.
        /// </summary>
        private string changeCarId = string.Empty;

        #endregion

        #region Unity Event

        /// <summary>
        /// The systems must exist before init and the window callbacks, and the camera and render
        /// texture must exist before SetAccordingRatioModifyPanelSetting, because
        /// CorrectAspectForCarRawImg uses both.
        /// </summary>
        private void Awake()
        {
            #region System
            carSystem = new CarSystem();
            playerSystem = new PlayerSystem();
            storeSystem = new StoreSystem();
            #endregion

            init();

            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
            // The showroom camera is found by scene path, so a scene without "ShowRoom/Camera"
            // fails here.
            CarCamera = GameObject.Find("ShowRoom/Camera").GetComponent<Camera>();
            CarRenderTexture = new RenderTexture(1280, 1280, 0);

            SetAccordingRatioModifyPanelSetting();
        }

        private void Start()
        {
            SetCarImg();
        }

        /// <summary>
        /// 調整CarImg
        /// </summary>
        private void SetCarImg()
        {
            // Overriding sorting with order 8 draws the car image above the rest of its parent
            // canvas.
            CarImgCanvas.overrideSorting = true;
            CarImgCanvas.sortingOrder = 8;
            CarImg.transform.localPosition = new Vector3(CarImgPos.x, CarImgPos.y, 0);
            CarImg.rectTransform.sizeDelta = new Vector2(2000, 2000);
            CarImg.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 等裝置確定後 修改畫面顯示
        /// </summary>
        private void SetAccordingRatioModifyPanelSetting()
        {
            // Skips the layout work when the ratio has not changed since the last call.
            float ratio = GetNowAspectRatio();
            if (PreRatio == ratio)
                return;
            CorrectAspectForCarRawImg();
            PreRatio = ratio;
        }

        /// <summary>
        /// 修正車圖 與 Content Rect適當大小
        /// </summary>
        public void CorrectAspectForCarRawImg()
        {
            // High-aspect screens let the camera draw directly to the screen, clearing only depth,
            // with the raw image and background hidden. Other screens render into
            // CarRenderTexture, which CarImg shows over the background.
            if (IsHightAspect())
            {
                ContentSizeFitter.enabled = false;
                ContentPanel.sizeDelta = new Vector4(0, 0, 0, 0);
                CarImg.enabled = false;
                CarCamera.targetTexture = null;
                CarCamera.clearFlags = CameraClearFlags.Depth;
                BG.enabled = false;

            }
            else
            {
                ContentSizeFitter.enabled = true;
                ContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                ContentPanel.sizeDelta = new Vector4(0, 0, 0, 0);
                CarCamera.targetTexture = CarRenderTexture;
                CarImg.enabled = true;
                CarImg.texture = CarRenderTexture;
                CarCamera.clearFlags = CameraClearFlags.Skybox;
                BG.enabled = true;
            }
            // Placement is reapplied after either branch so CarImg keeps its position, size and
            // scale.
            SetCarImg();
        }

        public bool IsHightAspect()
        {
            bool returnValue = false;
            float ratio = GetNowAspectRatio();
            // Both sides are rounded, so any ratio of 17.5 or more counts. For example, a 1080
            // wide by 2400 high screen gives 22.2, rounded 22, which is at least 18, so it returns
            // true; 2400 wide by 1080 high gives 4.5, which returns false.
            if (Mathf.Round(ratio) >= Mathf.Round(_standardRatio))
            {
                returnValue = true;
            }
            else
            {
                returnValue = false;
            }
            return returnValue;
        }

        public float GetNowAspectRatio()
        {
            // Height over width, times ten: 1920 wide by 1080 high gives 5.625.
            return (float)Screen.height / (float)Screen.width * 10;

        }

        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;

            carSystem.ClearAllCallback();
            carSystem = null;

            playerSystem.ClearAllCallback();
            playerSystem = null;
        }

        #endregion

        #region Private Method

        #region Init
        /// <summary>
        /// Only builds delegates and finds the lobby; the listeners themselves are attached in
        /// onShowBefore and onAfterShow.
        /// </summary>
        private void init()
        {
            #region CloseBtn
            onCloseAction = () =>
            {
                ArkUIMgr.Inst.BackPreUI(true, null); // 回到上一層ui
            };
            #endregion

            #region Toggle

            onAllItemToggleActions = new UnityEngine.Events.UnityAction<bool>[allItemToggles.Length];

            for (int i = 0; i < onAllItemToggleActions.Length; i++)
            {
                // The loop index is copied so each closure keeps its own index rather than the
                // final value of i.
                int n = i;
                onAllItemToggleActions[n] = (isOn) =>
                {
                    // With the toggle inside a ToggleGroup, blocking clicks on the active tab
                    // keeps one tab always on.
                    allItemToggles[n].ToggleRemind.Toggle.interactable = !isOn;  // On時，不與自己互動
                    if (isOn)
                    {
                        // Rebuilds the model for the current store car and refreshes remind marks
                        // before this tab's own mark is hidden on the next line.
                        onToggleChange(DataMgr.Inst.CurSelectingStoreCar);
                        allItemToggles[n].ToggleRemind.RemindUI.HideRemind();
                        allItemToggles[n].Line.enabled = true;
                        Panel[n].gameObject.SetActive(true);
                        RectTransform rect = Panel[n].gameObject.GetComponent<RectTransform>();
                        // The shared scroll view is pointed at the panel just activated, so it
                        // scrolls that list only.
                        ProductScrollRect.content = rect;
                        StartCoroutine(CR_OpenItemList(Panel[n], 0.25f));
                    }
                    else
                    {
                        allItemToggles[n].Line.enabled = false;
                        Panel[n].OnHideEnter();
                        Panel[n].gameObject.SetActive(false);
                    }
                };
            }

            #endregion

            #region lobbyUIHandler
            // Looked up once; onShowBefore and onHideBefore call OpenTopBar on it directly, so the
            // lobby UI must exist by Awake.
            if (lobbyUIHandler == null)
            {
                GameObject lobbyObj = ArkUIMgr.Inst.GetUIEntity(UI.Lobby);
                if(lobbyObj != null)
                {
                    lobbyUIHandler = lobbyObj.GetComponent<LobbyUIHandler>();
                }
            }
            #endregion

        }

        private IEnumerator CR_OpenItemList(IBaseStoreUI ibase, float time)
        {
            // After the fixed delay it also waits for the panel to be active. If the tab turned
            // off in the meantime, the coroutine keeps waiting until that panel is opened again.
            yield return new WaitForSeconds(time);
            while(ibase.gameObject.activeSelf == false)
            {
                yield return null;
            }
            ibase.onShowEnter();
            this.NowPanelIBaseStoreUIHandler = ibase as IBaseStoreUIHandler;
        }

        #endregion

        #region On Show
        /// <summary>
        /// Listeners go on before SetAllTogglesOff, so any tab left on runs its off branch and
        /// closes its panel. checkData then turns a tab on, which opens its panel through the same
        /// listener.
        /// </summary>
        private void onShowBefore()
        {
            closeBtn.onClick.AddListener(onCloseAction);
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.group = toggleGroup;
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(onAllItemToggleActions[i]);

                TweenPlayToggleGroup[i].ResetViewToFrom();
            }
            toggleGroup.SetAllTogglesOff();

            lobbyUIHandler.OpenTopBar(true, true);

            FilterselectCarUI.OnSelectedCar += onSelectedCar;
            FilterselectCarUI.ForceClosePanel();

            // Fresh timers are fetched on each show; checkData reads carsDataTimer immediately
            // afterwards.
            carsDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
            racingCarDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.RacingCars);

            HasAddTadSound = false;
            checkData();
        }

        private void onAfterShow()
        {
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(TweenPlayToggleGroup[i].Play);
            }

            // Starts the list-request chain only after the window is shown and checkData has run,
            // so the visible tabs and CurSelectingStoreCar are already set.
            PreGetProductList();
        }

        #endregion

        #region On Hide
        /// <summary>
        /// The close listener is removed, then all tabs are turned off while their listeners are
        /// still attached, so the open panel gets OnHideEnter. Only after that are the tab, tween
        /// and sound listeners removed.
        /// </summary>
        private void onHideBefore()
        {
            closeBtn.onClick.RemoveListener(onCloseAction);
            toggleGroup.SetAllTogglesOff();
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(onAllItemToggleActions[i]);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(TweenPlayToggleGroup[i].Play);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(SoundPlayToggleGroup[i].Play);
            }
            lobbyUIHandler.OpenTopBar(false, false);
            FilterselectCarUI.OnSelectedCar -= onSelectedCar;
            FilterselectCarUI.ForceClosePanel();

            ISingleton<AppCarMgr>.Inst.SwitchShowRoom(false);
        }

        #endregion

        #region PreGet

        /// <summary>
        /// Sends at most one request per call: the first visible tab whose timer needs a refresh.
        /// Each successful response calls back here, and since that timer is then marked fresh, the
        /// chain moves on to the next stale type and stops when none is left.
        /// </summary>
        private void PreGetProductList()
        {
            foreach (ItemTypeToggle itemTypeToggle in allItemToggles)
            {
                // The Line object's active state in the hierarchy decides which tabs are visible
                // and take part in the chain.
                if (itemTypeToggle.Line.gameObject.activeInHierarchy)
                {
                    preGetItemType = itemTypeToggle.ItemType;
                    // The timer key is "Sale" followed by the ItemType name, so ItemType X maps to
                    // Data.SaleX. Enum.Parse throws if Data has no such member.
                    preDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + itemTypeToggle.ItemType));
                    if (preDataTimer.ShouldRefresh)
                    {
                        storeSystem.OnGetListResponse += onPreGetListResponse;
                        // The request carries the currently selected store car as its only owner
                        // filter.
                        storeSystem.SendGetList(itemTypeToggle.ItemType, GameManager.Inst.GetCashType(), new string[] { DataMgr.Inst.CurSelectingStoreCar });
                        isListPreGeting = true;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// The handler unsubscribes first so a later request does not call it twice.
        /// </summary>
        public virtual void onPreGetListResponse(bool isSuccess, List<ProductProfile> data)
        {
            storeSystem.OnGetListResponse -= onPreGetListResponse;
            if (isSuccess)
            {
                if (data != null && data.Count > 0)
                {
                    // The item type is taken from the first product, so the data is stored only
                    // when the list is non-empty.
                    ItemType tmpItemType = data[0].Type;
                    string carType = DataMgr.Inst.CurSelectingStoreCar;
                    DataMgr.Inst.SalingCarOutfitProductsSetData(carType, tmpItemType, data);
                }
                // Marked fresh even for an empty list, so the chain does not ask for that type
                // again.
                preDataTimer.ShouldRefresh = false;
                isListPreGeting = false;
                // A pending car change wins over continuing. ChangeCar resets the timers and
                // starts a new chain for the new car.
                if (isCarChange)
                {
                    ChangeCar();
                }
                else
                {
                    PreGetProductList();
                }
            }
            else
            {
                // On failure the busy flag is cleared, so a pending or later car selection starts
                // a new request chain.
                Debug.LogWarning("取得 : " + preGetItemType + " 列表失敗");
                isListPreGeting = false;
                if (isCarChange)
                {
                    ChangeCar();
                }
            }
        }

        /// <summary>
        /// Marks every visible tab's list as stale so the next PreGetProductList refetches them for
        /// the newly selected car.
        /// </summary>
        private void ResetDataTimer()
        {
            foreach (ItemTypeToggle itemTypeToggle in allItemToggles)
            {
                if (itemTypeToggle.Line.gameObject.activeInHierarchy)
                {
                    ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + itemTypeToggle.ItemType)).ShouldRefresh = true;
                }
            }
        }
        #endregion

        #region Check Data
        private void AddTabSound()
        {
            // Without this guard, a second checkData pass in the same show would add each sound
            // listener twice.
            if (HasAddTadSound) return;

            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(SoundPlayToggleGroup[i].Play);
            }
            HasAddTadSound = true;
        }

        /// <summary>
        /// Runs in two passes when the player's cars are stale: it sends the request and shows a
        /// waiting UI, and onGetPlayerAllCarResponse calls it again after a success. The else
        /// branch then does all the setup.
        /// </summary>
        private void checkData()
        {
            if (carsDataTimer.ShouldRefresh)
            {
                carSystem.OnGetPlayerAllCarResponse += onGetPlayerAllCarResponse;
                carSystem.SendGetPlayerAllCar();

                waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求玩家持有車輛", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration));

            }
            else
            {
                carDiaplayLists.Clear();
                // The car filter shows the store's exchange cars, with an empty second list.
                FilterselectCarUI.SetShowingCarData(ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList, new List<string>(), false);

                for (int i = 0; i < ISingleton<DataMgr>.Inst.StoreInfo.CarSelectList.Count; ++i)
                {
                    carDiaplayLists.Add("Default_" + ISingleton<DataMgr>.Inst.StoreInfo.CarSelectList[i].CarName);
                }

                LoadCarProfile();

                // When coming from a store shortcut, the shortcut's ItemOwner car is selected if
                // given. Otherwise CurSelectingStoreCar is kept if it is in ExchangeCarList, and
                // if not, the first exchange car is used.
                if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
                {
                    if(!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemOwner))
                    {
                        FilterselectCarUI.ForceChangeRecentSelectingCarId(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemOwner);
                    }
                }
                else
                {
                    if (ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList != null && ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList.Count > 0)
                    {
                        if (ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList.Where(w => w.CarName == ISingleton<DataMgr>.Inst.CurSelectingStoreCar).FirstOrDefault() == null)
                        {
                            ISingleton<DataMgr>.Inst.CurSelectingStoreCar = ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList[0].CarName;
                        }
                    }
                    FilterselectCarUI.ForceChangeRecentSelectingCarId(ISingleton<DataMgr>.Inst.CurSelectingStoreCar);
                }


                // If the player owns the selected car, its default outfit is copied into
                // EditingCarOutfit. Otherwise the store's default models from the CarProfile
                // config are used.
                if (ISingleton<DataMgr>.Inst.PlayerCarProfileList != null && ISingleton<DataMgr>.Inst.PlayerCarProfileList.Count > 0)
                {
                    ISingleton<AppCarMgr>.Inst.SetPlayerCarProfile(ISingleton<DataMgr>.Inst.PlayerCarProfileList);
                    CarProfile curCarProfile = ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == FilterselectCarUI.RecentSelectingCarId).FirstOrDefault();

                    if (curCarProfile != null)
                    {
                        curCarOutfit = curCarProfile.DefaultOutfitIDProfile;
                        curCarOutfit.CopyDataTo(ISingleton<DataMgr>.Inst.EditingCarOutfit);
                    }
                    else
                    {
                        ISingleton<AppCarMgr>.Inst.SetCarStoreProfile(carDiaplayLists, curCarProfileDic);
                    }
                }
                else
                {
                    ISingleton<AppCarMgr>.Inst.SetCarStoreProfile(carDiaplayLists, curCarProfileDic);
                }

                if (ValriZoFlow.Inst.IsStoreBundleExist())
                {
                    // The car is shown only when the store bundle exists; ShowCar gets the index
                    // AppCarMgr reports for the selected car id.
                    ISingleton<AppCarMgr>.Inst.ShowCar(ISingleton<AppCarMgr>.Inst.GetCarIndex(FilterselectCarUI.RecentSelectingCarId), -1);
                }

                // Tab visibility has to be set before setFirstOpenItemStore, which only turns on a
                // visible tab.
                updateItemStoreStatus();

                setFirstOpenItemStore(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching);

                SelectedSetItemUIHint();

                AddTabSound();
                // Hides every waiting UI id collected so far, including the one shown by the first
                // pass.
                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIdList);

            }
        }

        private void onGetPlayerAllCarResponse(bool isSuccess, List<CarProfile> profiles)
        {
            // Unsubscribes at once; on failure the timer stays stale and setup does not run, so
            // the window keeps its state from onShowBefore.
            carSystem.OnGetPlayerAllCarResponse -= onGetPlayerAllCarResponse;

            if (isSuccess)
            {
                carsDataTimer.ShouldRefresh = false;
                checkData();
            }
            else
            {
                Debug.Log("取得玩家持有車輛失敗");
            }
        }

        #endregion

        /// <summary>
        /// With a shortcut, it opens the shortcut's FromType when returning (clearing that flag) or
        /// else TargetType. If that tab is hidden, it falls back to the first visible tab and
        /// scrolls the tab bar to its start.
        /// </summary>
        private void setFirstOpenItemStore(bool shouldSwitchToTargetItemType)
        {
            ItemTypeToggle item;
            if (shouldSwitchToTargetItemType)
            {
                if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsNeedBackFromSwitching)
                {
                    item = allItemToggles.Where(w => w.ItemType == ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.FromType).FirstOrDefault();
                    ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsNeedBackFromSwitching = false;
                }
                else
                {
                    item = allItemToggles.Where(w => w.ItemType == ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.TargetType).FirstOrDefault();
                }

                if (item.ToggleRemind.Toggle.gameObject.activeSelf)
                {
                    // Setting isOn fires the tab listener attached in onShowBefore, which opens
                    // the matching panel.
                    item.ToggleRemind.Toggle.isOn = true;

                    for (int i = 0; i < allItemToggles.Length; ++i)
                    {
                        if (allItemToggles[i].ItemType == item.ItemType)
                        {
                            // Moves the tab bar so the chosen tab is in view. For example, index 2
                            // gives x = -330*2 - 562 = -1222.
                            productTypeScrollTrans.localPosition = new Vector2(-330 * i - 562, 0);
                            TweenPlayToggleGroup[i].ResetViewToTo();
                            break;
                        }
                    }
                }
                else
                {
                    setFirstOpenItemStore(false);
                }
            }
            else
            {
                for (int i = 0; i < allItemToggles.Length; ++i)
                {
                    // Only the first visible tab is turned on; if no tab is visible, none opens.
                    if (allItemToggles[i].ToggleRemind.Toggle.gameObject.activeSelf) // 資料有該商品 打開
                    {
                        allItemToggles[i].ToggleRemind.Toggle.isOn = true;

                        TweenPlayToggleGroup[i].ResetViewToTo();
                        break;
                    }
                }
                productTypeScroll.horizontalNormalizedPosition = 0;
            }
        }

        /// <summary>
        /// 根據 Button.TotalStoreItemCount 檢視有幾種商品
        /// </summary>
        private void updateItemStoreStatus()
        {
            // If StoreInfo is null, the tabs keep their current visibility.
            if (ISingleton<DataMgr>.Inst.StoreInfo != null)
            {
                StoreInfo storeInfo = ISingleton<DataMgr>.Inst.StoreInfo;
                for (int i = 0; i < allItemToggles.Length; ++i)
                {
                    // A tab is visible only when TotalStoreItemCount has an entry for its item
                    // type, whatever the count.
                    if (storeInfo.TotalStoreItemCount.ContainsKey(allItemToggles[i].ItemType))
                    {
                        allItemToggles[i].ToggleRemind.Toggle.gameObject.SetActive(true);
                    }
                    else
                    {
                        allItemToggles[i].ToggleRemind.Toggle.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 標記於當前頁面下是否有可鑲嵌商品
        /// </summary>
        private void SelectedSetItemUIHint()
        {
            for (int i = 0; i < allItemToggles.Length; ++i)
            {
                var itemTypeToggle = allItemToggles[i];
                bool isRead;
                StoreInfo storeInfo = ISingleton<DataMgr>.Inst.StoreInfo;
                // A hint log entry for this item type and car takes precedence: the mark shows
                // only when its isRead output is true. With no entry, the mark shows when
                // StoreInfo reports an owner item for the type. In both cases the tab that is on
                // never shows a mark.
                if (ISingleton<TabHintHandler>.Inst.GetTabHitLog(itemTypeToggle.ItemType, FilterselectCarUI.RecentSelectingCarId, out isRead))
                {
                    if (isRead && !itemTypeToggle.ToggleRemind.Toggle.isOn)
                    {
                        itemTypeToggle.ToggleRemind.RemindUI.ShowRemind();
                    }
                    else
                    {
                        itemTypeToggle.ToggleRemind.RemindUI.HideRemind();
                    }
                }
                else if (storeInfo.GetHitDisplayIsOwnerItem(itemTypeToggle.ItemType, FilterselectCarUI.RecentSelectingCarId) && !itemTypeToggle.ToggleRemind.Toggle.isOn) // 已鑲嵌商品
                {
                    itemTypeToggle.ToggleRemind.RemindUI.ShowRemind();
                }
                else
                {
                    itemTypeToggle.ToggleRemind.RemindUI.HideRemind();
                }
            }
        }

        /// <summary>
        /// Called on every tab switch, so the model and marks follow CurSelectingStoreCar.
        /// </summary>
        private void onToggleChange(string selectingCarId)
        {
            SetModel(selectingCarId);
            SelectedSetItemUIHint();
        }
        #region Car Profile
        private void onSelectedCar(string selectingCarId)
        {
            // The id is always stored, but the switch waits while a list request is pending;
            // onPreGetListResponse then applies it.
            isCarChange = true;
            changeCarId = selectingCarId;
            if (!isListPreGeting)
            {
                ChangeCar();
            }
        }

        private void ChangeCar()
        {
            // The flag is cleared first so the chain started below is not treated as another
            // pending change.
            isCarChange = false;
            SetModel(changeCarId);
            // Updated before PreGetProductList so the new requests and stored data use the new
            // car.
            ISingleton<DataMgr>.Inst.CurSelectingStoreCar = changeCarId;
            SelectedSetItemUIHint();

            #region Get List
            ResetDataTimer();
            PreGetProductList();
            #endregion
        }

        /// <summary>
        /// Owned cars use the player's profiles and default outfit. Other cars reload the config
        /// and use the store's default model list. Either way the car is shown only if the store
        /// bundle exists.
        /// </summary>
        private void SetModel(string selectingCarId)
        {
            selectingCarProfile = ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == selectingCarId).FirstOrDefault();
            if (selectingCarProfile != null)
            {
                ISingleton<AppCarMgr>.Inst.SetPlayerCarProfile(ISingleton<DataMgr>.Inst.PlayerCarProfileList);
                curCarOutfit = selectingCarProfile.DefaultOutfitIDProfile;
                curCarOutfit.CopyDataTo(ISingleton<DataMgr>.Inst.EditingCarOutfit);
            }
            else
            {
                LoadCarProfile();
                ISingleton<AppCarMgr>.Inst.SetCarStoreProfile(carDiaplayLists, curCarProfileDic);
            }

            if (ValriZoFlow.Inst.IsStoreBundleExist())
            {
                ISingleton<AppCarMgr>.Inst.ShowCar(ISingleton<AppCarMgr>.Inst.GetCarIndex(selectingCarId), -1);
            }
        }

        /// <summary>
        /// Reads the CarProfile text asset from DataConfig and deserializes it into a map of string
        /// keys to CarProfileOrigin. It reloads on every call, replacing curCarProfileDic.
        /// </summary>
        private void LoadCarProfile()
        {
            TextAsset configText = AssetLoader.Load<TextAsset>("DataConfig", "CarProfile", ".txt");
            curCarProfileDic = SD5.Serializer.Deserialize<Dictionary<string, CarProfileOrigin>>(configText.text, null);
        }


        #endregion
        #endregion
    }
}
