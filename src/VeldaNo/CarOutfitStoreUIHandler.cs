/*
 * Drives the car outfit store screen: a row of item-type tabs, each opening its own product panel,
 * over a 3D showroom car that can be changed from a car picker. Showing the window subscribes to
 * UI, filter and toggle events, then checkUIData asks the server for the player's cars if its data
 * timer says so. Once data is ready, it picks the car, loads its model and saved outfit, shows the
 * tabs that have stock and opens one. Panels edit the shared EditingCarOutfit in DataMgr, and
 * CheckIsNeedSendChangeOutfit diffs it against the saved outfit in curCarOutfit and sends equip
 * and remove requests; their responses either save or roll back the edit. The screen's aspect
 * decides whether the showroom camera renders straight to the screen or into a texture shown in
 * the panel.
 */
using ValriZo;
using SD5;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace VeldaNo
{
    public class CarOutfitStoreUIHandler : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Identifies this screen; passed to each product panel when its tab opens.
        /// </summary>
        [SerializeField]
        private UI thisUIName;
        [SerializeField]
        private WindowHandler window;
        [SerializeField]
        private Button closeBtn;
        [SerializeField]
        private Button selectCarBtn;
        [SerializeField]
        private Text selectingCarText;
        [SerializeField]
        private GameObject noCarUI;

        [SerializeField]
        private ScrollRect productTypeScroll;
        [SerializeField]
        private Transform productTypeScrollTrans;
        [SerializeField]
        private ToggleGroup toggleGroup;
        /// <summary>
        /// Item-type tabs. Index i pairs with Panel[i], TweenPlayToggleGroup[i] and
        /// SoundPlayToggleGroup[i], so those collections need at least as many entries as this
        /// array.
        /// </summary>
        [SerializeField]
        private ItemTypeToggle[] allItemToggles;
        /// <summary>
        /// Tab tweens; ResetViewToFrom and ResetViewToTo snap a tween to its start or end without
        /// playing it.
        /// </summary>
        [SerializeField]
        private List<ArkTweenPlayer> TweenPlayToggleGroup;
        [SerializeField]
        private List<SoundPlayer> SoundPlayToggleGroup;


        /// <summary>
        /// Set when the store was entered through the store shortcut with a return pending; makes
        /// the close button switch back through the shortcut instead of popping the UI stack.
        /// </summary>
        private bool IsSwtichUi = false;

        private UnityAction onCloseAction;
        private UnityAction onSelectCarAction;
        /// <summary>
        /// One listener per tab, built once in init and added and removed as the window shows and
        /// hides, so the same delegate instances must be kept for RemoveListener to match.
        /// </summary>
        private UnityAction<bool>[] onAllItemToggleActions;

        /// <summary>
        /// Car filter; raises OnSelectedCar while the store is shown, and its RecentSelectingCarId
        /// is the car that outfit requests and tab hints use.
        /// </summary>
        [SerializeField]
        FilterSelectCarUIHandler FilterselectCarUI;

        private CarProfile selectingCarProfile;

        private CarSystem carSystem;
        private PlayerSystem playerSystem;

        /// <summary>
        /// Fetched on each show; its ShouldRefresh flag decides whether checkUIData asks the server
        /// for the player's cars first.
        /// </summary>
        private DataTimer carsDataTimer;
        private DataTimer racingCarDataTimer;

        /// <summary>
        /// Saved outfit of the car being edited, the baseline for CheckIsNeedSendChangeOutfit; null
        /// when the player doesn't own the shown car, which makes that method send nothing.
        /// </summary>
        private CarOutfitIDProfile curCarOutfit;
        /// <summary>
        /// Car profiles read from the config text asset, keyed by string; replaced on each
        /// LoadCarProfile call.
        /// </summary>
        private Dictionary<string, CarProfileOrigin> curCarProfileDic;

        /// <summary>
        /// Car the last outfit request was sent for, so a response is applied to that car even if
        /// the selection has changed since.
        /// </summary>
        string reqChangeCarOutfitCarID;

        //Update StoreUI Windows
        [SerializeField]
        private IBaseItemStoreUIHandler[] Panel;

        /// <summary>
        /// Its content is swapped to the active panel's RectTransform whenever a tab turns on.
        /// </summary>
        [SerializeField]
        private ScrollRect ProductScrollRect;

        LobbyUIHandler lobbyUIHandler;


        [SerializeField]
        private RawImage CarImg;

        [SerializeField]
        private Image BG;

        [SerializeField]
        private Canvas CarImgCanvas;

        [SerializeField]
        private Vector2 CarImgPos;

        /// <summary>
        /// Aspect value from the last layout pass; starting at 0 makes the first
        /// SetAccordingRatioModifyPanelSetting call always apply the layout.
        /// </summary>
        private float PreRatio = 0;
        /// <summary>
        /// 16/9 scaled by 10, about 17.78, on the same height-over-width scale as
        /// GetNowAspectRatio; it rounds to 18 in IsHightAspect.
        /// </summary>
        private const float _standardRatio = 16f / 9f * 10f;

        [SerializeField]
        private ContentSizeFitter ContentSizeFitter;

        [SerializeField]
        private RectTransform ContentPanel;

        /// <summary>
        /// Showroom camera; CorrectAspectForCarRawImg switches its target texture and clear flags.
        /// </summary>
        private Camera CarCamera;

        /// <summary>
        /// Square target the showroom camera draws into when the screen is not tall; shown through
        /// CarImg.
        /// </summary>
        private RenderTexture CarRenderTexture;

        /// <summary>
        /// Ids returned by WaitingUIHandler.Show for pending requests, handed to Hide once data or
        /// responses arrive.
        /// </summary>
        private List<int> waitingIdList = new List<int>();

        /// <summary>
        /// Store display keys, one per store car, rebuilt in checkUIData and passed with
        /// curCarProfileDic to AppCarMgr for cars the player doesn't own.
        /// </summary>
        private List<string> carDiaplayLists = new List<string>();

        /// <summary>
        /// Guards AddTabSound so tab sound listeners are added only once in this component's
        /// lifetime.
        /// </summary>
        bool HasAddTadSound = false;

        #endregion


        #region Initialize
        /// <summary>
        /// The systems are created in Awake so they exist before Start or any window event uses
        /// them.
        /// </summary>
        private void Awake()
        {
            carSystem = new CarSystem();
            playerSystem = new PlayerSystem();
        }

        private void Start()
        {
            // init builds the delegates that the window handlers below add and remove, so it must
            // run before those handlers can fire.
            init();

            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;

            // The camera must be found before the layout pass below, which reassigns its target
            // texture and clear flags; if the path does not resolve, Find returns null and
            // GetComponent throws.
            CarCamera = GameObject.Find("ShowRoom/Camera").GetComponent<Camera>();

            // 1280 by 1280; the third argument 0 requests no depth buffer.
            CarRenderTexture = new RenderTexture(1280, 1280, 0);


            SetAccordingRatioModifyPanelSetting();
        }

        /// <summary>
        /// Lifts the car image canvas above others with sorting order 8, then places the 2000 by
        /// 2000 image at CarImgPos with unit scale; run after every layout switch.
        /// </summary>
        void SetCarImg()
        {
            CarImgCanvas.overrideSorting = true;
            CarImgCanvas.sortingOrder = 8;

            CarImg.transform.localPosition = new Vector3(CarImgPos.x, CarImgPos.y, 0);

            CarImg.rectTransform.sizeDelta = new Vector2(2000, 2000);
            CarImg.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Applies the layout switch only when the aspect value changed since the last call; called
        /// once from Start.
        /// </summary>
        void SetAccordingRatioModifyPanelSetting()
        {
            var nowRatio = GetNowAspectRatio();

            if (PreRatio == nowRatio)
            {
                return;
            }

            CorrectAspectForCarRawImg();

            PreRatio = nowRatio;
        }


        /// <summary>
        /// Chooses between two showroom setups. On tall screens the content fitter is off, the
        /// panel size is reset, the camera renders directly to the screen with its skybox, and the
        /// car image and background are hidden. On other screens the fitter sizes the panel to its
        /// minimum height, the camera draws into CarRenderTexture with a solid clear colour, and
        /// CarImg shows that texture over the enabled background.
        /// </summary>
        public void CorrectAspectForCarRawImg()
        {
            if (IsHightAspect())
            {
                ContentSizeFitter.enabled = false;
                // The Vector4 converts to a zero Vector2, clearing any size left from the other
                // mode.
                ContentPanel.sizeDelta = new Vector4(0, 0, 0, 0);


                CarImg.enabled = false;

                CarCamera.targetTexture = null;
                CarCamera.clearFlags = CameraClearFlags.Skybox;
                BG.enabled = false;
            }
            else
            {
                ContentSizeFitter.enabled = true;
                ContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;


                ContentPanel.sizeDelta = new Vector4(0, 0, 0, 0);


                CarCamera.targetTexture = CarRenderTexture;

                CarImg.enabled = true;
                CarImg.texture = CarRenderTexture;
                CarCamera.clearFlags = CameraClearFlags.Color;

                BG.enabled = true;
            }


            SetCarImg();
        }

        /// <summary>
        /// Compares rounded values, so the cutoff falls at 17.5. Example: 1080 wide by 1920 tall
        /// gives 17.78, rounded 18, tall; 1080 by 1880 gives 17.41, rounded 17, not tall; 1920 wide
        /// by 1080 tall gives 5.625, rounded 6, not tall.
        /// </summary>
        public bool IsHightAspect()
        {
            bool isHigh = false;

            float ratio = GetNowAspectRatio();
            if (Mathf.Round(ratio) >= Mathf.Round(_standardRatio))
            {
                //Aspect Ratio >= 16 / 9
                isHigh = true;
            }
            else
            {
                isHigh = false;
            }

            return isHigh;
        }

        /// <summary>
        /// Height divided by width, times 10, so a portrait screen gives a value above 10 and a
        /// landscape one gives a value below 10.
        /// </summary>
        public float GetNowAspectRatio()
        {
            return (((float)Screen.height / (float)Screen.width)) * 10;
        }

        /// <summary>
        /// Unhooks the window events and clears system callbacks; nulling carSystem makes any later
        /// CheckIsNeedSendChangeOutfit call do nothing.
        /// </summary>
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

        private void init()
        {
            // Close button handler, added in onAfterShow.
            onCloseAction = delegate
            {
                BackUpPage();
            };

            // Pending outfit edits are sent before the car picker opens, since picking a car
            // replaces the baseline outfit.
            onSelectCarAction = delegate
            {

                CheckIsNeedSendChangeOutfit();
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectCar, ISingletonMono<ArkUIMgr>.Inst.CurUIName, false);
                // The car picked there becomes the store's car: the filter takes it and the tab
                // opens again for it.
                CarSelectUIHandler carSelect = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarSelectUIHandler>(UI.SelectCar);
                carSelect.SetRaceCarList(ISingleton<DataMgr>.Inst.PlayerProfile.RaceListCar);
                carSelect.OnSelectCar = (carId, carSort, carLevel) =>
                {
                    ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
                    ISingleton<DataMgr>.Inst.CurSelectingStoreCar = carId;
                    // Turning every tab off runs each open tab's off branch, so its panel gets
                    // OnHideEnter before checkUIData turns a tab on again.
                    toggleGroup.SetAllTogglesOff();
                    checkUIData();
                };
            };

            // One closure per tab; index is copied inside the loop so each delegate keeps its own
            // tab number rather than the shared loop variable.
            onAllItemToggleActions = new UnityAction<bool>[allItemToggles.Length];
            for (int i = 0; i < onAllItemToggleActions.Length; i++)
            {
                int index = i;
                onAllItemToggleActions[index] = delegate (bool isOn)
                {
                    // An open tab is made non-interactable, so tapping it again can't switch it
                    // off; it turns off only when another tab in the group turns on or the group
                    // is cleared.
                    allItemToggles[index].ToggleRemind.Toggle.interactable = !isOn;
                    if (isOn)
                    {
                        // Reapplies the current store car (name, model, hints) each time a tab
                        // opens.
                        this.onSelectedCar(ISingleton<DataMgr>.Inst.CurSelectingStoreCar);
                        allItemToggles[index].ToggleRemind.RemindUI.HideRemind();
                        allItemToggles[index].Line.enabled = true;
                        this.Panel[index].gameObject.SetActive(true);

                        RectTransform rect = Panel[index].gameObject.GetComponent<RectTransform>();

                        ProductScrollRect.content = rect;

                        // The panel's onShowEnter runs after a 0.25 second delay and only once the
                        // panel is active.
                        StartCoroutine(CR_OpenItemList(Panel[index], 0.25f));

                    }
                    else
                    {
                        allItemToggles[index].Line.enabled = false;
                        // The panel is told it is hiding before it is deactivated.
                        this.Panel[index].OnHideEnter();
                        this.Panel[index].gameObject.SetActive(false);
                    }
                };
            }

            // Cached for the top bar calls in onShowBefore and onHideBefore; stays null if the
            // lobby UI entity is not found.
            if (lobbyUIHandler == null)
            {
                GameObject ui = ArkUIMgr.Inst.GetUIEntity(UI.Lobby);
                if (ui != null)
                {
                    lobbyUIHandler = ui.GetComponent<LobbyUIHandler>();
                }
            }


        }
        #endregion

        #region Private Method



        /// <summary>
        /// A normal close pops back to the previous UI. After a shortcut entry with a return
        /// pending, it runs the hide steps itself, flags the shortcut to return, and switches back
        /// with the shortcut's stored source type, item and owner. It then clears the flag so the
        /// next close is a normal one.
        /// </summary>
        private void BackUpPage()
        {
            if (!IsSwtichUi)
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true);
            }
            else
            {
                onHideBefore();

                GameManager.Inst.StoreShortcut.IsNeedBackFromSwitching = true;
                GameManager.Inst.StoreShortcut.Switch(GameManager.Inst.StoreShortcut.FromType, GameManager.Inst.StoreShortcut.ItemID, GameManager.Inst.StoreShortcut.ItemOwner);

                IsSwtichUi = false;
            }
        }

        /// <summary>
        /// Waits the given seconds, then waits frame by frame until the panel is active. It then
        /// reapplies the showroom layout and only after that calls the panel's onShowEnter with
        /// this screen's name.
        /// </summary>
        private IEnumerator CR_OpenItemList(IBaseItemStoreUIHandler ibase, float time)
        {
            yield return new WaitForSeconds(time);

            while (!ibase.gameObject.activeSelf)
            {
                yield return null;
            }

            CorrectAspectForCarRawImg();


            ibase.onShowEnter(thisUIName);
        }

        /// <summary>
        /// Order matters: the tab listeners are added before SetAllTogglesOff and checkUIData, so
        /// the tab that checkUIData turns on fires its listener and opens its panel. Tab tweens are
        /// snapped to their start here, and their play listeners are added only in onAfterShow.
        /// </summary>
        private void onShowBefore()
        {
            ISingletonMono<ArkUIMgr>.Inst.OnShowUI += onUIMgrShowUI;
            carsDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
            racingCarDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.RacingCars);

            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.group = toggleGroup;
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(onAllItemToggleActions[i]);
                TweenPlayToggleGroup[i].ResetViewToFrom();
            }

            toggleGroup.SetAllTogglesOff();
            FilterselectCarUI.OnSelectedCar += onSelectedCar;

            lobbyUIHandler.OpenTopBar(true);

            // If the car data timer needs a refresh, this call only sends the request, and the
            // rest runs when the response arrives.
            checkUIData();


        }

        /// <summary>
        /// Tween play listeners go on after the show; a tab that is already on has its tween put
        /// straight at its end state instead.
        /// </summary>
        private void onAfterShow()
        {
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(TweenPlayToggleGroup[i].Play);
                if (allItemToggles[i].ToggleRemind.Toggle.isOn)
                {
                    TweenPlayToggleGroup[i].ResetViewToTo();
                }
            }

            // Buttons are wired only after the show and are removed in onHideBefore.
            closeBtn.onClick.AddListener(onCloseAction);
            selectCarBtn.onClick.AddListener(onSelectCarAction);
        }

        /// <summary>
        /// Sends pending outfit edits first, then unhooks everything added on show.
        /// SetAllTogglesOff runs while the tab listeners are still attached, so the open panel gets
        /// OnHideEnter and is deactivated before the listeners are removed.
        /// </summary>
        private void onHideBefore()
        {
            ISingletonMono<ArkUIMgr>.Inst.OnShowUI -= onUIMgrShowUI;


            CheckIsNeedSendChangeOutfit();



            FilterselectCarUI.OnSelectedCar -= onSelectedCar;


            closeBtn.onClick.RemoveListener(onCloseAction);
            selectCarBtn.onClick.RemoveListener(onSelectCarAction);

            toggleGroup.SetAllTogglesOff();
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(TweenPlayToggleGroup[i].Play);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(onAllItemToggleActions[i]);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(SoundPlayToggleGroup[i].Play);
            }

            lobbyUIHandler.OpenTopBar(false);

            FilterselectCarUI.ForceClosePanel();
            // Closes the filter panel and switches the showroom off.
            AppCarMgr.Inst.SwitchShowRoom(false);
        }

        /// <summary>
        /// Called at the end of a completed checkUIData, after setFirstOpenItemStore, so the first
        /// tab selection on the first build plays no sound.
        /// </summary>
        private void AddTabSound()
        {
            if (HasAddTadSound)
                return;
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(SoundPlayToggleGroup[i].Play);
            }

            HasAddTadSound = true;
        }
        /// <summary>
        /// Subscribed only while the store is shown; when the profile or arcade login screen is
        /// shown, pending outfit edits are sent.
        /// </summary>
        private void onUIMgrShowUI(UI ui)
        {
            if (ui == UI.Profile ||
                ui == UI.ArcadeLogin)
            {
                CheckIsNeedSendChangeOutfit();
            }
        }

        /// <summary>
        /// Handles both the filter's car selection and each tab opening. It updates the displayed
        /// name and model, stores the car as the store's current car and refreshes tab hints for
        /// it.
        /// </summary>
        private void onSelectedCar(string selectingCarId)
        {
            selectingCarText.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(selectingCarId);
            SetModel(selectingCarId);

            ISingleton<DataMgr>.Inst.CurSelectingStoreCar = selectingCarId;

            SelectedSetItemUIHint();

        }


        /// <summary>
        /// For an owned car (matched on ModelName in PlayerCarProfileList), its saved outfit
        /// becomes the baseline and is copied into EditingCarOutfit for the panels to change. For a
        /// car the player doesn't own, there is no baseline, and the config display profiles go to
        /// AppCarMgr instead. The car is shown only when the store bundle exists.
        /// </summary>
        private void SetModel(string selectingCarId)
        {
            selectingCarProfile =
                            ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == selectingCarId).FirstOrDefault();
            if (selectingCarProfile != null)
            {

                AppCarMgr.Inst.SetPlayerCarProfile(ISingleton<DataMgr>.Inst.PlayerCarProfileList);
                curCarOutfit = selectingCarProfile.DefaultOutfitIDProfile;
                curCarOutfit.CopyDataTo(ISingleton<DataMgr>.Inst.EditingCarOutfit);
            }
            else
            {
                curCarOutfit = null;
                LoadCarProfile();
                AppCarMgr.Inst.SetCarStoreProfile(carDiaplayLists, curCarProfileDic);
            }

            if (ValriZoFlow.Inst.IsStoreBundleExist() == true)
            {
                AppCarMgr.Inst.ShowCar(AppCarMgr.Inst.GetCarIndex(selectingCarId), -1);
            }
        }

        /// <summary>
        /// Loads the car profile text asset and deserializes it into a string-keyed dictionary,
        /// replacing the previous one on each call.
        /// </summary>
        private void LoadCarProfile()
        {

            TextAsset carProfileResource = AssetLoader.Load<TextAsset>("DataConfig", "CarProfile", ".txt");

            curCarProfileDic = SD5.Serializer.Deserialize<Dictionary<string, CarProfileOrigin>>(carProfileResource.text);


        }

        /// <summary>
        /// Either fetches or builds. When carsDataTimer.ShouldRefresh is set, it subscribes for the
        /// response, asks the server for the player's cars and shows a waiting indicator; the
        /// response clears the flag and calls back in. Otherwise it prepares the car filter and
        /// display keys, selects the car, sets the baseline outfit and model, shows the tabs that
        /// have stock, opens one and sets hints.
        /// </summary>
        private void checkUIData()
        {
            if (carsDataTimer.ShouldRefresh)
            {
                carSystem.OnGetPlayerAllCarResponse += onGetPlayerAllCarResponse;
                carSystem.SendGetPlayerAllCar();
                waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求玩家持有車輛",
                    GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration));
            }
            else
            {

                carDiaplayLists.Clear();
                FilterselectCarUI.SetShowingCarData(ISingleton<DataMgr>.Inst.StoreInfo.CarSelectList,
                        ISingleton<DataMgr>.Inst.PlayerRacingCarsId);

                for (int i = 0; i < ISingleton<DataMgr>.Inst.StoreInfo.CarSelectList.Count; i++)
                {
                    // Example: a store car named X yields the key "Default_X".
                    carDiaplayLists.Add("Default" + "_" + ISingleton<DataMgr>.Inst.StoreInfo.CarSelectList[i].CarName);
                }

                LoadCarProfile();


                //若當前有使用商城捷徑，則將已選擇的車款改為使用商城捷徑帶入的車款
                if (GameManager.Inst.StoreShortcut.IsSwitching)
                {
                    // With a shortcut but no item owner, the filter keeps whatever car it already
                    // had.
                    if (!string.IsNullOrEmpty(GameManager.Inst.StoreShortcut.ItemOwner))
                    {
                        FilterselectCarUI.ForceChangeRecentSelectingCarId(GameManager.Inst.StoreShortcut.ItemOwner);
                    }
                }
                else
                {
                    // With no store car chosen yet, the first racing car is used, otherwise the
                    // literal fallback id.
                    if (ISingleton<DataMgr>.Inst.CurSelectingStoreCar == string.Empty)
                    {
                        if (ISingleton<DataMgr>.Inst.PlayerRacingCarsId != null && ISingleton<DataMgr>.Inst.PlayerRacingCarsId.Count > 0)
                            ISingleton<DataMgr>.Inst.CurSelectingStoreCar = ISingleton<DataMgr>.Inst.PlayerRacingCarsId[0];
                        else
                            ISingleton<DataMgr>.Inst.CurSelectingStoreCar = "ars";
                    }
                    FilterselectCarUI.ForceChangeRecentSelectingCarId(ISingleton<DataMgr>.Inst.CurSelectingStoreCar);
                }

                // From here on, the filter's RecentSelectingCarId is the selected car.
                selectingCarText.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(FilterselectCarUI.RecentSelectingCarId);

                // Same owned and not-owned split as SetModel; with no owned cars at all, only the
                // store display profiles are set.
                if (ISingleton<DataMgr>.Inst.PlayerCarProfileList != null && ISingleton<DataMgr>.Inst.PlayerCarProfileList.Count > 0)
                {
                    AppCarMgr.Inst.SetPlayerCarProfile(ISingleton<DataMgr>.Inst.PlayerCarProfileList);
                    CarProfile selectingCarProfile =
                            ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == FilterselectCarUI.RecentSelectingCarId).FirstOrDefault();

                    if (selectingCarProfile != null)
                    {
                        curCarOutfit = selectingCarProfile.DefaultOutfitIDProfile;
                        curCarOutfit.CopyDataTo(ISingleton<DataMgr>.Inst.EditingCarOutfit);
                    }
                    else
                    {
                        curCarOutfit = null;
                        AppCarMgr.Inst.SetCarStoreProfile(carDiaplayLists, curCarProfileDic);
                    }
                }
                else
                {
                    AppCarMgr.Inst.SetCarStoreProfile(carDiaplayLists, curCarProfileDic);
                }

                if (ValriZoFlow.Inst.IsStoreBundleExist() == true)
                {
                    AppCarMgr.Inst.ShowCar(AppCarMgr.Inst.GetCarIndex(FilterselectCarUI.RecentSelectingCarId), -1);
                }

                // Tab visibility must be set before setFirstOpenItemStore, which picks among
                // active tabs.
                updateItemStoreStatus();

                   

                setFirstOpenItemStore(GameManager.Inst.StoreShortcut.IsSwitching);
                SelectedSetItemUIHint();
                AddTabSound();
                // Hides the indicators from earlier requests, including the one for the car fetch.
                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIdList);

            }
        }

        /// <summary>
        /// Unsubscribes first, so the next checkUIData refresh can subscribe again without a
        /// duplicate. On failure it only logs; the flag stays set and the build steps don't run.
        /// </summary>
        private void onGetPlayerAllCarResponse(bool isSuccess, List<CarProfile> profiles)
        {
            carSystem.OnGetPlayerAllCarResponse -= onGetPlayerAllCarResponse;

            if (isSuccess)
            {
                carsDataTimer.ShouldRefresh = false;
                checkUIData();
            }
            else
            {
                Debug.Log("取得玩家持有車輛失敗");
            }
        }


        /// <summary>
        /// Diffs 14 outfit slots of EditingCarOutfit against the baseline curCarOutfit. A changed
        /// slot holding a new id adds that id to the equip list, and a slot that became null or
        /// empty adds its fixed slot code to the remove list. Example: Paint changed from "a" to
        /// "b" and Wing cleared give equip ["b"] and remove [24], so two requests go out for the
        /// filter's current car. Nothing is sent without a baseline, a car system or owned cars.
        /// </summary>
        public void CheckIsNeedSendChangeOutfit()
        {
            if (curCarOutfit != null && carSystem != null)
            {
                if (ISingleton<DataMgr>.Inst.PlayerCarProfileList != null && ISingleton<DataMgr>.Inst.PlayerCarProfileList.Count > 0)
                {
                    CarOutfitIDProfile editingOutfit = ISingleton<DataMgr>.Inst.EditingCarOutfit;
                    List<string> carIdLists = new List<string>();
                    List<int> removeIdLists = new List<int>();

                    if (curCarOutfit.Paint != editingOutfit.Paint)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.Paint))
                        {
                            // Each slot maps to its own fixed code in the remove list.
                            removeIdLists.Add(10);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.Paint);
                        }
                    }
                    if (curCarOutfit.Decal != editingOutfit.Decal)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.Decal))
                        {
                            removeIdLists.Add(11);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.Decal);
                        }
                    }
                    if (curCarOutfit.Sticker != editingOutfit.Sticker)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.Sticker))
                        {
                            removeIdLists.Add(12);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.Sticker);
                        }
                    }
                    if (curCarOutfit.Glass != editingOutfit.Glass)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.Glass))
                        {
                            removeIdLists.Add(13);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.Glass);
                        }
                    }
                    if (curCarOutfit.HeadLight != editingOutfit.HeadLight)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.HeadLight))
                        {
                            removeIdLists.Add(20);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.HeadLight);
                        }
                    }
                    if (curCarOutfit.TailLight != editingOutfit.TailLight)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.TailLight))
                        {
                            removeIdLists.Add(21);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.TailLight);
                        }
                    }
                    if (curCarOutfit.Wheel != editingOutfit.Wheel)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.Wheel))
                        {
                            removeIdLists.Add(22);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.Wheel);
                        }
                    }
                    if (curCarOutfit.LEDColor != editingOutfit.LEDColor)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.LEDColor))
                        {
                            removeIdLists.Add(26);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.LEDColor);
                        }
                    }
                    if (curCarOutfit.Speedometer != editingOutfit.Speedometer)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.Speedometer))
                        {
                            removeIdLists.Add(28);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.Speedometer);
                        }
                    }
                    if (curCarOutfit.Tachometer != editingOutfit.Tachometer)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.Tachometer))
                        {
                            removeIdLists.Add(29);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.Tachometer);
                        }
                    }
                    if (curCarOutfit.TachometerStyle != editingOutfit.TachometerStyle)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.TachometerStyle))
                        {
                            removeIdLists.Add(30);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.TachometerStyle);
                        }
                    }

                    if (curCarOutfit.LicensePlate != editingOutfit.LicensePlate)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.LicensePlate))
                        {
                            removeIdLists.Add(27);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.LicensePlate);
                        }
                    }
                    if (curCarOutfit.LEDPattern != editingOutfit.LEDPattern)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.LEDPattern))
                        {
                            removeIdLists.Add(25);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.LEDPattern);
                        }
                    }

                    if (curCarOutfit.Wing != editingOutfit.Wing)
                    {
                        if (string.IsNullOrEmpty(editingOutfit.Wing))
                        {
                            removeIdLists.Add(24);
                        }
                        else
                        {
                            carIdLists.Add(editingOutfit.Wing);
                        }
                    }

                    // Equip and remove requests are independent; both can be in flight, each with
                    // its own waiting indicator and response handler.
                    if (carIdLists.Count > 0)
                    {
                        waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("發送造型改裝", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration));
                        reqChangeCarOutfitCarID = FilterselectCarUI.RecentSelectingCarId;

                        carSystem.OnSetCurrentOutfitResponse += onSetCurrentOutfitResponse;
                        carSystem.SendSetCurrentOutfit(FilterselectCarUI.RecentSelectingCarId, carIdLists);
                    }

                    if (removeIdLists.Count > 0)
                    {
                        
                        waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("發送卸下裝備", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration));
                        reqChangeCarOutfitCarID = FilterselectCarUI.RecentSelectingCarId;
                        carSystem.OnRemoveOutfitResponse += onRemoveCurrentOutfitResponse;
                        carSystem.SendRemoveCurrentOutfit (reqChangeCarOutfitCarID, removeIdLists);

                    }
                }
            }
        }


        /// <summary>
        /// Each response handler unsubscribes itself, then saves or rolls back the outfit and hides
        /// the waiting indicators.
        /// </summary>
        private void onSetCurrentOutfitResponse(bool isSuccess)
        {
            carSystem.OnSetCurrentOutfitResponse -= onSetCurrentOutfitResponse;
            changeCurrentOutfit(isSuccess);
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIdList);
        }


        private void onRemoveCurrentOutfitResponse(bool isSuccess)
        {
            carSystem.OnRemoveOutfitResponse -= onRemoveCurrentOutfitResponse;
            changeCurrentOutfit(isSuccess);
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIdList);
        }

        /// <summary>
        /// On success the edited outfit is copied into the car's saved outfit, which makes it the
        /// new baseline. On failure the saved outfit is copied back over the edit, so the edit
        /// reverts. If the car isn't found, it logs and changes nothing.
        /// </summary>
        private void changeCurrentOutfit(bool isSuccess)
        {
            CarProfile car = ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == reqChangeCarOutfitCarID).FirstOrDefault();
            if (car == null)
            {
                Debug.LogWarning("[ChangeCurrentOutfit] car is null.  reqChangeCarOutfitCarID = " + reqChangeCarOutfitCarID);
                return;
            }

            if (isSuccess)
            {
                // 將改變後的造型存起來
                ISingleton<DataMgr>.Inst.EditingCarOutfit.CopyDataTo(car.DefaultOutfitIDProfile);
            }
            else
            {
                // 將原始造型存起來
                car.DefaultOutfitIDProfile.CopyDataTo(ISingleton<DataMgr>.Inst.EditingCarOutfit);

                Debug.LogWarning("設定造型改裝失敗");
            }
        }

        /// <summary>
        /// With a shortcut target, IsSwtichUi follows the shortcut's back flag, and the target
        /// type's tab is turned on and scrolled to if it is visible; if it is hidden, the plain
        /// path runs instead. On the plain path, the first visible tab turns on and the strip
        /// scrolls to its start.
        /// </summary>
        private void setFirstOpenItemStore(bool shouldSwitchToTargetItemType)
        {

            if (shouldSwitchToTargetItemType)
            {

                if (GameManager.Inst.StoreShortcut.IsNeedBackFromSwitching)
                {
                    IsSwtichUi = true;
                }
                else
                {
                    IsSwtichUi = false;
                }

                ItemTypeToggle toggle = allItemToggles.Where(w => w.ItemType == GameManager.Inst.StoreShortcut.TargetType).FirstOrDefault();
                if (toggle.ToggleRemind.Toggle.gameObject.activeSelf)
                {
                    // Turning the tab on fires its listener, which opens its panel.
                    toggle.ToggleRemind.Toggle.isOn = true;

                    for (int i = 0; i < allItemToggles.Length; i++)
                    {
                        if (allItemToggles[i].ItemType == toggle.ItemType)
                        {
                            // Strip offset for tab i: i = 0 gives -562; i = 3 gives -330 * 3 - 562
                            // = -1552.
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
                for (int i = 0; i < allItemToggles.Length; i++)
                {
                    if (allItemToggles[i].ToggleRemind.Toggle.gameObject.activeSelf)
                    {
                        allItemToggles[i].ToggleRemind.Toggle.isOn = true;
                        TweenPlayToggleGroup[i].ResetViewToTo();
                        break;
                    }
                }

                // A normalized position of 0 scrolls the tab strip to its left end.
                productTypeScroll.horizontalNormalizedPosition = 0;
            }
        }

        /// <summary>
        /// For each tab, a hint logged in TabHintHandler for this type and car decides whether the
        /// reminder shows; without one, the store's owner-item check decides. The open tab never
        /// shows a reminder.
        /// </summary>
        private void SelectedSetItemUIHint()
        {
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                ItemTypeToggle itemToggle = allItemToggles[i];

                bool isUIHint = false;
                if (ISingleton<TabHintHandler>.Inst.GetTabHitLog(itemToggle.ItemType, FilterselectCarUI.RecentSelectingCarId, out isUIHint))
                {
                    if (isUIHint && !itemToggle.ToggleRemind.Toggle.isOn)
                    {
                        itemToggle.ToggleRemind.RemindUI.ShowRemind();
                    }
                    else
                    {
                        itemToggle.ToggleRemind.RemindUI.HideRemind();

                    }
                }
                else
                {
                    if (ISingleton<DataMgr>.Inst.StoreInfo.GetHitDisplayIsOwnerItem(itemToggle.ItemType, FilterselectCarUI.RecentSelectingCarId) && !itemToggle.ToggleRemind.Toggle.isOn)
                    {
                        itemToggle.ToggleRemind.RemindUI.ShowRemind();
                    }
                    else
                    {
                        itemToggle.ToggleRemind.RemindUI.HideRemind();
                    }
                }
            }
        }
        /// <summary>
        /// A tab is shown only when StoreInfo.TotalStoreItemCount has an entry for its item type;
        /// with no StoreInfo, the tabs keep their current visibility.
        /// </summary>
        private void updateItemStoreStatus()
        {
            if (ValriZo.ISingleton<DataMgr>.Inst.StoreInfo != null)
            {
                StoreInfo storeInfo = ISingleton<DataMgr>.Inst.StoreInfo;
                for (int i = 0; i < allItemToggles.Length; ++i)
                {
                    if (storeInfo.TotalStoreItemCount.ContainsKey(allItemToggles[i].ItemType) == true)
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
        #endregion
    }
}
