/*
 * Runs the store's main menu screen: three category buttons (car, appearance, parts) and a 3D
 * download button. Awake creates one StoreSystem for each prefetch, and Start hooks the window's
 * show and hide events. Before each show, it initializes IAP and opens the lobby top bar. It asks
 * for store info unless info was already loaded since the last hide, sets the buttons from the
 * cached StoreInfo, and prefetches the car, paint and headlight lists when their data timers ask
 * for a refresh. Click listeners are added after show and removed before hide, and each response
 * handler unsubscribes itself before doing any work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ValriZo;

namespace VeldaNo
{
    /// <summary>
    /// 商城
    /// </summary>
    public class StoreUIHandler : MonoBehaviour
    {
        /// <summary>
        /// The show and hide events of this window drive the whole lifecycle below.
        /// </summary>
        [SerializeField]
        WindowHandler window;

        [SerializeField]
        PageTitleUI PageTitleUI;

        [SerializeField]
        StoreButton buyCarBtn;
        [SerializeField]
        StoreButton buyCarOutwardBtn;
        [SerializeField]
        StoreButton buyCarOutfitBtn;
        [SerializeField]
        StoreButton downloadBtn;
        /// <summary>
        /// Hidden in Start when the store bundle already exists. This is checked only once, not on
        /// each show.
        /// </summary>
        [SerializeField]
        GameObject downloadBtnObj;

        /// <summary>
        /// Kept as fields so onHideBefore can remove the same delegate instances that onAfterShow
        /// added. A fresh lambda would not match and would never be removed.
        /// </summary>
        UnityAction onBuyCar;
        UnityAction onBuyCarOutward;
        UnityAction onBuyCarOutfit;
        UnityAction ondownload;

        /// <summary>
        /// Paint and headlight both subscribe to OnGetListResponse. Keeping them on separate
        /// instances ties each handler to its own request.
        /// </summary>
        StoreSystem carStoreSystem;
        StoreSystem paintStoreSystem;
        StoreSystem headLightStoreSystem;
        DataTimer bannerDataTimer;

        // 紀錄是否已有載入商城狀態
        bool isLastStoreInfo;
        /// <summary>
        /// Looked up once in init from the Lobby UI entity. It stays null if that entity is not
        /// found at that time.
        /// </summary>
        LobbyUIHandler lobbyUIHandler;

        /// <summary>
        /// Serializable so the Inspector can assign the button. IsStoreOpen is recomputed by
        /// setStoreBtnStatus and read by the click handlers.
        /// </summary>
        [Serializable]
        class StoreButton
        {
            public ButtonRemind ButtonRemind;
            public bool IsStoreOpen;
        }

        List<int> waitingIdList = new List<int>();

        /// <summary>
        /// Created in Awake so all three systems exist before Start, any show event, or OnDestroy
        /// uses them.
        /// </summary>
        void Awake()
        {
            carStoreSystem = new StoreSystem();
            paintStoreSystem = new StoreSystem();
            headLightStoreSystem = new StoreSystem();
        }

        /// <summary>
        /// The back button listener is added once for the object's lifetime and returns to the
        /// previous UI.
        /// </summary>
        void Start()
        {
            init();

            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;

            PageTitleUI.BackBtn.onClick.AddListener(() => ISingletonMono<ArkUIMgr>.Inst.BackPreUI(false, null));

            downloadBtnObj.SetActive(!ValriZoFlow.Inst.IsStoreBundleExist());
        }

        /// <summary>
        /// Clears each system's callbacks before dropping it, so no handler pending on this object
        /// stays registered.
        /// </summary>
        void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;

            carStoreSystem.ClearAllCallback();
            carStoreSystem = null;
            paintStoreSystem.ClearAllCallback();
            paintStoreSystem = null;
            headLightStoreSystem.ClearAllCallback();
            headLightStoreSystem = null;
        }

        /// <summary>
        /// Each category handler opens its store with StoreNew as the back target when IsStoreOpen
        /// is true. Otherwise it shows a button-less ComingSoonTitle message.
        /// </summary>
        void init()
        {
            onBuyCar = () => { ShowBuyCarPage(); };
            onBuyCarOutward = () =>
            {
                if (buyCarOutwardBtn.IsStoreOpen)
                {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarOutwardStoreNew, UI.StoreNew, true);
                }
                else
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg
                        , ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgIndex.ComingSoonTitle).ToString()));

                }
            };
            onBuyCarOutfit = () =>
            {
                if (buyCarOutfitBtn.IsStoreOpen)
                {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarOutfitStoreNew, UI.StoreNew, true);
                }
                else
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg
                        , ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgIndex.ComingSoonTitle).ToString()));

                }
            };
            ondownload = () => { ISingletonMono<LoadingUIHandler>.Inst.ShowDownload3DMsg(); };

            // 獲取LobbyUIHandler
            if (lobbyUIHandler == null)
            {
                var lobbyUIObj = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                if (lobbyUIObj != null)
                {
                    lobbyUIHandler = lobbyUIObj.GetComponent<LobbyUIHandler>();
                }
            }
        }

        /// <summary>
        /// Order matters: the top bar and IAP are set up before checkUIData sends requests and
        /// updates the buttons.
        /// </summary>
        void onShowBefore()
        {
            // 初始化
            ISingletonMonoDynamic<IAPMgr>.Inst.Init();

            bannerDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.BannerByStore);

            lobbyUIHandler.OpenTopBar(true);
            checkUIData();
        }

        /// <summary>
        /// Listeners are added on every show and removed on every hide, so repeated shows do not
        /// stack duplicate handlers.
        /// </summary>
        void onAfterShow()
        {
            buyCarBtn.ButtonRemind.Button.onClick.AddListener(onBuyCar);
            buyCarOutwardBtn.ButtonRemind.Button.onClick.AddListener(onBuyCarOutward);
            buyCarOutfitBtn.ButtonRemind.Button.onClick.AddListener(onBuyCarOutfit);
            downloadBtn.ButtonRemind.Button.onClick.AddListener(ondownload);
        }

        void ShowBuyCarPage()
        {
            if (buyCarBtn.IsStoreOpen)
            {
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarStoreNew, UI.StoreNew, true);
            }
            else
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg
                    , ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgIndex.ComingSoonTitle).ToString()));

            }
        }

        /// <summary>
        /// Clearing isLastStoreInfo makes the next show request store info again.
        /// </summary>
        void onHideBefore()
        {
            buyCarBtn.ButtonRemind.Button.onClick.RemoveListener(onBuyCar);
            buyCarOutwardBtn.ButtonRemind.Button.onClick.RemoveListener(onBuyCarOutward);
            buyCarOutfitBtn.ButtonRemind.Button.onClick.RemoveListener(onBuyCarOutfit);
            downloadBtn.ButtonRemind.Button.onClick.RemoveListener(ondownload);

            isLastStoreInfo = false;
            lobbyUIHandler.OpenTopBar(false);
        }

        /// <summary>
        /// 檢查當次UI更新時機
        /// </summary>
        void checkUIData()
        {
            // Subscribes before sending, so even an immediate response reaches onGetInfoResponse.
            if (!isLastStoreInfo)
            {
                carStoreSystem.OnGetInfoResponse += onGetInfoResponse;
                carStoreSystem.SendGetInfo();
            }

            // Runs on cached StoreInfo right away, so buttons reflect the previous info until a
            // new response arrives; a successful info response calls this again.
            updateStoreStatus();

            PreGetData();
        }

        /// <summary>
        /// 預取資料用
        /// </summary>
        void PreGetData()
        {
            // Each list is fetched only while its timer's ShouldRefresh is true. A successful
            // response sets it false, so later shows skip the fetch, while a failure leaves it
            // true so the next show retries.
            DataTimer productCarTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleCars);

            if (productCarTimer.ShouldRefresh)
            {
                carStoreSystem.OnGetCarListResponse += onPreGetCarProductsListResponse; // 汽車商品
                carStoreSystem.SendGetCarList(ISingletonMonoDynamic<GameManager>.Inst.GetCashType());
            }

            // The timer key is built by name: "Sale" + ItemType.Paint gives "SalePaint", which is
            // parsed into the Data enum. Enum.Parse throws if Data has no member with that name.
            DataTimer paintTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + ItemType.Paint));

            if (paintTimer.ShouldRefresh)
            {
                paintStoreSystem.OnGetListResponse += onPreGetPaintPResponse;  //烤漆商品
                // Requested for the car currently selected in the store, using the player's cash
                // type.
                paintStoreSystem.SendGetList(ItemType.Paint, ISingletonMonoDynamic<GameManager>.Inst.GetCashType(), ISingleton<DataMgr>.Inst.GetStoreSelectingCar());
            }

            DataTimer headLightTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + ItemType.HeadLight));

            if (headLightTimer.ShouldRefresh)
            {
                headLightStoreSystem.OnGetListResponse += onPreGetHeadLightResponse;  //頭燈商品
                headLightStoreSystem.SendGetList(ItemType.HeadLight, ISingletonMonoDynamic<GameManager>.Inst.GetCashType(), ISingleton<DataMgr>.Inst.GetStoreSelectingCar());
            }
        }

        /// <summary>
        /// A one-shot handler. Success marks info as loaded and refreshes the buttons, while
        /// failure only logs and leaves the flag false, so the next show asks again.
        /// </summary>
        void onGetInfoResponse(bool success)
        {
            carStoreSystem.OnGetInfoResponse -= onGetInfoResponse;

            if (success)
            {
                isLastStoreInfo = true;
                updateStoreStatus();
            }
            else
            {
                Debug.Log("請求商城資訊失敗");
            }
        }

        //預取資料

        public void onPreGetPaintPResponse(bool isSuccess, List<ProductProfile> data)
        {
            // The car used as the storage key is read again when the response arrives, not taken
            // from the request.
            paintStoreSystem.OnGetListResponse -= onPreGetPaintPResponse;

            if (isSuccess)
            {
                ItemType paintType = ItemType.Paint;

                ISingleton<DataMgr>.Inst.SalingCarOutfitProductsSetData(ISingleton<DataMgr>.Inst.GetStoreSelectingCar(), paintType, data);
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + paintType)).ShouldRefresh = false;
            }

        }

        public void onPreGetHeadLightResponse(bool isSuccess, List<ProductProfile> data)
        {
            headLightStoreSystem.OnGetListResponse -= onPreGetHeadLightResponse;

            if (isSuccess)
            {
                ItemType headLightType = ItemType.HeadLight;

                ISingleton<DataMgr>.Inst.SalingCarOutfitProductsSetData(ISingleton<DataMgr>.Inst.GetStoreSelectingCar(), headLightType, data);
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + headLightType)).ShouldRefresh = false;
            }
        }

        void clearUI()
        {
            buyCarBtn.ButtonRemind.RemindUI.HideRemind();
            buyCarOutwardBtn.ButtonRemind.RemindUI.HideRemind();
            buyCarOutfitBtn.ButtonRemind.RemindUI.HideRemind();
        }

        /// <summary>
        /// 設定商城Btn狀態
        /// </summary>
        void updateStoreStatus()
        {
            // With no StoreInfo, the buttons keep their previous IsStoreOpen and reminder state.
            if (ISingleton<DataMgr>.Inst.StoreInfo != null)
            {
                var productTypeList = ISingleton<DataMgr>.Inst.StoreInfo;

                //開啟購買汽車按鈕
                setStoreBtnStatus(buyCarBtn, new[] { ItemType.Car }, false);

                //開啟汽車外觀按鈕
                setStoreBtnStatus(buyCarOutwardBtn, new[] { ItemType.Paint, ItemType.Pattern, ItemType.Sticker, ItemType.Windshield }, true);

                //開啟汽車零件按鈕
                setStoreBtnStatus(buyCarOutfitBtn, new[] { ItemType.HeadLight, ItemType.TailLight, ItemType.Wheel, ItemType.Wing
                        , ItemType.LEDPattern, ItemType.LEDColor, ItemType.LicensePlate, ItemType.Speedometer, ItemType.Tachometer,ItemType.TachometerStyle }, true);
            }
        }

        /// <summary>
        /// 設定商城Btn狀態
        /// </summary>
        void setStoreBtnStatus(StoreButton btn, ItemType[] itemTypes, bool isAboutCar)
        {
            // 判斷是否上架
            btn.IsStoreOpen = checkIsStoreOpen(itemTypes);

            // The reminder shows only when the category is open and has a hint. A closed category
            // always hides it.
            if (btn.IsStoreOpen)
            {
                // 判斷是否提示
                if (checkIsStoreHint(isAboutCar, itemTypes))
                {
                    btn.ButtonRemind.RemindUI.ShowRemind();
                }
                else
                {
                    btn.ButtonRemind.RemindUI.HideRemind();
                }
            }
            else
            {
                btn.ButtonRemind.RemindUI.HideRemind();
            }
        }

        /// <summary>
        /// Returns true as soon as any type has a count above zero in TotalStoreItemCount. A
        /// missing key counts as closed, and an empty array returns false. For example, appearance
        /// with {Paint:0, Sticker:3}: Paint is false, Pattern is missing so false, Sticker is true,
        /// so the loop stops and the button is open.
        /// </summary>
        bool checkIsStoreOpen(params ItemType[] types)
        {
            bool result = false;

            for (int i = 0; i < types.Length; i++)
            {
                result = !ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount.ContainsKey(types[i])
                    ? false
                    : ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount[types[i]] > 0;

                // 只要其中有一個有上架即可
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 是否有要顯示提示
        /// </summary>
        /// <param name="isAboutCar">判斷類別是否是跟車有關的</param>
        /// <param name="types">判斷類型</param>
        /// <returns></returns>
        bool checkIsStoreHint(bool isAboutCar, params ItemType[] types)
        {
            // Returns false for an empty type array.
            bool result = false;

            // 與車輛相關
            if (isAboutCar)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    for (int j = 0; j < ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList.Count; j++)
                    {
                        result = ISingleton<DataMgr>.Inst.StoreInfo.GetHitDisplayIsOwnerItem(types[i], ISingleton<DataMgr>.Inst.StoreInfo.CarSelectList[j].CarName);
                    }

                    // 只要其中有一個有上架即可
                    if (result)
                    {
                        break;
                    }
                }
            }
            else
            {
                // True at the first type whose GetHitDisplayIsItem is true. Later types are not
                // checked.
                for (int i = 0; i < types.Length; i++)
                {
                    result = ISingleton<DataMgr>.Inst.StoreInfo.GetHitDisplayIsItem(types[i]);
                    // 只要其中有一個有上架即可
                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 預取資料
        /// </summary>
        void onPreGetCarProductsListResponse(bool isSuccess, List<ProductProfile> products)
        {
            // A one-shot handler, like the other prefetch responses.
            carStoreSystem.OnGetCarListResponse -= onPreGetCarProductsListResponse;

            if (isSuccess)
            {
                // Replaces the whole cached car product list, then clears the SaleCars refresh
                // flag so later shows skip the fetch.
                ISingleton<DataMgr>.Inst.StoreCarProductList = products;
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleCars).ShouldRefresh = false;
            }
        }
    }
}
