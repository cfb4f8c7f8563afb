/*
 * Runs the props store window: a row of type toggles, each matched by index to a content panel, a
 * tween player and a sound player. Toggle handlers are attached just before the window shows and
 * removed before it hides; turning a toggle on activates its panel, points the scroll rect at it
 * and, after a short delay, calls the panel's onShowEnter. Once shown, it preloads product lists
 * for toggles whose line is active and whose sale data timer asks for refresh, one request after
 * another. It also adjusts the content layout to the screen aspect ratio and shows the VIP time
 * left.
 */
using ValriZo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    public class PropsStoreUIHandler : MonoBehaviour
    {
        #region [Inspector]

        [SerializeField]
        private WindowHandler window;

        [SerializeField]
        private Button closeBtn;
        private UnityAction onCloseAction;

        [SerializeField]
        private ToggleGroup toggleGroup;
        /// <summary>
        /// Panel, TweenPlayToggleGroup and SoundPlayToggleGroup are indexed in step with this array
        /// and need at least as many entries.
        /// </summary>
        [SerializeField]
        private ItemTypeToggle[] allItemToggles;
        [SerializeField]
        private List<ArkTweenPlayer> TweenPlayToggleGroup;
        [SerializeField]
        private List<SoundPlayer> SoundPlayToggleGroup;
        /// <summary>
        /// Built once in init so the same delegates can be removed in onHideBefore.
        /// </summary>
        private UnityAction<bool>[] onAllItemToggleActions;

        [SerializeField]
        private IBaseStoreUIHandler[] Panel;

        [SerializeField]
        private ScrollRect ProductScrollRect;

        #endregion

        #region Fields

        private LobbyUIHandler lobbyUIHandler;

        /// <summary>
        /// Starts at 0 so the first aspect check always applies the layout.
        /// </summary>
        private float PreRatio = 0;
        /// <summary>
        /// Equals 16 / 9 times 10, the value GetNowAspectRatio returns for a screen 16 units high
        /// and 9 wide.
        /// </summary>
        private const float _standardRatio = 17.777779f;
        [SerializeField] ContentSizeFitter ContentSizeFitter;
        [SerializeField] RectTransform ContentPanel;
        [SerializeField] private Text VIPTime;
        #endregion

        protected StoreSystem storeSystem;
        ItemType preGetItemType;
        DataTimer preDataTimer;
        #region [Life Cycle]
        /// <summary>
        /// init builds the toggle delegates before the window events that use them are subscribed.
        /// </summary>
        private void Awake()
        {
            init();
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
            SetAccordingRatioModifyPanelSetting();
            storeSystem = new StoreSystem();
        }

        private void SetAccordingRatioModifyPanelSetting() //界面未動態調整
        {
            float tempRatio = GetNowAspectRatio();
            // Called only from Awake here, so the layout is set once per instance.
            if (PreRatio == tempRatio) return;
            CorrectAspectForCarRawImg();
            PreRatio = tempRatio;
        }
        /// <summary>
        /// Tall screens turn the content size fitter off; others let it fit vertically to preferred
        /// size; both reset sizeDelta to zero.
        /// </summary>
        public void CorrectAspectForCarRawImg()
        {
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
        /// Compares rounded values, e.g. 2400 by 1080 gives 22.2, rounded to 22, which is at least
        /// 18, so it counts as tall; 1200 by 900 gives 13.3, which is not.
        /// </summary>
        public bool IsHightAspect()
        {
            bool isHightAspect = false;
            float ratio = GetNowAspectRatio();
            if (Mathf.Round(ratio) >= Mathf.Round(_standardRatio))
            {
                isHightAspect = true;
            }
            else
                isHightAspect = false;

            return isHightAspect;
        }
        public float GetNowAspectRatio()
        {
            return ((float)Screen.height / (float)Screen.width) * 10f;
        }

        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;
        }

        #endregion

        #region Private

        private void init()
        {
            onCloseAction = () =>
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
            };

            onAllItemToggleActions = new UnityAction<bool>[allItemToggles.Length];
            for (int i = 0; i < onAllItemToggleActions.Length; i++)
            {
                // Copies the loop counter so each delegate keeps its own index.
                int index = i;
                onAllItemToggleActions[index] = (isOn) =>
                {
                    // The active toggle cannot be clicked again, so the group is never left with
                    // no tab selected by a user click.
                    allItemToggles[index].ToggleRemind.Toggle.interactable = !isOn;
                    SelectedSetItemUIHint();
                    if (isOn)
                    {
                        allItemToggles[index].ToggleRemind.RemindUI.HideRemind();
                        allItemToggles[index].Line.enabled=true;
                        Panel[index].gameObject.SetActive(true);
                        RectTransform ContentObj = Panel[index].gameObject.GetComponent<RectTransform>();
                        ProductScrollRect.content = ContentObj;
                        // Opening is delayed 0.25 seconds and then waits for the panel to be
                        // active before calling onShowEnter.
                        StartCoroutine(CR_OpenItemList(Panel[index], 0.25f));
                    }
                    else
                    {
                        allItemToggles[index].Line.enabled = false;
                        Panel[index].OnHideEnter();
                        Panel[index].gameObject.SetActive(false);
                    }
                };
            }

            // Looked up once; if the lobby UI has no entity the handler stays null.
            if (lobbyUIHandler == null)
            {
                GameObject go = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                if (go != null) lobbyUIHandler = go.GetComponent<LobbyUIHandler>();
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
        #endregion
        #region window

        /// <summary>
        /// Listeners go on before SetAllTogglesOff and setFirstOpenItemStore, so those calls run
        /// the toggle delegates; tween and sound listeners come only after show, so the first
        /// selection plays neither.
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

            lobbyUIHandler.OpenTopBar(true,false);

            UpdateVipTime();

            updateItemStoreStatus();
            SelectedSetItemUIHint();
            // Runs after updateItemStoreStatus so only a toggle left visible can become the first
            // open tab.
            setFirstOpenItemStore();
          
        }

        private void onAfterShow()
        {
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(TweenPlayToggleGroup[i].Play);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(SoundPlayToggleGroup[i].Play);
            }
            // Runs after the tween and sound listeners are in place, starting the chain of list
            // preloads.
            PreGetProductList();
        }
        /// <summary>
        /// Turning toggles off while their delegates are still attached hides each open panel
        /// through OnHideEnter before the listeners are removed.
        /// </summary>
        private void onHideBefore()
        {
            closeBtn.onClick.RemoveListener(onCloseAction);

            toggleGroup.SetAllTogglesOff(); // 把toggle按掉再刪，這樣點擊時取消Tween時才能看到點擊
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(onAllItemToggleActions[i]);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(TweenPlayToggleGroup[i].Play);
                allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(SoundPlayToggleGroup[i].Play);
            }
            lobbyUIHandler.OpenTopBar(false, false);
        }

        /// <summary>
        /// Requests at most one list per call and returns; the response handler calls this again,
        /// and the cleared timer makes the loop skip that type and move on.
        /// </summary>
        private void PreGetProductList()
        {
            // 正在開啟的道具類型
            foreach (var item in allItemToggles)
            {
                if (item.Line.gameObject.activeInHierarchy)
                {
                    preGetItemType = item.ItemType;
                    // Each toggle's ItemType needs a Data member named "Sale" plus the type name,
                    // e.g. Buff maps to Data.SaleBuff.
                    preDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + item.ItemType));
                    if (preDataTimer.ShouldRefresh)
                    {
                        storeSystem.OnGetListResponse += onPreGetListResponse;
                        storeSystem.SendGetList(item.ItemType, (GameManager.Inst.GetCashType()));
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// On success the list is stored under the type's name and the timer cleared before the
        /// next preload; on failure the chain stops.
        /// </summary>
        public virtual void onPreGetListResponse(bool isSuccess, List<ProductProfile> data)
        {
            storeSystem.OnGetListResponse -= onPreGetListResponse;

            if (isSuccess)
            {
                string dicKey = preGetItemType.ToString();
                ISingleton<DataMgr>.Inst.SalingCarOutfitProductsSetData(dicKey, preGetItemType, data);
                preDataTimer.ShouldRefresh = false;

                PreGetProductList();
            }
            else
            {
                Debug.LogWarning("取得 : " + preGetItemType + " 列表失敗");
            }
        }
        #endregion

        #region [Type Select]

        private void SelectedSetItemUIHint()
        {
            // Starts at index 1, so the first toggle's remind mark is never changed here.
            for (int i = 1; i < allItemToggles.Length; i++)
            {
                ItemTypeToggle toggleCom = allItemToggles[i];
                var type = toggleCom.ItemType;
                bool logAllHit = false;
                // The tab hint log takes precedence; store info hit display is consulted only when
                // no log entry exists, and a toggle that is on never shows a remind.
                if (ISingleton<TabHintHandler>.Inst.GetTabHitLog(type, type.ToString(), out logAllHit))//先檢查寄售分頁標籤提示
                {
                    if (logAllHit && !toggleCom.ToggleRemind.Toggle.isOn)
                    {
                        toggleCom.ToggleRemind.RemindUI.ShowRemind();
                    }
                    else
                    {
                        toggleCom.ToggleRemind.RemindUI.HideRemind();
                    }
                }
                else if (ISingleton<DataMgr>.Inst.StoreInfo != null && ISingleton<DataMgr>.Inst.StoreInfo.GetHitDisplayIsItem(type) && !toggleCom.ToggleRemind.Toggle.isOn)
                {
                    toggleCom.ToggleRemind.RemindUI.ShowRemind();
                }
                else
                {
                    toggleCom.ToggleRemind.RemindUI.HideRemind();
                }
            }
        }
        private void updateItemStoreStatus()
        {
            // With no store info yet, every toggle keeps its current visibility.
            if (ISingleton<DataMgr>.Inst.StoreInfo != null)
            {
                StoreInfo storeInfo = ISingleton<DataMgr>.Inst.StoreInfo;
                for (int i = 0; i < allItemToggles.Length; i++)
                {
                    // A toggle stays visible only when its type has an entry in
                    // TotalStoreItemCount.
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
        private void setFirstOpenItemStore()
        {
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                if (allItemToggles[i].ToggleRemind.Toggle.gameObject.activeSelf)
                {
                    // Switching it on runs its delegate, which opens the matching panel.
                    allItemToggles[i].ToggleRemind.Toggle.isOn = true;
                    // 確保TweenPlayToggleGroup有改為反向播放
                    TweenPlayToggleGroup[i].ResetViewToTo();
                    break;
                }
            }
        }

        #endregion

        #region  VIP
        private void UpdateVipTime()
        {
            VIPTime.gameObject.SetActive(true);
            // Zero or negative VIP time shows the non-VIP text; otherwise the time left is
            // formatted by the VIP info data.
            if (ISingleton<DataMgr>.Inst.StoreInfo.VipTime <= 0)
            {
                VIPTime.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "38");//"非VIP會員"
            }
            else
            {
                VIPTime.text = ISingleton<DataMgr>.Inst.VIPInfoData.GetLeftTimeStr(ISingleton<DataMgr>.Inst.StoreInfo.VipTime);
            }
        }
        #endregion

    }
}
