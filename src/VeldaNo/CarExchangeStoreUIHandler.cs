/*
 * Shows the car store: a horizontally scrolling grid of car products, plus a paint list, a car
 * info panel, a buy-confirm panel and a showroom model. On show, handlers are attached and
 * checkUIData runs. If the SaleCars timer asks for a refresh, it requests the car list from the
 * server. Otherwise it rebuilds the item UIs from the cached products. The server response stores
 * the list, clears the timer flag and calls checkUIData again. One frame later, filterCar pads the
 * grid with empty cells, a car is selected and the scroll position is set. Selecting paints or
 * buying updates both the panels and the model.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SD5;

namespace VeldaNo {

    /// <summary>
    /// 介面_Store
    /// 購買換匯車輛介面
    /// 
    /// 注意: 用於自己客製化車輛購買換匯用
    /// </summary>
    public class CarExchangeStoreUIHandler : IBaseStoreUI {
        private CarInfoConfigHandler carInfoConfig;
        private BaseUIConfigHandler logoConfig;
        private BaseUIConfigHandler paintConfig;

        /// <summary>
        /// Created in Awake and used for the car list request and the view-log replies.
        /// </summary>
        private StoreSystem storeSystem;

        [SerializeField]
        private ToggleGroup carProductsToggleGroup;
        [SerializeField]
        private ScrollRect carScrollRect;
        [SerializeField]
        private Transform carProductRoot;
        [SerializeField]
        private GamePool carProductPool;
        [SerializeField]
        private Transform tweenCanvas;
        [SerializeField]
        private Transform selectionEffectUI;

        [SerializeField]
        private CarStorePaintListUI curCarPaintListUI;

        [SerializeField]
        private StoreItemConfirmInfoUI confirmInfoUI;
        [SerializeField]
        private CarInfoUI curCarInfoUI;

        [SerializeField]
        private SoundPlayer chooseItemSound;

        [SerializeField]
        private Image carLeftDirect;
        [SerializeField]
        private Image carRightDirect;

        /// <summary>
        /// Set only while a purchasable car (unlocked and not owned) is selected; onAfterBuyAction
        /// marks this item as owned.
        /// </summary>
        private CarItemUI selectingCarUI;
        /// <summary>
        /// Index into showingProductUIList, which empty cells included, used to compute the scroll
        /// position.
        /// </summary>
        private int selectingCarIndex;
        private string selectingPaintId;
        /// <summary>
        /// Keys of the form "Default_" + car Id, in spawn order, passed to AppCarMgr together with
        /// curCarProfileDic.
        /// </summary>
        private List<string> curDisplayCarsData;
        private Dictionary<string, CarProfileOrigin> curCarProfileDic;
        /// <summary>
        /// Holds real car items first, then empty filler cells appended by filterCar. Its leading
        /// entries match curProductUIActionList index for index.
        /// </summary>
        private List<CarItemUI> curProductUIList = new List<CarItemUI>();
        private List<CarItemUI> showingProductUIList = new List<CarItemUI>();
        /// <summary>
        /// Number of real cars that passed the last filter; zero means there is nothing to select.
        /// </summary>
        private int showingProductUIsWithoutEmpty;
        /// <summary>
        /// Toggle handlers for the real cars, kept so selectFirstCar can detach and reattach a
        /// handler by index.
        /// </summary>
        private List<UnityAction<bool>> curProductUIActionList = new List<UnityAction<bool>>();
        [SerializeField]
        private List<ProductProfile> curProductsData;

        private UnityAction<Vector2> onCarScrolling;

        private DataTimer saleCarsDataTimer;

        /// <summary>
        /// Waiting-UI handles opened for server requests; all of them are hidden once the list is
        /// shown.
        /// </summary>
        private List<int> waitingIds = new List<int>();

        /// <summary>
        /// ProductIDs whose hint or unlock badge was cleared by the user, collected for
        /// checkViewLogReply.
        /// </summary>
        private List<string> viewHintList = new List<string>();
        private List<string> viewUnlockNewList = new List<string>();

        private void Awake() {
            storeSystem = new StoreSystem();

            // Arrow visibility follows the scroll position: near 1 only carRightDirect shows, near
            // 0 only carLeftDirect, and in between both. The 0.02 margins avoid flicker at the
            // ends. Nothing changes while horizontal scrolling is off.
            onCarScrolling = (delta) => {
                if (carScrollRect.horizontal) {
                    if (carScrollRect.horizontalNormalizedPosition >= 0.98) {
                        carLeftDirect.enabled = false;
                        carRightDirect.enabled = true;
                    } else if (carScrollRect.horizontalNormalizedPosition <= 0.02) {
                        carLeftDirect.enabled = true;
                        carRightDirect.enabled = false;
                    } else {
                        carLeftDirect.enabled = true;
                        carRightDirect.enabled = true;
                    }
                }
            };
        }

        #region IBaseUI
        public override void onShowEnter() {
            onShowBefore();
        }

        public override void OnHideEnter() {
            onHideBefore();
        }
        #endregion

        private void onShowBefore() {
            // Every subscription made here is removed in onHideBefore, so showing the screen again
            // does not stack handlers.
            confirmInfoUI.OnAfterBuyAction += onAfterBuyAction;
            curCarPaintListUI.OnSelectingPaintChanged += onSelectingPaintChanged;

            carScrollRect.onValueChanged.AddListener(onCarScrolling);

            carInfoConfig = ISingleton<UIConfigMgr>.Inst.CarInfoConfig;
            logoConfig = ISingleton<UIConfigMgr>.Inst.CarUIConfig;
            paintConfig = ISingleton<UIConfigMgr>.Inst.CarPaintConfig;

            saleCarsDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleCars);
            curCarInfoUI.IsRadarExpand = false;

            ISingleton<AppCarMgr>.Inst.SwitchShowRoom(true);
            checkUIData();
        }

        private void onHideBefore() {
            confirmInfoUI.OnAfterBuyAction -= onAfterBuyAction;
            curCarPaintListUI.OnSelectingPaintChanged -= onSelectingPaintChanged;

            carScrollRect.onValueChanged.RemoveListener(onCarScrolling);

            // Toggle listeners are removed because updateUI creates fresh ones on the next show.
            carProductsToggleGroup.SetAllTogglesOff();
            for (int i = 0; i < curProductUIList.Count; i++) {
                curProductUIList[i].Toggle.onValueChanged.RemoveAllListeners();
            }

            ISingleton<AppCarMgr>.Inst.SwitchShowRoom(false);
            curCarPaintListUI.SwitchEmpty(false);
            curCarInfoUI.SwitchEmpty(false);

            selectionEffectUI.gameObject.SetActive(false);
            // The selection effect is moved back under tweenCanvas so it no longer sits under a
            // pooled car item that may be despawned.
            selectionEffectUI.SetParent(tweenCanvas);
        }

        private void checkUIData() {
            // 車輛行頭不會常更新, 用是否有新資料來判斷
            if (saleCarsDataTimer.ShouldRefresh) {
                clearUI();

                storeSystem.OnGetCarListResponse += onGetCarProductsListResponse;
                storeSystem.SendGetCarList(ISingletonMonoDynamic<GameManager>.Inst.GetCashType());
                waitingIds.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求車子販賣清單", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration));
            } else {
                // Cached path: rebuild the item UIs from curProductsData and hand the default
                // profiles to the showroom.
                clearUI();
                updateUI();
                ISingleton<AppCarMgr>.Inst.SetCarStoreProfile(curDisplayCarsData, curCarProfileDic);

                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIds);

                StartCoroutine(updateui());
            }
        }

        /// <summary>
        /// Waits to the end of the frame so the items spawned by updateUI exist before they are
        /// filtered, selected and scrolled to.
        /// </summary>
        private IEnumerator updateui()
        {
            yield return new WaitForEndOfFrame();
            filterCar(CarInfo.StyleType.None);

            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                // A shortcut with an ItemOwner preselects that car; without one the first car is
                // selected. IsSwitching is reset so the request applies once.
                if (string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemOwner))
                {
                    selectFirstCar();
                }
                else
                {
                    selectFirstCar(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemOwner);
                }
                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                selectFirstCar();
            }

            // ScrollRect Position Reset
            StartCoroutine(setCarScrollRectReposition(showingProductUIList.Count > 6, calScrollPos(selectingCarIndex, showingProductUIList.Count, 2)));
            StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(ItemType.Car));
            updateListItem();
        }

        private float calScrollPos(int index, int maxCount, int row) { // index: 目標位置, maxCount: 總數, row: 一排有幾個物件
            // Returns the column of index as a fraction of the last column. Example: index 4,
            // maxCount 10, row 2 gives (ceil(5/2) - 1) / (ceil(10/2) - 1) = 2 / 4 = 0.5.
            return (Mathf.Ceil((index + 1) / (float)row) - 1) / (Mathf.Ceil(maxCount / (float)row) - 1);
        }

        private IEnumerator setCarScrollRectReposition(bool isCanScroll, float pos) {
            // Both arrows start hidden; onCarScrolling shows them again once the position changes
            // while scrolling is on.
            if (isCanScroll) {
                carScrollRect.horizontal = true;
                carLeftDirect.enabled = false;
                carRightDirect.enabled = false;
            } else {
                carScrollRect.horizontal = false;
                carLeftDirect.enabled = false;
                carRightDirect.enabled = false;
            }

            // The position is set one frame later, after the content changes from this frame.
            yield return null;

            carScrollRect.horizontalNormalizedPosition = pos;
        }

        private void filterCar(CarInfo.StyleType type) {
            showingProductUIList.Clear();
            int count = 0;
            for (int i = 0; i < curProductUIList.Count; i++) {
                // Real cars have a Style other than None; None marks the empty filler cells.
                if (curProductUIList[i].Style != CarInfo.StyleType.None) {
                    // StyleType.None as the filter shows every real car.
                    if (type == CarInfo.StyleType.None || curProductUIList[i].Style == type) {
                        curProductUIList[i].gameObject.SetActive(true);
                        CarItemUI carItem = curProductUIList[i].gameObject.GetComponent<CarItemUI>();

                        carItem.RefreshUI();

                        showingProductUIList.Add(curProductUIList[i]);
                        count++;
                        continue;
                    }
                }

                curProductUIList[i].gameObject.SetActive(false);
            }
            showingProductUIsWithoutEmpty = count;
            
            //Check Is Empty Amount
            int emptyAmt = 0;
            int emptyCount = 0;
            // Padding keeps at least 6 cells and an even count. Example: 3 cars give 3 empties; 7
            // cars give 1; 8 cars give 0.
            if (count < 6) {
                emptyAmt = 6 - count;
            } else if (count % 2 != 0) {
                emptyAmt = 1;
            }

            //Open Empty Object
            for (int i = 0; i < curProductUIList.Count; i++) {
                if (curProductUIList[i].Style == CarInfo.StyleType.None) {
                    if (emptyCount != emptyAmt) {
                        curProductUIList[i].gameObject.SetActive(true);
                        emptyCount++;
                    } else {
                        curProductUIList[i].gameObject.SetActive(false);
                    }

                    // Each filler cell is added to the showing list, including the deactivated
                    // ones, so the count used for scrolling covers them too.
                    showingProductUIList.Add(curProductUIList[i]);
                }
            }

            //Spawn Empty Object do not have uiobject
            while (emptyCount != emptyAmt) {
                CarItemUI productUI = carProductPool.Spawn(carProductRoot).GetComponent<CarItemUI>();

                productUI.Style = CarInfo.StyleType.None;
                productUI.SwitchEmpty(true);

                curProductUIList.Add(productUI);
                emptyCount++;

                showingProductUIList.Add(productUI);
            }
        }

        private void selectFirstCar(string carID = "") {
            CarItemUI carUI = null;
            // With no real cars, carUI stays null and selectCar clears the panels.
            if (showingProductUIsWithoutEmpty > 0) {
                carUI = showingProductUIList.Where(w => w.ItemID == carID).FirstOrDefault();
                if (carID == "" || carUI == null) {
                    // The first showing entry is a real car, because filterCar adds real cars
                    // before filler cells.
                    carUI = showingProductUIList[0];
                }
                int carIndex = 0;
                // The index is looked up in curProductUIList, where real cars line up with their
                // entries in curProductUIActionList.
                for (int i = 0; i < curProductUIList.Count; i++) {
                    if (curProductUIList[i] == carUI) {
                        carIndex = i;
                        break;
                    }
                }
                carUI.Toggle.group.SetAllTogglesOff();
                // The handler is detached while isOn is set so it does not call selectCar;
                // selectCar is then called once with isFirstSelect true.
                carUI.Toggle.onValueChanged.RemoveListener(curProductUIActionList[carIndex]);
                carUI.Toggle.isOn = true;
                // selection effect 
                selectionEffectUI.SetParent(carUI.transform);
                selectionEffectUI.localPosition = Vector3.zero;
                selectionEffectUI.localScale = Vector3.one;
                selectionEffectUI.gameObject.SetActive(true);
                carUI.BoxBG.sprite = carUI.SelectBGSources;
                carUI.Toggle.onValueChanged.AddListener(curProductUIActionList[carIndex]);
            }

            selectCar(carUI, true);
        }

        private void selectCar(CarItemUI productUI, bool isFirstSelect = false) {
            chooseItemSound.Play();

            // The selection is reset first, so selectingCarUI stays null unless the car can be
            // bought.
            selectingCarUI = null;
            selectingCarIndex = 0;

            if (productUI == null) {
                confirmInfoUI.ToggleUI(false);
                confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.None);
                curCarPaintListUI.SwitchEmpty(false);
                curCarInfoUI.SwitchEmpty(false);
            } else {
                // Max guards against IndexOf returning -1 for an item that is not showing.
                selectingCarIndex = Mathf.Max(0, showingProductUIList.IndexOf(productUI));
                if (productUI.IsLock) {
                    confirmInfoUI.ToggleUI(true);
                    confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.Lock);
                    curCarPaintListUI.SwitchEmpty(false);
                    curCarInfoUI.SwitchEmpty(false);

                    // Locked cars show no model and no paint or info panels.
                    ISingleton<AppCarMgr>.Inst.HideCar();
                } else {
                    if (productUI.IsOwning) {
                        confirmInfoUI.ToggleUI(true);
                        confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.Own);
                        curCarPaintListUI.SwitchEmpty(false);
                        curCarInfoUI.SwitchEmpty(true);
                    } else {
                        confirmInfoUI.ToggleUI(true);
                        confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);
                        // The current selectingPaintId is passed along, and later paint changes
                        // update it through SetBuyItemPaint.
                        confirmInfoUI.SetBuyInfo(productUI.ProductID, productUI.ItemID, ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(productUI.ItemID), ItemType.Car, productUI.Data, string.Empty, selectingPaintId, StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty, string.Empty);
                        curCarPaintListUI.SwitchEmpty(true);
                        curCarInfoUI.SwitchEmpty(true);
                        curCarPaintListUI.RefreshUI(productUI.ItemID);

                        selectingCarUI = productUI;
                    }

                    CarInfo info = carInfoConfig.GetInfo(productUI.ItemID);
                    curCarInfoUI.RefreshUI(info);

                    // The car model is shown only when the store asset bundle is present.
                    if (ValriZoFlow.Inst.IsStoreBundleExist()) {
                        ISingleton<AppCarMgr>.Inst.ShowCar(ISingleton<AppCarMgr>.Inst.GetCarIndex(productUI.ItemID));
                    }
                }

                // An automatic first selection does not count as viewing. A user selection clears
                // the unlock-new badge, or else the hint badge, and queues the ProductID for the
                // view log.
                if (!isFirstSelect) {
                    if (productUI.UnlockNew) {
                        productUI.SetLock(productUI.IsLock, false, true);
                        viewUnlockNewList.Add(productUI.ProductID);
                    } else if (productUI.IsHint) {
                        productUI.SetTip(false, productUI.IsNew, productUI.IsHot);
                        viewHintList.Add(productUI.ProductID);
                    }
                }
            }
        }

        private void onGetCarProductsListResponse(bool isSuccess, List<ProductProfile> products) {
            // The handler unsubscribes itself, so each request is answered once.
            storeSystem.OnGetCarListResponse -= onGetCarProductsListResponse;
            if (isSuccess) {
                curProductsData = products;
                saleCarsDataTimer.ShouldRefresh = false;
                checkUIData();
            } else {
                // On failure, a confirm popup returns to the previous UI.
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)Resource_LocalText.Rtext_CmdSendError).ToString()),
                    () => {
                        ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
                    }
                );
            }
        }

        private void clearUI() {
            // All pooled items go back to the pool, and the lists that index them are cleared
            // together.
            carProductPool.DespawnAll();
            curProductUIList.Clear();
            curProductUIActionList.Clear();
            showingProductUIList.Clear();

            curCarPaintListUI.ClearUI();

            selectingCarUI = null;
            selectingPaintId = "";

            selectionEffectUI.gameObject.SetActive(false);
        }

        private void updateUI() {
            curDisplayCarsData = new List<string>();
            TextAsset cardefaultProfileTxt = AssetLoader.Load<TextAsset>("DataConfig", "CarProfile", ".txt");
            // Default car profiles are loaded from the CarProfile text asset on every rebuild, so
            // paint edits from an earlier build are discarded.
            curCarProfileDic = Serializer.Deserialize<Dictionary<string, CarProfileOrigin>>(cardefaultProfileTxt.text,null);
            for (int i = 0; i < curProductsData.Count; i++) {
                for (int j = 0; j < curProductsData[i].Items.Length; j++) {
                    CarInfo cInfo = carInfoConfig.GetInfo(curProductsData[i].Items[j].ItemID);
                    if (cInfo != null) {
                        string cidTemp = "Default_" + cInfo.Id;
                        // A product item is shown only when its CarInfo exists and a "Default_"
                        // profile entry exists for that car.
                        if (curCarProfileDic.ContainsKey(cidTemp)) {
                            // The showroom profile takes the first selling paint, so each listed
                            // car product needs at least one selling paint.
                            curCarProfileDic[cidTemp].OutfitCurrent.Paint = curProductsData[i].SellingPaints[0];

                            string itemID = cInfo.Id;

                            CarItemUI product = carProductPool.Spawn(carProductRoot).GetComponent<CarItemUI>();
                            product.transform.localScale = new Vector3(1f, 1f, 1f);
                            product.SwitchEmpty(false);
                            product.RefreshUI(curProductsData[i], itemID);

                            // Each handler captures its own product. Turning it on moves the
                            // selection effect, selects the car and sets the selected background.
                            // Turning it off restores the normal background.
                            UnityAction<bool> action = (isOn) => {
                                if (isOn) {
                                    selectionEffectUI.SetParent(product.transform);
                                    selectionEffectUI.localPosition = Vector3.zero;
                                    selectionEffectUI.localScale = Vector3.one;
                                    selectionEffectUI.gameObject.SetActive(true);
                                    selectCar(product);
                                    product.BoxBG.sprite = product.SelectBGSources;
                                } else {
                                    product.BoxBG.sprite = product.NormalBGSources;
                                }
                            };
                            product.Toggle.onValueChanged.AddListener(action);
                            product.Toggle.group = carProductsToggleGroup;

                            // All three lists are appended together, which keeps their indices
                            // aligned.
                            curProductUIList.Add(product);
                            curProductUIActionList.Add(action);
                            curDisplayCarsData.Add(cidTemp);
                            curCarPaintListUI.SetData(cInfo.Id, curProductsData[i].SellingPaints);
                        }
                    }
                }
            }
        }

        private void updateListItem() {
            for (int i = 0; i < showingProductUIList.Count; i++) {
                CarItemUI product = showingProductUIList[i].gameObject.GetComponent<CarItemUI>();
                product.RefreshUI();
            }
        }

        private void onAfterBuyAction(bool success, string errorCode) {
            // "already own" is treated like a success: the selected item becomes owned and the
            // confirm panel shows the owned state.
            if (success || errorCode.Contains("already own")) {
                selectingCarUI.SetOwn(false, true, false);
                confirmInfoUI.ToggleUI(true);
                confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.Own);
                curCarPaintListUI.SwitchEmpty(false);

                DataTimer carListTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
                carListTimer.ShouldRefresh = true;
                DataTimer garageCarsTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.RacingCars);
                garageCarsTimer.ShouldRefresh = true;
                DataTimer playerProfile = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
                playerProfile.ShouldRefresh = true;
                // The sale list is flagged too, so the next show refetches it along with the
                // player's inventory data.
                saleCarsDataTimer.ShouldRefresh = true; // 要跟著背包一起更新

                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)TextLocalMsg.Rtext_BuyItemSuccess).ToString()), null, null);
            } else {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)TextLocalMsg.Rtext_BuyItemFail).ToString()), null, null);
            }

            // On "already own" the lobby, if it is loaded, is asked to update, because its data
            // may be out of date.
            if (errorCode.Contains("already own")) {
                DataTimer playerProfile = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
                playerProfile.ShouldRefresh = true;

                GameObject luobyobj = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                if (luobyobj != null) {
                    LobbyUIHandler lubyUI = luobyobj.GetComponent<LobbyUIHandler>();
                    if (lubyUI != null) {
                        lubyUI.CheckToUpdateUI();
                    }
                }
            }
        }

        private void onSelectingPaintChanged(string selectingPaintID) {
            selectingPaintId = selectingPaintID;
            confirmInfoUI.SetBuyItemPaint(selectingPaintId);

            // The paint is applied one frame later, and only while a car model is shown
            // (CurCarIndex is not -1).
            StartCoroutine(setCarModelPaint(selectingPaintId));
        }

        private IEnumerator setCarModelPaint(string paintId) {
            yield return null;

            if (ISingleton<AppCarMgr>.Inst.CurCarIndex != -1) {
                ISingleton<AppCarMgr>.Inst.SetPart(ItemType.Paint, paintId);
            }
        }

        private void checkViewLogReply() {
            if (storeSystem != null) {
                // The hint list is sent with a response handler; the unlock list is sent without
                // one.
                if (viewHintList.Count > 0) {
                    storeSystem.OnSetViewLogReplyResponse += onSetViewLogReplyResponse;
                    storeSystem.SendSetViewLogReply(ViewType.Hint, viewHintList);
                }

                if (viewUnlockNewList.Count > 0) {
                    storeSystem.SendSetViewLogReply(ViewType.Unlock, viewUnlockNewList);
                }
            }
        }

        private void onSetViewLogReplyResponse(bool success) {
            storeSystem.OnSetViewLogReplyResponse -= onSetViewLogReplyResponse;
            // Both lists are cleared only when the server confirms the hint reply.
            if (success) {
                viewHintList.Clear();
                viewUnlockNewList.Clear();
            }
        }
    }
}
