/*
 * Controls the exchange mall entry screen, with one button for vehicle-related exchanges and one
 * for item exchanges. Before the window shows, it opens the lobby top bar, requests fresh store
 * info when the cached copy is not known to be current, and refreshes the buttons from the cached
 * info right away. On a successful reply it refreshes them again. A button counts as open when any
 * of its item types has stock, and its reminder badge shows only when the button is open and a
 * hint applies. Clicks open the matching exchange store, or show a notice when it is closed. Paint
 * and clothing lists are preloaded when their sale timers ask for a refresh.
 */
using ValriZo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// 交換商城入口UIHandler
    /// </summary>
    public class ExchangeEntryUIHandler : MonoBehaviour
    {
        [SerializeField]
        private StoreButton CarBtn;
        [SerializeField]
        private StoreButton ProductBtn;

        private UnityEngine.Events.UnityAction onCar;
        private UnityEngine.Events.UnityAction onProduct;

        /// <summary>
        /// Separate StoreSystem instances let the info request and the two list preloads each hold
        /// their own response subscription.
        /// </summary>
        StoreSystem storeSystem;
        StoreSystem clothingStoreSystem;
        StoreSystem paintStoreSystem;
        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        List<int> waitingIdList = new List<int>();
        DataTimer bannerDataTimer;
        LobbyUIHandler lobbyUIHandler;

        /// <summary>
        /// Set only after a successful info reply and cleared on hide, so each new showing sends a
        /// fresh request unless a reply already arrived during this showing.
        /// </summary>
        bool isLastStoreInfo = false; // 商城資訊是否為最新

        private void Awake()
        {
            storeSystem = new StoreSystem();
            clothingStoreSystem = new StoreSystem();
            paintStoreSystem = new StoreSystem();
        }

        void Start()
        {
            init();
            // Event handlers are attached here and detached in OnDestroy, so they live as long as
            // the component.
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
            PageTitleUI.BackBtn.onClick.AddListener(() =>
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI(false, null);
            });
        }

        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;
            // Clears any pending response callbacks, such as a preload that had not returned yet,
            // before dropping each system.
            storeSystem.ClearAllCallback();
            storeSystem = null;
            clothingStoreSystem.ClearAllCallback();
            clothingStoreSystem = null;
            paintStoreSystem.ClearAllCallback();
            paintStoreSystem = null;
        }

        [SerializeField]
        ValriZo.WindowHandler window;
        [SerializeField]
        PageTitleUI PageTitleUI;

        private void init()
        {
            onCar = () =>
            {
                // The vehicle store opens only when exchange cars are listed and the button was
                // marked open by updateStoreStatus; otherwise local message 37 is shown.
                if (ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList != null && ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList.Count > 0 && CarBtn.IsStoreOpen)
                {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.ExchangeStore, UI.ExchangeEntry, true);
                }
                else
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg,
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(37.ToString()), null, null, 0f);
                }
            };
            onProduct = () =>
            {
                // Item exchanges depend only on the button's open flag, with no car-list check.
                if (ProductBtn.IsStoreOpen)
                {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.ExchangeStoreProduct, UI.ExchangeEntry, true);
                }
                else
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg,
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(37.ToString()), null, null, 0f);
                }
            };

            // Cached once; lobbyUIHandler is used without a null check in onShowBefore and
            // onHideBefore, so the lobby UI entity must already exist when this component starts.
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
            ISingletonMonoDynamic<IAPMgr>.Inst.Init();
            bannerDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.BannerByStore);
            // The top bar opened here is closed again in onHideBefore.
            lobbyUIHandler.OpenTopBar(true, true);
            // Runs after IAPMgr is initialised and the top bar is opened, so store data requests
            // start once the screen is set up.
            checkUIData();

        }

        private void onAfterShow()
        {
            // Listeners are added after the show and removed before the hide, so each showing
            // holds exactly one pair.
            CarBtn.ButtonRemind.Button.onClick.AddListener(onCar);
            ProductBtn.ButtonRemind.Button.onClick.AddListener(onProduct);
        }

        private void onHideBefore()
        {
            CarBtn.ButtonRemind.Button.onClick.RemoveListener(onCar);
            ProductBtn.ButtonRemind.Button.onClick.RemoveListener(onProduct);
            // Forces the next showing to ask the server for store info again.
            isLastStoreInfo = false;

            lobbyUIHandler.OpenTopBar(false, false);
        }

        /// <summary>
        /// 確認商城資訊是否為最新
        /// </summary>
        private void checkUIData()
        {
            // The subscription is added right before the request, and onGetInfoResponse removes
            // it, so each request gets one callback.
            if (!isLastStoreInfo)
            {
                storeSystem.OnGetInfoResponse += onGetInfoResponse;
                storeSystem.SendGetInfo();
            }

            // Refreshes the buttons at once from whatever StoreInfo is cached, so they are not
            // blank while the request is in flight.
            updateStoreStatus();
            PreLoadData();
        }


        private void onGetInfoResponse(bool success)
        {
            // Unsubscribes first, so a failed reply also ends this one-shot subscription; the
            // buttons then keep the state set from the cached data.
            storeSystem.OnGetInfoResponse -= onGetInfoResponse;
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

        private void clearUI()
        {
            CarBtn.ButtonRemind.RemindUI.HideRemind();
            ProductBtn.ButtonRemind.RemindUI.HideRemind();
        }

        /// <summary>
        /// 更新交換入口按鈕商店狀態
        /// </summary>
        private void updateStoreStatus()
        {
            // With no StoreInfo yet, the buttons keep whatever open state and badge they had.
            if (ISingleton<DataMgr>.Inst.StoreInfo != null)
            {
                StoreInfo storeInfo = ISingleton<DataMgr>.Inst.StoreInfo;

                // 更新交換商城-載具-商店狀態

                ItemType[] interChangeType = new ItemType[] { ItemType.Exchange_Paint ,ItemType.Exchange_Decal, ItemType.Exchange_Sticker,
                ItemType.Exchange_Glass, ItemType.Exchange_HeadLight, ItemType.Exchange_TailLight, ItemType.Exchange_Wheel, ItemType.Exchange_Wing, ItemType.Exchange_LEDPattern, ItemType.Exchange_LEDColor, ItemType.Exchange_LicensePlate, ItemType.Exchange_Speedometer, ItemType.Exchange_Tachometer, ItemType.Exchange_TachometerStyle};
                // The car list covers paint, decals, lights, wheels, LEDs, plates and gauges; the
                // true flag makes hint checks run per exchange car.
                setStoreBtnStatus(CarBtn, interChangeType, true);

                // 更新交換商城-物品-商店狀態
                interChangeType = new ItemType[] { ItemType.Exchange_Clothing, ItemType.Exchange_CDAlbum, ItemType.Exchange_PhotoFrame, ItemType.Exchange_VictoryPerformance, ItemType.Exchange_SecretarySkin };
                // Item exchanges use type-level hints, so isAboutCar is false.
                setStoreBtnStatus(ProductBtn, interChangeType, false);
            }
        }

        private void setStoreBtnStatus(StoreButton btn, ItemType[] itemTypes, bool isAboutCar)
        {
            // The stored flag is read later by onCar and onProduct to decide whether a click opens
            // the store.
            btn.IsStoreOpen = checkIsStoreOpen(itemTypes);
            if (btn.IsStoreOpen)
            {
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
        /// Returns true at the first type with a TotalStoreItemCount above zero; a type with no
        /// entry counts as closed, and an empty array gives false.
        /// </summary>
        private bool checkIsStoreOpen(params ItemType[] types)
        {
            bool isOpen = false;

            for (int i = 0; i < types.Length; i++)
            {
                // Each pass overwrites isOpen, so the break is what keeps the first true result.
                isOpen = ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount.ContainsKey(types[i]) && ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount[types[i]] > 0;
                if (isOpen) break;
            }
            return isOpen;
        }

        private bool checkIsStoreHint(bool isAboutCar, params ItemType[] types)
        {
            bool hint = false;
            if (isAboutCar)
            {
                // Checks every type against every exchange car, for example 14 types times 3 cars
                // gives up to 42 lookups, and stops at the first hint.
                for (int i = 0; i < types.Length; i++)
                {
                    for (int j = 0; j < ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList.Count; j++)
                    {
                        bool result = false;
                        // A logged tab hint for this type and car name takes precedence; without a
                        // log, the owner-item check decides.
                        if (ISingleton<TabHintHandler>.Inst.GetTabHitLog(types[i], ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList[j].CarName, out result))
                        {
                            hint = result;
                        }
                        else
                        {
                            hint = ISingleton<DataMgr>.Inst.StoreInfo.GetHitDisplayIsOwnerItem(types[i], ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList[j].CarName);
                        }
                        // Both breaks are needed: the inner one leaves the car loop and the outer
                        // one stops the type loop, or a later false would overwrite the true.
                        if (hint) break;
                    }
                    if (hint) break;
                }
            }
            else
            {
                for (int i = 0; i < types.Length; i++)
                {
                    bool result = false;
                    // Item hints are logged under the type's own name, such as
                    // "Exchange_Clothing", in place of a car name.
                    if (ISingleton<TabHintHandler>.Inst.GetTabHitLog(types[i], types[i].ToString(), out result))
                    {
                        hint = result;
                        if (hint) break;
                    }
                    else
                    {
                        // With no logged hint, StoreInfo decides whether this type should display
                        // a hint.
                        hint = ISingleton<DataMgr>.Inst.StoreInfo.GetHitDisplayIsItem(types[i]);
                        if (hint) break;
                    }
                }
            }
            return hint;
        }

        private void PreLoadData()
        {
            //預加載交換商城-噴漆
            if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + ItemType.Exchange_Paint)).ShouldRefresh)
            {
                // The timer is found by enum name: "Sale" plus Exchange_Paint gives
                // "SaleExchange_Paint", which is parsed to a Data value.
                paintStoreSystem.OnGetListResponse += onPreGetPaintResponse;
                // The paint list is requested for the currently selected exchange car only.
                paintStoreSystem.SendGetList(ItemType.Exchange_Paint, ISingletonMonoDynamic<GameManager>.Inst.GetCashType(), new string[] { ISingleton<DataMgr>.Inst.GetExchangeStoreSelectingCar() });
            }

            //預加載交換商城-服飾
            if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + ItemType.Exchange_Clothing)).ShouldRefresh)
            {
                // Clothing is fetched without a car filter, since it is not tied to a vehicle.
                clothingStoreSystem.OnGetListResponse += onPreGetClothingListResponse;
                clothingStoreSystem.SendGetList(ItemType.Exchange_Clothing, ISingletonMonoDynamic<GameManager>.Inst.GetCashType());
            }
        }

        public void onPreGetPaintResponse(bool isSuccess, List<ProductProfile> data)
        {
            // Unsubscribes on every reply, so each preload handles exactly one response.
            paintStoreSystem.OnGetListResponse -= onPreGetPaintResponse;
            if (isSuccess)
            {
                ItemType productCategory = ItemType.Exchange_Paint;
                // Stores the list under the car selected at reply time.
                ISingleton<DataMgr>.Inst.SalingCarOutfitProductsSetData(ISingleton<DataMgr>.Inst.GetExchangeStoreSelectingCar(), productCategory, data);
                // The flag is cleared only on success, so a failed preload is retried on the next
                // showing.
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + productCategory)).ShouldRefresh = false;
            }
        }

        public void onPreGetClothingListResponse(bool isSuccess, List<ProductProfile> data)
        {
            clothingStoreSystem.OnGetListResponse -= onPreGetClothingListResponse;
            if (isSuccess)
            {
                ItemType productCategory = ItemType.Exchange_Clothing;
                // Clothing data is keyed by the category name "Exchange_Clothing" rather than by a
                // car.
                ISingleton<DataMgr>.Inst.SalingCarOutfitProductsSetData(productCategory.ToString(), productCategory, data);
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + productCategory)).ShouldRefresh = false;
            }
        }

        /// <summary>
        /// Serializable so both fields can be set in the Inspector as a nested group.
        /// </summary>
        [System.Serializable]
        class StoreButton
        {
            public ButtonRemind ButtonRemind; //商店按鈕

            /// <summary>
            /// Written by setStoreBtnStatus and read by the click handlers; it stays false until
            /// the first status update.
            /// </summary>
            public bool IsStoreOpen;
        }
    }
}
