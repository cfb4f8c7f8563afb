/*
 * Runs a store screen with one toggle per item type, each showing its matching product panel, and
 * hooks into a window's show and hide events. Before showing, it wires toggle listeners, hides
 * types with no stock entry and selects either a shortcut's target type or the first visible type;
 * after showing, it adds tween and sound listeners, refreshes red-dot hints and fetches product
 * lists one type at a time. Hiding turns every toggle off, which closes the open panel, and then
 * removes the listeners. The close button either goes back to the previous screen or switches back
 * through the store shortcut.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace VeldaNo
{
    /// <summary>
    /// Screen-ratio correction runs once in Awake; everything else follows the window's show and
    /// hide events subscribed there.
    /// </summary>
    public class SpecialStoreUIHandler : MonoBehaviour
    {
        //Handler
        [SerializeField]
        private ValriZo.WindowHandler window;
        [SerializeField]
        private Button closeBtn;

        /// <summary>
        /// Set only when the store opened through a shortcut that asked to return; it decides which
        /// way the close button leaves.
        /// </summary>
        private bool IsSwtichUi = false;
        private UnityEngine.Events.UnityAction onCloseAction;

        [SerializeField]
        private UnityEngine.UI.ScrollRect productTypeScroll;
        [SerializeField]
        private Transform productTypeScrollTrans;

        [SerializeField]
        private ToggleGroup toggleGroup;
        /// <summary>
        /// The arrays and lists below are parallel: index i of Panel, TweenPlayToggleGroup,
        /// SoundPlayToggleGroup and onAllItemToggleActions all belong to allItemToggles[i], so
        /// their lengths must match.
        /// </summary>
        [SerializeField]
        private ItemTypeToggle[] allItemToggles;
        [SerializeField]
        private List<ValriZo.ArkTweenPlayer> TweenPlayToggleGroup;
        [SerializeField]
        private List<ValriZo.SoundPlayer> SoundPlayToggleGroup;
        /// <summary>
        /// Kept as stored delegates so the exact same instances can be removed again in
        /// onHideBefore.
        /// </summary>
        private UnityEngine.Events.UnityAction<bool>[] onAllItemToggleActions;

        [SerializeField]
        private IBaseStoreUIHandler[] Panel;
        [SerializeField]
        private UnityEngine.UI.ScrollRect ProductScrollRect;     

        private LobbyUIHandler lobbyUIHandler;

        [SerializeField]
        private UnityEngine.UI.ContentSizeFitter ContentSizeFitter;

        //比例
        private float PreRatio = 0;
        /// <summary>
        /// Ratio here is height / width * 10, so a 9:16 portrait screen gives 17.78; IsHightAspect
        /// compares after rounding, i.e. against 18.
        /// </summary>
        private const float _standardRatio = 17.777779f; //16:9

        [SerializeField]
        private RectTransform ContentPanel;

        //核心
        protected StoreSystem storeSystem;

        /// <summary>
        /// Shared between PreGetProductList and its response handler: the type and timer of the
        /// request in flight.
        /// </summary>
        private ItemType preGetItemType;
        private DataTimer preDataTimer;

        #region 初始化
        private void Awake()
        {
            init();
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
            SetAccordingRatioModifyPanelSetting();

            storeSystem = new StoreSystem();
        }

        /// <summary>
        /// 16:9
        /// </summary>
        private void SetAccordingRatioModifyPanelSetting()
        {
            // Runs only from Awake; the layout is not re-checked if the screen changes later.
            float nowRatio = GetNowAspectRatio();

            if (PreRatio == nowRatio)
            {
                return;
            }
            else
            {
                CorrectAspectUI();
            }

            PreRatio = nowRatio;
        }

        /// <summary>
        /// (10-21:9)
        /// </summary>
        public void CorrectAspectUI()
        {
            // Both branches reset the content size to zero (the Vector4 converts to a Vector2);
            // they differ only in whether the fitter then sizes the content vertically to its
            // preferred height.
            if (IsHightAspect())
            {
                ContentSizeFitter.enabled = false;
                ContentPanel.sizeDelta = new Vector4(0, 0, 0, 0);
            }
            else
            {
                ContentSizeFitter.enabled = true;
                ContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                ContentPanel.sizeDelta = new Vector4(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// 高於16:9
        /// </summary>
        /// <returns></returns>
        public bool IsHightAspect()
        {
            bool isHightHeight = false;

            float nowRatio = GetNowAspectRatio();

            // Example: 1080x2340 gives 21.67, rounded 22 >= 18, so true; 1536x2048 gives 13.33,
            // rounded 13, so false and the fitter is used.
            if (Mathf.Round(nowRatio) >= Mathf.Round(_standardRatio))
            {
                isHightHeight = true;
            }
            else
            {
                isHightHeight = false;
            }

            return isHightHeight;
        }
        /// <summary>
        /// 取得Aspect 值
        /// </summary>
        /// <returns></returns>
        public float GetNowAspectRatio()
        {
            float Aspect = (float)Screen.height / (float)Screen.width * 10;

            return Aspect;
        }

        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;
        }

        private void init()
        {
            onCloseAction = () =>
            {
                BackUpPage();
            };

            onAllItemToggleActions = new UnityEngine.Events.UnityAction<bool>[allItemToggles.Length];
            for (int i = 0; i < onAllItemToggleActions.Length; i++)
            {
                // A copy per iteration so each lambda keeps its own index instead of the loop
                // variable's final value.
                int index = i;
                onAllItemToggleActions[index] = (isOn) =>
                {
                    // An active toggle is made non-clickable so the user cannot switch it off
                    // directly; it turns off only when another toggle in the group turns on.
                    allItemToggles[index].ToggleRemind.Toggle.interactable = !isOn;
                    SelectedSetItemUIHint();

                    if (isOn)
                    {
                        allItemToggles[index].ToggleRemind.RemindUI.HideRemind();
                        allItemToggles[index].Line.enabled = true;
                        Panel[index].gameObject.SetActive(true);

                        var gameObjectRect = Panel[index].gameObject.GetComponent<RectTransform>();
                        // The scroll view is pointed at the newly shown panel so scrolling drives
                        // that panel.
                        ProductScrollRect.content = gameObjectRect;

                        // The panel's show logic waits 0.25 s and then until the object is active.
                        StartCoroutine(CR_OpenItemList(Panel[index], 0.25f));
                    }

                    else
                    {
                        allItemToggles[index].Line.enabled = false;
                        // Runs for every toggle that goes off, including through SetAllTogglesOff,
                        // so the open panel is hidden on close too.
                        Panel[index].OnHideEnter();
                        Panel[index].gameObject.SetActive(false);
                    }
                };
            }

            if (lobbyUIHandler == null)
            {
                var lobby = ArkUIMgr.Inst.GetUIEntity(UI.Lobby);

                if (lobby != null)
                {
                    lobbyUIHandler = lobby.GetComponent<LobbyUIHandler>();
                }
            }         
        }

        /// <summary>
        /// 通過直接切換 or 開主介面 以及偶然最愛模式
        /// </summary>
        private void BackUpPage()
        {
            if (IsSwtichUi == false)
            {
                ArkUIMgr.Inst.BackPreUI();
            }
            else
            {
                // Tears down listeners by hand before handing control back to the store shortcut,
                // which is asked to return to its stored source and item.
                onHideBefore();
                GameManager.Inst.StoreShortcut.IsNeedBackFromSwitching = true;
                GameManager.Inst.StoreShortcut.Switch(GameManager.Inst.StoreShortcut.FromType, GameManager.Inst.StoreShortcut.ItemID, GameManager.Inst.StoreShortcut.ItemOwner);
                IsSwtichUi = false;
            }
        }

        private IEnumerator CR_OpenItemList(IBaseStoreUIHandler ibase, float time)
        {
            yield return new WaitForSeconds(time);

            while (!ibase.gameObject.activeSelf)
            {
                yield return null;
            }

            ibase.onShowEnter();
        }

        private void onShowBefore()
        {
            closeBtn.onClick.AddListener(onCloseAction);

            for(int i = 0; i < allItemToggles.Length; i++)
            {
                // Listeners are added before SetAllTogglesOff and setFirstOpenItemStore so those
                // calls run the panel logic above.
                allItemToggles[i].ToggleRemind.Toggle.group = toggleGroup;
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(onAllItemToggleActions[i]);
                // Each toggle's tween starts in its "from" state; only the selected one is moved
                // to "to" in setFirstOpenItemStore.
                TweenPlayToggleGroup[i].ResetViewToFrom();
            }

            toggleGroup.SetAllTogglesOff();
            lobbyUIHandler.OpenTopBar(true);

            // Must run before setFirstOpenItemStore, which only selects toggles whose object is
            // active.
            updateItemStoreStatus();

            setFirstOpenItemStore(GameManager.Inst.StoreShortcut.IsSwitching);
        }

        private void onAfterShow()
        {
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                // Added only after showing, so the selection made in onShowBefore plays no tween
                // or sound.
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(TweenPlayToggleGroup[i].Play);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(SoundPlayToggleGroup[i].Play);
            }

            SelectedSetItemUIHint();

            PreGetProductList();
        }

        private void onHideBefore()
        {
            closeBtn.onClick.RemoveListener(onCloseAction);

            // With the listeners still attached, this fires the off branch for the open panel and
            // also its tween and sound.
            toggleGroup.SetAllTogglesOff();

            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(onAllItemToggleActions[i]);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(TweenPlayToggleGroup[i].Play);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(SoundPlayToggleGroup[i].Play);
            }

            lobbyUIHandler.OpenTopBar(false);
        }

        private void PreGetProductList()
        {
            foreach (var itemTypeToggle in allItemToggles)
            {
                // Only types whose Line object is active in the hierarchy are fetched; the first
                // one whose timer needs a refresh gets one request, then the loop stops.
                if (itemTypeToggle.Line.gameObject.activeInHierarchy)
                {
                    preGetItemType = itemTypeToggle.ItemType;
                    // The timer key is the Data member named "Sale" plus the item type's name;
                    // Enum.Parse throws if no such member exists.
                    preDataTimer = DataTimerMgr.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), $"Sale{itemTypeToggle.ItemType}"));

                    if (preDataTimer.ShouldRefresh)
                    {
                        storeSystem.OnGetListResponse += onPreGetListResponse;
                        storeSystem.SendGetList(itemTypeToggle.ItemType, GameManager.Inst.GetCashType());
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 預先取得商品道具API回應事件 (Virtual可繼承)
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="data"></param>
        public virtual void onPreGetListResponse(bool isSuccess, List<ProductProfile> data)
        {
            // Unsubscribed first so each request is handled once.
            storeSystem.OnGetListResponse -= onPreGetListResponse;

            if (isSuccess)
            {
                if (data != null)
                {
                    string key = preGetItemType.ToString();
                    DataMgr.Inst.SalingCarOutfitProductsSetData(key, preGetItemType, data);
                }

                // Clearing the flag makes the next PreGetProductList call skip this type and
                // request the next stale one, chaining one request at a time.
                preDataTimer.ShouldRefresh = false;

                PreGetProductList();
            }
            else
            {
                // On failure the chain stops and the timer keeps ShouldRefresh, so the next show
                // retries it.
                Debug.LogWarning($"取得 : {preGetItemType} 列表失敗");
            }
        }

        private void setFirstOpenItemStore(bool shouldSwitchToTargetItemType)
        {
            if(shouldSwitchToTargetItemType == true)
            {
                // The return-on-close flag comes from the shortcut and is read here on every open.
                if(GameManager.Inst.StoreShortcut.IsNeedBackFromSwitching == true)
                {
                    IsSwtichUi = true;
                }
                else
                {
                    IsSwtichUi = false;
                }

                var result = allItemToggles.Where(w => w.ItemType == GameManager.Inst.StoreShortcut.TargetType).FirstOrDefault();
                
                if (result.ToggleRemind.Toggle.gameObject.activeSelf == true)
                {
                    result.ToggleRemind.Toggle.isOn = true;

                    for (int i= 0; i < allItemToggles.Length; i++)
                    {
                        if(allItemToggles[i].ItemType == result.ItemType)
                        {
                            // The strip is shifted 330 units per position plus a 562 offset; for
                            // index 2 that is x = -1222.
                            productTypeScrollTrans.localPosition = new Vector2(-330 * i - 562, 0);
                            TweenPlayToggleGroup[i].ResetViewToTo();
                            break;
                        }
                    }
                }
                else
                {
                    // A target type that is hidden (no stock entry) falls back to selecting the
                    // first visible type.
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

                // The fallback also scrolls the type strip back to its left edge.
                productTypeScroll.horizontalNormalizedPosition = 0;
            }      
        }

        /// <summary>
        /// Set ItemUI 商店(庫存紅點)
        /// </summary>
        private void SelectedSetItemUIHint()
        {
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                var itemToggle = allItemToggles[i];

                bool isHint = false;

                // A stored tab hint log takes priority; when one exists its value alone decides
                // the red dot, which is never shown on the toggle that is on.
                if (TabHintHandler.Inst.GetTabHitLog(itemToggle.ItemType, itemToggle.ItemType.ToString(), out isHint))
                {
                    if (isHint && itemToggle.ToggleRemind.Toggle.isOn == false)
                    {
                        itemToggle.ToggleRemind.RemindUI.ShowRemind();
                    }
                    else
                    {
                        itemToggle.ToggleRemind.RemindUI.HideRemind();
                    }
                }
                else if (DataMgr.Inst.StoreInfo != null && DataMgr.Inst.StoreInfo.GetHitDisplayIsItem(itemToggle.ItemType) && !itemToggle.ToggleRemind.Toggle.isOn)
                {
                    itemToggle.ToggleRemind.RemindUI.ShowRemind();
                }
                else
                {
                    itemToggle.ToggleRemind.RemindUI.HideRemind();
                }
            }
        }

        /// <summary>
        /// 判斷商品道具有無商品(按鈕擺設)
        /// </summary>
        private void updateItemStoreStatus()
        {
            // If store info is not loaded yet, toggles keep whatever active state they already
            // had.
            if (DataMgr.Inst.StoreInfo != null)
            {
                var storeinfo = DataMgr.Inst.StoreInfo;

                for (int i = 0; i < allItemToggles.Length; i++)
                {
                    if (storeinfo.TotalStoreItemCount.ContainsKey(allItemToggles[i].ItemType))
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
