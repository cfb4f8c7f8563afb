/*
 * Runs the car store screen: it loads the cars on sale, builds a selectable list of car items,
 * filters that list by style, and shows the selected car's paint, info and buy panels while the
 * showroom displays the 3D model. Window events drive the flow: showing the window fetches configs
 * and either requests the sale list or reuses the cached one, then rebuilds the items, filters
 * them and auto-selects a car. Hiding the window removes listeners, turns toggles off and sends
 * any pending view logs. Purchase results, style changes and paint changes come back through
 * events from the child panels. Aspect ratio decides whether the camera draws straight to the
 * screen or into a render texture.
 */
using ValriZo;
using SD5;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Listeners are subscribed in Start and removed in OnDestroy; per-show button, scroll and
    /// toggle listeners are added in onAfterShow or updateUI and removed in onHideBefore.
    /// </summary>
    public class CarStoreUIHandler : MonoBehaviour
    {
        [SerializeField]
        RawImage CarImg;
        [SerializeField]
        Image BG;
        [SerializeField]
        ValriZo.WindowHandler window;
        [SerializeField]
        private Button closeBtn;
        [SerializeField]
        private Button download3DBtn;
        [SerializeField]
        private GameObject Car2DImg;
        [SerializeField]
        private GameObject download3DImg;
        [SerializeField]
        CarStyleFilterUI styleFilterUI;
        [SerializeField]
        ToggleGroup carProductsToggleGroup;
        [SerializeField]
        private ScrollRect carScrollRect;
        [SerializeField]
        Transform carProductRoot;
        [SerializeField]
        GamePool carProductPool;
        [SerializeField]
        private CarStorePaintListUI curCarPaintListUI;
        [SerializeField]
        private CarInfoUI curCarInfoUI;
        [SerializeField]
        private CarStoreItemConfirmInfoUI confirmInfoUI;
        [SerializeField]
        Image carLeftDirect;
        [SerializeField]
        Image carRightDirect;

        [SerializeField]
        private SoundPlayer chooseItemSound;

        [SerializeField]
        Transform tweenCanvas;
        [SerializeField]
        Transform selectionEffectUI;

        /// <summary>
        /// Number of real cars that passed the current style filter, placeholders excluded;
        /// selectFirstCar only auto-selects when this is above zero.
        /// </summary>
        int showingProductUIsWithoutEmpty = 0;
        //車子資料
        [SerializeField]
        List<ProductProfile> curProductsData = null;
        /// <summary>
        /// Profile keys ("Default_" plus car id) of every car that got an item UI, handed to
        /// AppCarMgr together with curCarProfileDic.
        /// </summary>
        private List<string> curDisplayCarsData;
        /// <summary>
        /// Car profiles deserialized from the CarProfile text asset on each updateUI; the current
        /// paint of each listed car is overwritten with its first selling paint.
        /// </summary>
        private Dictionary<string, CarProfileOrigin> curCarProfileDic;
        /// <summary>
        /// Set only when the selected car is unlocked and not owned, so it is the car a purchase
        /// result in onAfterBuyAction applies to.
        /// </summary>
        private CarItemUI selectingCarUI;
        /// <summary>
        /// Read by calScrollPos to find the scroll position of the selected item; selectCar sets it
        /// back to 0.
        /// </summary>
        private int selectingCarIndex;
        /// <summary>
        /// Paint chosen in the paint list, passed on to the buy panel; clearUI resets it to an
        /// empty string.
        /// </summary>
        private string selectingPaintId;
        private UnityAction onClose;
        private UnityAction<Vector2> onCarScrolling;
        private CarInfoConfigHandler carInfoConfig;
        private BaseUIConfigHandler logoConfig;
        private BaseUIConfigHandler paintConfig;
        private LobbyUIHandler lobbyUIHandler;
        private StoreSystem storeSystem;
        private CarInfo.StyleType currentFilterStyle;
        /// <summary>
        /// Timer for the sale car list; its ShouldRefresh flag makes checkUIData request a fresh
        /// list instead of using the cached one.
        /// </summary>
        private DataTimer saleCarsDataTimer;

        [SerializeField]
        private Canvas CarImgCanvas;
        /// <summary>
        /// Last aspect ratio applied by SetAccordingRatioModifyPanelSetting; it starts at 0, so the
        /// first call always applies the layout.
        /// </summary>
        private float PreRatio;
        private const float _standardRatio = 17.777779f; //此APP模擬器為標準比，對比後改變UI
        [SerializeField]
        private ContentSizeFitter ContentSizeFitter;
        [SerializeField]
        private RectTransform ContentPanel;
        private Camera CarCamera;
        private RenderTexture CarRenderTexture;
        public UnityAction onAfterHideAction;
        /// <summary>
        /// True while selectFirstCar changes toggles, so the toggle callback's selectCar call plays
        /// no selection sound.
        /// </summary>
        private bool IsAutoSelect;

        /// <summary>
        /// Every spawned item UI, real cars first in updateUI order, then placeholders added by
        /// filterCar; entries with Style None count as placeholders.
        /// </summary>
        private List<CarItemUI> curProductUIList = new List<CarItemUI>();
        /// <summary>
        /// Items for the current filter: matching real cars first, then placeholder entries, so
        /// index 0 is a real car whenever any car matched.
        /// </summary>
        private List<CarItemUI> showingProductUIList = new List<CarItemUI>();
        private List<UnityAction<bool>> curProductUIActionList = new List<UnityAction<bool>>();
        /// <summary>
        /// Waiting-dialog ids returned by WaitingUIHandler.Show, later passed to Hide once the list
        /// is shown.
        /// </summary>
        private List<int> waitingIds = new List<int>();
        /// <summary>
        /// Product ids whose hint marker was seen, waiting to be reported by checkViewLogReply;
        /// viewUnlockNewList does the same for unlock markers.
        /// </summary>
        private List<string> viewHintList = new List<string>();
        private List<string> viewUnlockNewList = new List<string>();

        private void Awake()
        {
            // Created in Awake so it exists before Start and before any window event can send
            // requests through it.
            storeSystem = new StoreSystem();
        }

        private void Start()
        {
            // init runs before the event subscriptions so the onClose and onCarScrolling delegates
            // exist before onAfterShow adds them.
            init();
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
            window.OnAfterHide += onAfterHide;
            confirmInfoUI.OnAfterBuyAction += onAfterBuyAction;
            styleFilterUI.OnSelectingStyleChanged += onSelectingStyleChanged;
            curCarPaintListUI.OnSelectingPaintChanged += onSelectingPaintChanged;
            // Without the store bundle there is no 3D model, so the download button, its image and
            // the 2D car picture are shown instead.
            download3DBtn.gameObject.SetActive(!ValriZoFlow.Inst.IsStoreBundleExist());
            download3DImg.SetActive(!ValriZoFlow.Inst.IsStoreBundleExist());
            Car2DImg.SetActive(!ValriZoFlow.Inst.IsStoreBundleExist());
            // The camera and a 1280x1280 render texture must be ready here, because
            // CorrectAspectForCarRawImg assigns them; onShowBefore also calls it later.
            CarCamera = GameObject.Find("ShowRoom/Camera").GetComponent<Camera>();
            CarRenderTexture = new RenderTexture(1280, 1280, 0);
            SetAccordingRatioModifyPanelSetting();
        }

        private void SetCarImg()
        {
            // Overrides the sorting of the raw image canvas to order 8, then resets the image to a
            // fixed 2000x2000 size at offset (500, 500) and unit scale.
            CarImgCanvas.overrideSorting = true;
            CarImgCanvas.sortingOrder = 8;
            CarImg.transform.localPosition = new Vector3(500f, 500f, 0f);
            CarImg.rectTransform.sizeDelta = new Vector2(2000f, 2000f);
            CarImg.transform.localScale = Vector3.one;
        }

        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;
            window.OnAfterHide -= onAfterHide;
            confirmInfoUI.OnAfterBuyAction -= onAfterBuyAction;
            styleFilterUI.OnSelectingStyleChanged -= onSelectingStyleChanged;
            curCarPaintListUI.OnSelectingPaintChanged -= onSelectingPaintChanged;
            // Pending view logs are sent before storeSystem is cleared and set to null;
            // checkViewLogReply returns early after that.
            checkViewLogReply();
            storeSystem.ClearAllCallback();
            storeSystem = null;
        }

        private void SetAccordingRatioModifyPanelSetting()
        {
            // Re-applies the layout only when the ratio changed since the last call.
            float nowRatio = GetNowAspectRatio();
            if (PreRatio == nowRatio)
            {
                return;
            }
            CorrectAspectForCarRawImg();
            PreRatio = nowRatio;
        }

        public void CorrectAspectForCarRawImg()
        {
            // On tall screens the camera draws directly to the screen, clearing only depth, so the
            // raw image and the background are turned off. Otherwise it renders into
            // CarRenderTexture with a solid clear, and CarImg shows that texture over BG.
            if (IsHightAspect())
            {
                ContentSizeFitter.enabled = false;
                ContentPanel.sizeDelta = Vector2.zero;
                CarImg.enabled = false;
                CarCamera.targetTexture = null;
                CarCamera.clearFlags = CameraClearFlags.Depth;
                BG.enabled = false;
            }
            else
            {
                ContentSizeFitter.enabled = true;
                ContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                ContentPanel.sizeDelta = Vector2.zero;
                CarCamera.targetTexture = CarRenderTexture;
                CarImg.enabled = true;
                CarImg.texture = CarRenderTexture;
                CarCamera.clearFlags = CameraClearFlags.SolidColor;
                BG.enabled = true;
            }
            SetCarImg();
        }

        public bool IsHightAspect()
        {
            float nowRatio = GetNowAspectRatio();
            // Both values are rounded before comparing; _standardRatio rounds to 18. Example:
            // 1080x2340 portrait gives 21.67, rounded 22, so true; 1920x1080 landscape gives 5.63,
            // rounded 6, so false.
            return Mathf.Round(nowRatio) >= Mathf.Round(_standardRatio);
        }

        public float GetNowAspectRatio()
        {
            // Height over width times ten; a 1080x1920 portrait screen gives 17.78.
            return (float)Screen.height / (float)Screen.width * 10f;
        }

        private void init()
        {
            // Both delegates are kept in fields so RemoveListener in onHideBefore receives the
            // same instance that AddListener got in onAfterShow.
            onClose = () =>
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true, null);
            };
            onCarScrolling = (Vector2 delta) =>
            {
                // The arrows only change while horizontal scrolling is enabled. Near position 1
                // (>= 0.98) only carRightDirect shows, near 0 (<= 0.02) only carLeftDirect shows,
                // and between them both show.
                if (carScrollRect.horizontal)
                {
                    if (carScrollRect.horizontalNormalizedPosition >= 0.98)
                    {
                        carLeftDirect.enabled = false;
                        carRightDirect.enabled = true;
                    }
                    else if (carScrollRect.horizontalNormalizedPosition <= 0.02)
                    {
                        carLeftDirect.enabled = true;
                        carRightDirect.enabled = false;
                    }
                    else
                    {
                        carLeftDirect.enabled = true;
                        carRightDirect.enabled = true;
                    }
                }
            };
            // The lobby handler is looked up once and cached for OpenTopBar calls on show and
            // hide.
            if (lobbyUIHandler == null)
            {
                GameObject lobbyObj = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                if (lobbyObj != null)
                {
                    lobbyUIHandler = lobbyObj.GetComponent<LobbyUIHandler>();
                }
            }
        }

        private void onShowBefore()
        {
            // Configs and the sale-list timer are fetched on every show, before checkUIData,
            // because updateUI and checkUIData use them.
            carInfoConfig = ISingleton<UIConfigMgr>.Inst.CarInfoConfig;
            logoConfig = ISingleton<UIConfigMgr>.Inst.CarUIConfig;
            paintConfig = ISingleton<UIConfigMgr>.Inst.CarPaintConfig;
            saleCarsDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleCars);
            // The style filter is reset to None each time the window opens.
            styleFilterUI.RefreshUI(CarInfo.StyleType.None);
            curCarInfoUI.IsRadarExpand = false;
            lobbyUIHandler.OpenTopBar(true, false);
            CorrectAspectForCarRawImg();
            checkUIData();
        }

        private void onAfterShow()
        {
            download3DBtn.onClick.AddListener(onDownload);
            closeBtn.onClick.AddListener(onClose);
            styleFilterUI.SwitchActions(true);
            carScrollRect.onValueChanged.AddListener(onCarScrolling);
            // Refreshes the items built during onShowBefore once the window is visible.
            updateListItem();
        }

        private void onHideBefore()
        {
            // Turning toggles off while their listeners are still attached lets each listener
            // switch its item back to NormalBGSources before every listener is removed.
            carProductsToggleGroup.SetAllTogglesOff();
            for (int i = 0; i < curProductUIList.Count; i++)
            {
                // The listeners are added again when updateUI rebuilds the items on the next show.
                curProductUIList[i].Toggle.onValueChanged.RemoveAllListeners();
            }
            closeBtn.onClick.RemoveListener(onClose);
            download3DBtn.onClick.RemoveListener(onDownload);
            styleFilterUI.SwitchActions(false);
            carScrollRect.onValueChanged.RemoveListener(onCarScrolling);
            styleFilterUI.ForceClosePanel();
            ISingleton<AppCarMgr>.Inst.SwitchShowRoom(false);
            // Reports hint and unlock views collected during this visit.
            checkViewLogReply();
            lobbyUIHandler.OpenTopBar(false, false);
        }

        private void onAfterHide()
        {
            curCarPaintListUI.SwitchEmpty(false);
            curCarInfoUI.SwitchEmpty(false);
            // The selection marker is moved back under tweenCanvas so it no longer sits under a
            // pooled item that clearUI may despawn.
            selectionEffectUI.gameObject.SetActive(false);
            selectionEffectUI.SetParent(tweenCanvas);
            // onAfterHideAction runs once and is cleared, so a caller must set it again for the
            // next hide.
            if (onAfterHideAction != null)
            {
                onAfterHideAction.Invoke();
                onAfterHideAction = null;
            }
        }

        private void onDownload()
        {
            ISingletonMono<LoadingUIHandler>.Inst.ShowDownload3DMsg();
        }

        private void checkUIData()
        {
            // There are three cases: the timer asks for a refresh, a cached list exists, or
            // nothing is cached. Only the middle case skips the server request.
            bool needRequest = false;
            if (saleCarsDataTimer.ShouldRefresh)
            {
                needRequest = true;
            }
            else if (ISingleton<DataMgr>.Inst.StoreCarProductList != null)
            {
                curProductsData = ISingleton<DataMgr>.Inst.StoreCarProductList;
            }
            else
            {
                needRequest = true;
            }

            if (needRequest)
            {
                clearUI();
                // The response handler removes itself and calls checkUIData again, which then
                // takes the cached branch because the list is stored and the timer cleared.
                storeSystem.OnGetCarListResponse += onGetCarProductsListResponse;
                storeSystem.SendGetCarList(ISingletonMonoDynamic<GameManager>.Inst.GetCashType());
                waitingIds.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求車子販賣清單", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration));
            }
            else
            {
                // The items are rebuilt from scratch, the profiles go to AppCarMgr, and the
                // current style filter is applied before anything is selected.
                clearUI();
                updateUI();
                ISingleton<AppCarMgr>.Inst.SetCarStoreProfile(curDisplayCarsData, curCarProfileDic);
                filterCar(styleFilterUI.SelectingStyle);
                // A pending store shortcut picks the car whose ItemID matches ItemOwner, or the
                // first car when ItemOwner is empty; the flag is cleared so the next open does not
                // repeat it.
                if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
                {
                    if (string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemOwner))
                    {
                        selectFirstCar(string.Empty);
                    }
                    else
                    {
                        selectFirstCar(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemOwner);
                    }
                    ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
                }
                else
                {
                    selectFirstCar(string.Empty);
                }
                // Scrolling is only enabled with more than six entries; the position comes from
                // the selected index with two items per column.
                StartCoroutine(setCarScrollRectReposition(showingProductUIList.Count > 6, calScrollPos(selectingCarIndex, showingProductUIList.Count, 2)));
                // filterCar always leaves at least six entries, so index 0 exists; it is a real
                // car, and the showroom is opened, only when at least one car matched the filter.
                if (showingProductUIList[0].Style != CarInfo.StyleType.None)
                {
                    StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Car));
                }
                // Hides the waiting dialog started when the request was sent.
                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIds);
            }
        }

        private void onGetCarProductsListResponse(bool isSuccess, List<ProductProfile> products)
        {
            // Unsubscribed first, so each request gets exactly one handling.
            storeSystem.OnGetCarListResponse -= onGetCarProductsListResponse;
            if (isSuccess)
            {
                // Caching the list and clearing the refresh flag before re-running checkUIData
                // makes that call use the cached data.
                ISingleton<DataMgr>.Inst.StoreCarProductList = products;
                saleCarsDataTimer.ShouldRefresh = false;
                checkUIData();
            }
            else
            {
                // On failure a confirm message is shown and confirming returns to the previous UI.
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(2.ToString()), () =>
                {
                    ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true, null);
                }, null, 0f);
            }
        }

        /// <summary>
        /// Despawns every pooled item and empties the lists built from them, so updateUI and
        /// filterCar start from nothing.
        /// </summary>
        private void clearUI()
        {
            carProductPool.DespawnAll();
            curProductUIList.Clear();
            curProductUIActionList.Clear();
            showingProductUIList.Clear();
            curCarPaintListUI.ClearUI();
            selectingCarUI = null;
            selectingPaintId = string.Empty;
            selectionEffectUI.gameObject.SetActive(false);
        }

        private void updateUI()
        {
            curDisplayCarsData = new List<string>();
            // The profile dictionary is rebuilt from the text asset each time, so paints set on
            // earlier runs do not carry over.
            TextAsset profileAsset = AssetLoader.Load<TextAsset>("DataConfig", "CarProfile", ".txt");
            curCarProfileDic = SD5.Serializer.Deserialize<Dictionary<string, CarProfileOrigin>>(profileAsset.text, (JsonSerializerSettings)null);
            // A product can hold several items; each item whose car info and "Default_" profile
            // both exist becomes one item UI. Products with no selling paints are logged and
            // produce no UI.
            for (int i = 0; i < curProductsData.Count; i++)
            {
                for (int j = 0; j < curProductsData[i].Items.Length; j++)
                {
                    CarInfo carInfo = carInfoConfig.GetInfo(curProductsData[i].Items[j].ItemID);
                    if (carInfo == null)
                    {
                        continue;
                    }
                    string profileKey = "Default_" + carInfo.Id;
                    if (!curCarProfileDic.ContainsKey(profileKey))
                    {
                        continue;
                    }
                    if (curProductsData[i].SellingPaints.Length == 0)
                    {
                        Debug.LogWarning(carInfo.Id + " : 車漆資料有問題");
                    }
                    else
                    {
                        // The profile's current paint becomes the first selling paint, so the
                        // showroom starts with that paint.
                        curCarProfileDic[profileKey].OutfitCurrent.Paint = curProductsData[i].SellingPaints[0];
                        CarItemUI product = carProductPool.Spawn(carProductRoot).GetComponent<CarItemUI>();
                        product.transform.localScale = new Vector3(1f, 1f, 1f);
                        product.SwitchEmpty(false);
                        product.RefreshUI(curProductsData[i], carInfo.Id);
                        // Each closure captures its own product variable, declared inside the
                        // loop, so each toggle reports its own item. Switching on moves the
                        // selection marker onto the item, selects the car and swaps in the
                        // selected background; switching off restores the normal background.
                        UnityAction<bool> toggleAction = (bool isOn) =>
                        {
                            if (isOn)
                            {
                                selectionEffectUI.SetParent(product.transform);
                                selectionEffectUI.localPosition = Vector3.zero;
                                selectionEffectUI.localScale = Vector3.one;
                                selectionEffectUI.gameObject.SetActive(true);
                                selectCar(product, false);
                                product.BoxBG.sprite = product.SelectBGSources;
                            }
                            else
                            {
                                product.BoxBG.sprite = product.NormalBGSources;
                            }
                        };
                        product.Toggle.onValueChanged.AddListener(toggleAction);
                        product.Toggle.group = carProductsToggleGroup;
                        // These three adds happen together, so curProductUIList,
                        // curProductUIActionList and curDisplayCarsData stay in step for real
                        // cars.
                        curProductUIList.Add(product);
                        curProductUIActionList.Add(toggleAction);
                        curDisplayCarsData.Add(profileKey);
                        curCarPaintListUI.SetData(carInfo.Id, curProductsData[i].SellingPaints);
                    }
                }
            }
        }

        private void updateListItem()
        {
            for (int i = 0; i < showingProductUIList.Count; i++)
            {
                // Refreshes every entry in the shown list, placeholders included.
                CarItemUI itemUI = showingProductUIList[i].gameObject.GetComponent<CarItemUI>();
                itemUI.RefreshUI();
            }
        }

        private void filterCar(CarInfo.StyleType type)
        {
            showingProductUIList.Clear();
            int showingCount = 0;
            for (int i = 0; i < curProductUIList.Count; i++)
            {
                // A real car shows when the filter is None or its Style equals the filter;
                // placeholders (Style None) are left for the second pass.
                if (curProductUIList[i].Style != CarInfo.StyleType.None
                    && (type == CarInfo.StyleType.None || curProductUIList[i].Style == type))
                {
                    curProductUIList[i].gameObject.SetActive(true);
                    CarItemUI itemUI = curProductUIList[i].gameObject.GetComponent<CarItemUI>();
                    itemUI.RefreshUI();
                    showingProductUIList.Add(curProductUIList[i]);
                    showingCount++;
                    continue;
                }
                curProductUIList[i].gameObject.SetActive(false);
            }
            showingProductUIsWithoutEmpty = showingCount;

            int emptyNeeded = 0;
            int emptyShown = 0;
            // Pads the view with placeholders to at least six entries, and past six to an even
            // count. Example: 3 cars need 3 placeholders, 7 cars need 1 to make 8, and 8 cars need
            // none.
            if (showingCount < 6)
            {
                emptyNeeded = 6 - showingCount;
            }
            else if (showingCount % 2 != 0)
            {
                emptyNeeded = 1;
            }

            // Existing placeholders are reused first: the first emptyNeeded are shown and the rest
            // hidden. Every one is still appended to showingProductUIList.
            for (int i = 0; i < curProductUIList.Count; i++)
            {
                if (curProductUIList[i].Style == CarInfo.StyleType.None)
                {
                    if (emptyShown != emptyNeeded)
                    {
                        curProductUIList[i].gameObject.SetActive(true);
                        emptyShown++;
                    }
                    else
                    {
                        curProductUIList[i].gameObject.SetActive(false);
                    }
                    showingProductUIList.Add(curProductUIList[i]);
                }
            }

            // Spawns new placeholders only when reused ones fall short; they join
            // curProductUIList, so later filters can reuse them.
            while (emptyShown != emptyNeeded)
            {
                CarItemUI emptyUI = carProductPool.Spawn(carProductRoot).GetComponent<CarItemUI>();
                emptyUI.Style = CarInfo.StyleType.None;
                emptyUI.SwitchEmpty(true);
                curProductUIList.Add(emptyUI);
                emptyShown++;
                showingProductUIList.Add(emptyUI);
            }
        }

        private float calScrollPos(int index, int maxCount, int row)
        {
            // Treats each `row` consecutive items as one column and maps the item's column to
            // 0..1. Example: index 4, maxCount 8, row 2 gives (ceil(5/2)-1)/(ceil(8/2)-1) = 2/3,
            // about 0.67.
            return (Mathf.Ceil((float)(index + 1) / (float)row) - 1f) / (Mathf.Ceil((float)maxCount / (float)row) - 1f);
        }

        private IEnumerator setCarScrollRectReposition(bool isCanScroll, float pos)
        {
            carScrollRect.horizontal = isCanScroll;
            // The arrows are hidden, and the position is set one frame later, after the newly
            // activated items have been laid out. Setting the position raises onValueChanged,
            // which shows the arrows again when scrolling is on.
            carLeftDirect.enabled = false;
            carRightDirect.enabled = false;
            yield return null;
            carScrollRect.horizontalNormalizedPosition = pos;
        }

        private void selectFirstCar(string carID = "")
        {
            CarItemUI firstCar = null;
            // Only when a real car is shown; otherwise firstCar stays null and selectCar clears
            // the panels.
            if (showingProductUIsWithoutEmpty > 0)
            {
                IsAutoSelect = true;
                // An empty or unmatched id falls back to the first entry, a real car because real
                // cars come first.
                firstCar = showingProductUIList.FirstOrDefault(w => w.ItemID == carID);
                if (carID == string.Empty || firstCar == null)
                {
                    firstCar = showingProductUIList[0];
                }
                // All toggles are turned off first so setting isOn fires the toggle callback even
                // if this toggle was already on. That callback runs selectCar with IsAutoSelect
                // set, so no sound plays, and selectCar then runs again below with isFirstSelect
                // true.
                firstCar.Toggle.group.SetAllTogglesOff();
                firstCar.Toggle.isOn = true;
                selectionEffectUI.SetParent(firstCar.transform);
                selectionEffectUI.localPosition = Vector3.zero;
                selectionEffectUI.localScale = Vector3.one;
                selectionEffectUI.gameObject.SetActive(true);
                firstCar.BoxBG.sprite = firstCar.SelectBGSources;
            }
            selectCar(firstCar, true);
            IsAutoSelect = false;
        }

        private void selectCar(CarItemUI productUI, bool isFirstSelect = false)
        {
            // The sound plays only for selections that neither selectFirstCar nor the first-select
            // call started.
            if (!isFirstSelect && !IsAutoSelect)
            {
                chooseItemSound.Play();
            }
            selectingCarUI = null;
            selectingCarIndex = 0;
            if (productUI == null)
            {
                confirmInfoUI.SetStatus(CarStoreItemConfirmInfoUI.State.None);
                curCarPaintListUI.SwitchEmpty(false);
                curCarInfoUI.SwitchEmpty(false);
                return;
            }

            // Locked cars show the lock state and hide the 3D car; unlocked ones show owned or buy
            // details, car info and, with the store bundle, the 3D model.
            if (productUI.IsLock)
            {
                confirmInfoUI.SetStatus(CarStoreItemConfirmInfoUI.State.Lock);
                curCarPaintListUI.SwitchEmpty(false);
                curCarInfoUI.SwitchEmpty(false);
                ISingleton<AppCarMgr>.Inst.HideCar();
            }
            else
            {
                if (productUI.IsOwning)
                {
                    confirmInfoUI.SetStatus(CarStoreItemConfirmInfoUI.State.Own);
                    curCarPaintListUI.SwitchEmpty(false);
                    curCarInfoUI.SwitchEmpty(true);
                }
                else
                {
                    confirmInfoUI.SetStatus(CarStoreItemConfirmInfoUI.State.NotOwn);
                    string carName = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(productUI.ItemID);
                    // The buy panel takes the current selectingPaintId, and
                    // onSelectingPaintChanged updates it later.
                    confirmInfoUI.SetBuyInfo(productUI.ProductID, productUI.ItemID, carName, productUI.Data, string.Empty, selectingPaintId, string.Empty);
                    curCarPaintListUI.SwitchEmpty(true);
                    curCarInfoUI.SwitchEmpty(true);
                    curCarPaintListUI.RefreshUI(productUI.ItemID);
                    selectingCarUI = productUI;
                }
                CarInfo carInfo = carInfoConfig.GetInfo(productUI.ItemID);
                curCarInfoUI.RefreshUI(carInfo);
                if (ValriZoFlow.Inst.IsStoreBundleExist())
                {
                    ISingleton<AppCarMgr>.Inst.ShowCar(ISingleton<AppCarMgr>.Inst.GetCarIndex(productUI.ItemID), -1);
                }
            }

            // Selections other than the first-select call mark the item as viewed; an unlock
            // marker takes priority over a hint marker, and the product id is queued for
            // checkViewLogReply.
            if (!isFirstSelect)
            {
                if (productUI.UnlockNew)
                {
                    productUI.SetLock(productUI.IsLock, false, true);
                    viewUnlockNewList.Add(productUI.ProductID);
                }
                else if (productUI.IsHint)
                {
                    productUI.SetTip(false, productUI.IsNew, productUI.IsHot);
                    viewHintList.Add(productUI.ProductID);
                }
            }
        }

        private void onAfterBuyAction(bool success, string errorCode)
        {
            // An "already own" error is handled like a success: the item becomes owned, and the
            // refresh flags on related timers make those data reload, including the sale list on
            // the next open.
            if (success || errorCode.Contains("already own"))
            {
                selectingCarUI.SetOwn(false, true, false);
                confirmInfoUI.SetStatus(CarStoreItemConfirmInfoUI.State.Own);
                curCarPaintListUI.SwitchEmpty(false);
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars).ShouldRefresh = true;
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.RacingCars).ShouldRefresh = true;
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = true;
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo).ShouldRefresh = true;
                saleCarsDataTimer.ShouldRefresh = true;
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(14.ToString()), null, null, 0f);
                // Adds the bought car to the player's race cars in DataMgr.
                ISingleton<DataMgr>.Inst.AddRaceCar(selectingCarUI.ItemID);
            }
            else
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(15.ToString()), null, null, 0f);
            }

            // For "already own" the player profile is also marked stale and the lobby, if present,
            // is asked to update its UI.
            if (errorCode.Contains("already own"))
            {
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = true;
                GameObject lobbyObj = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                if (lobbyObj != null)
                {
                    LobbyUIHandler lobby = lobbyObj.GetComponent<LobbyUIHandler>();
                    if (lobby != null)
                    {
                        lobby.CheckToUpdateUI();
                    }
                }
            }
        }

        private void onSelectingStyleChanged(CarInfo.StyleType style)
        {
            // Filtering rebuilds the shown list, so the first car is auto-selected and the scroll
            // position is reset afterwards.
            filterCar(style);
            selectFirstCar(string.Empty);
            StartCoroutine(setCarScrollRectReposition(showingProductUIList.Count > 6, calScrollPos(selectingCarIndex, showingProductUIList.Count, 2)));
        }

        private void onSelectingPaintChanged(string selectingPaintID)
        {
            selectingPaintId = selectingPaintID;
            confirmInfoUI.SetBuyItemPaint(selectingPaintId);
            // The model's paint is applied one frame later, and only when AppCarMgr has a current
            // car (CurCarIndex not -1).
            StartCoroutine(setCarModelPaint(selectingPaintId));
        }

        private IEnumerator setCarModelPaint(string paintId)
        {
            yield return null;
            if (ISingleton<AppCarMgr>.Inst.CurCarIndex != -1)
            {
                ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Paint, paintId);
            }
        }

        /// <summary>
        /// storeSystem is null after OnDestroy, so later calls do nothing.
        /// </summary>
        private void checkViewLogReply()
        {
            if (storeSystem == null)
            {
                return;
            }
            // The response handler is added whenever either list has entries to send; both lists
            // are cleared there.
            if (viewHintList.Count > 0 || viewUnlockNewList.Count > 0)
            {
                storeSystem.OnSetViewLogReplyResponse += onSetViewLogReplyResponse;
            }
            // Hint and unlock views are sent as separate requests with their own ViewType.
            if (viewHintList.Count > 0)
            {
                storeSystem.SendSetViewLogReply(ViewType.Hint, viewHintList);
            }
            if (viewUnlockNewList.Count > 0)
            {
                storeSystem.SendSetViewLogReply(ViewType.Unlock, viewUnlockNewList);
            }
        }

        private void onSetViewLogReplyResponse(bool success)
        {
            // The handler removes itself. The lists are cleared only on success, so on failure the
            // ids stay queued and are sent again on the next check.
            storeSystem.OnSetViewLogReplyResponse -= onSetViewLogReplyResponse;
            if (success)
            {
                viewHintList.Clear();
                viewUnlockNewList.Clear();
            }
        }
    }
}
