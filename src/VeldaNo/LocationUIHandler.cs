/*
 * Shows a grid of location toggles and lets the player change their location. Before each show,
 * checkUIData either fetches the location list from the player system (when the location timer
 * says so) or builds toggles from cached DataMgr data; a fetch response clears the old toggles and
 * calls checkUIData again. Toggling an entry other than the current location arms the confirm
 * button, which sends a set-location request; its response updates the profile, re-marks the
 * equipped entry and returns to the previous screen. The list is padded with empty,
 * non-interactive cells and then scrolled to the selected entry one frame later.
 */
using ValriZo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// 所在地UI
    /// </summary>
    public class LocationUIHandler : MonoBehaviour
    {
        /// <summary>
        /// 視窗
        /// </summary>
        [SerializeField]
        private WindowHandler window;

        /// <summary>
        /// 關閉按鈕
        /// </summary>
        [SerializeField]
        private Button closeBtn;

        /// <summary>
        /// 滑動框
        /// </summary>
        [SerializeField]
        private ScrollRect scrollRect;

        /// <summary>
        /// 群組
        /// </summary>
        [SerializeField]
        private ToggleGroup toggleGroup;

        /// <summary>
        /// 根節點
        /// </summary>
        [SerializeField]
        private Transform root;

        /// <summary>
        /// 池
        /// </summary>
        [SerializeField]
        private GamePool pool;

        /// <summary>
        /// 每列數量
        /// </summary>
        [SerializeField]
        private int reelCount;

        /// <summary>
        /// 確認按鈕
        /// </summary>
        [SerializeField]
        private Button confirmBtn;

        /// <summary>
        /// 所在地資料
        /// </summary>
        private int[] locationData;

        /// <summary>
        /// 所在地ui們
        /// </summary>
        private List<LocationUI> locationUIs = new List<LocationUI>();

        /// <summary>
        /// 玩家系統
        /// </summary>
        private PlayerSystem playerSystem;

        /// <summary>
        /// 選擇中的所在地id
        /// </summary>
        private string selectingLocationId;

        /// <summary>
        /// 關閉事件
        /// </summary>
        private UnityEngine.Events.UnityAction onCloseAction;

        /// <summary>
        /// 確認事件
        /// </summary>
        private UnityEngine.Events.UnityAction onConfirmAction;

        /// <summary>
        /// 所在地ui事件容器
        /// </summary>
        private List<UnityEngine.Events.UnityAction<bool>> locationUIActions = new List<UnityEngine.Events.UnityAction<bool>>();

        /// <summary>
        /// 所在地資料計時器
        /// </summary>
        private DataTimer locationDataTimer;

        /// <summary>
        /// 等待id
        /// </summary>
        private int waitingId;

        /// <summary>
        /// 目前佩戴在使用的ui
        /// </summary>
        private LocationUI usingLocationUI;

        /// <summary>
        /// 能否允許發送確認訊息
        /// </summary>
        private bool canSendConfirmMsg;

        /// <summary>
        /// 喚醒
        /// </summary>
        private void Awake()
        {
            // Created in Awake so it exists before any window event can send a request.
            playerSystem = new PlayerSystem();
        }

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            // init must run before the window events are hooked, since onAfterShow adds the
            // delegates it creates.
            init();
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
        }

        /// <summary>
        /// 摧毀
        /// </summary>
        private void OnDestroy()
        {
            // The player system's callbacks are cleared and the instance dropped when this
            // component goes away.
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            playerSystem.ClearAllCallback();
            playerSystem = null;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void init()
        {
            // Closing returns to the previous screen rather than only hiding this window.
            onCloseAction = () =>
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true, null);
            };

            onConfirmAction = () =>
            {
                // With no new location chosen, confirm just hides the window.
                if(canSendConfirmMsg)
                {
                    waitingId = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求設定所在地", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                    // Subscribed just before sending and removed in onSetLocationResponse, so each
                    // request is answered by one handler call.
                    playerSystem.OnSetLocationResponse += onSetLocationResponse;
                    // selectingLocationId comes from a toggle built from the integer location
                    // data, so it parses back to an int.
                    playerSystem.SendSetLoaction(int.Parse(selectingLocationId));
                }
                else
                {
                    window.Hide(true);
                }
            };
        }

        /// <summary>
        /// 顯示前
        /// </summary>
        private void onShowBefore()
        {
            // The timer and the starting selection are read again on each show, so a location set
            // since the last show is used.
            locationDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Location);
            selectingLocationId = ISingleton<DataMgr>.Inst.PlayerProfile.Location;
            // Reset so that confirming without picking a different location only hides the window.
            canSendConfirmMsg = false;
            checkUIData();
        }

        /// <summary>
        /// 顯示後
        /// </summary>
        private void onAfterShow()
        {
            // 按鈕(確認,關閉)
            closeBtn.onClick.AddListener(onCloseAction);
            // Paired with onHideBefore's removals so listeners do not pile up across shows.
            confirmBtn.onClick.AddListener(onConfirmAction);
        }

        /// <summary>
        /// 隱藏前
        /// </summary>
        private void onHideBefore()
        {
            closeBtn.onClick.RemoveListener(onCloseAction);
            confirmBtn.onClick.RemoveListener(onConfirmAction);
        }

        /// <summary>
        /// 檢查資料是否需更新
        /// </summary>
        private void checkUIData()
        {
            // 更新資料
            if (locationDataTimer.ShouldRefresh)
            {
                // The answer arrives in onGetLocationListResponse, which rebuilds and calls back
                // into this method.
                waitingId = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求獲取所在地列表", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                playerSystem.OnGetLocationListResponse += onGetLocationListResponse;
                playerSystem.SendGetLocationList();
            }
            // 重新設定UI
            else
            {
                // Toggles are built only when none exist; otherwise the existing ones are reused
                // and only the equipped mark and selection are refreshed.
                locationData = ISingleton<DataMgr>.Inst.LocationData;
                if (locationUIs.Count == 0)
                {
                    updateUI();
                    // Hides the waiting display started by a fetch, if one came before this build.
                    ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingId);
                }
                // Returns null when no entry matches the profile's location, in which case
                // setSelectFirst picks the first cell.
                usingLocationUI = setEquipLocation(ISingleton<DataMgr>.Inst.PlayerProfile.Location);
                setSelectFirst(usingLocationUI);
            }
        }

        /// <summary>
        /// 獲取所在地列表
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="data"></param>
        private void onGetLocationListResponse(bool isSuccess, int[] data)
        {
            // Removed first, so a later request subscribes again and the handler runs once per
            // request.
            playerSystem.OnGetLocationListResponse -= onGetLocationListResponse;
            if (isSuccess)
            {
                // Cleared before checkUIData so the second pass builds from cached data instead of
                // fetching again.
                locationDataTimer.ShouldRefresh = false;
                // Emptying the toggles here makes checkUIData rebuild them from the new data.
                clearUI();
                checkUIData();
            }
            else
            {
                // On failure nothing is rebuilt and the waiting display is left to its own
                // duration.
                Debug.Log("獲取所在地列表失敗");
            }
        }


        /// <summary>
        /// 請求改變所在地
        /// </summary>
        /// <param name="isSuccess"></param>
        private void onSetLocationResponse(bool isSuccess)
        {
            playerSystem.OnSetLocationResponse -= onSetLocationResponse;
            if (isSuccess)
            {
                // The profile is updated only on success; the equipped mark then follows the new
                // location.
                ISingleton<DataMgr>.Inst.PlayerProfile.Location = selectingLocationId;
                usingLocationUI = setEquipLocation(ISingleton<DataMgr>.Inst.PlayerProfile.Location);
            }
            else
            {
                Debug.Log("設定所在地失敗");
            }
            // Both outcomes return to the previous screen and hide the waiting display started in
            // onConfirmAction.
            ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true, null);
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingId);
        }

        /// <summary>
        /// 更新UI
        /// </summary>
        private void updateUI()
        {
            // Built into fresh lists and assigned at the end, replacing locationUIs and
            // locationUIActions in one step.
            List<LocationUI> uis = new List<LocationUI>();
            List<UnityEngine.Events.UnityAction<bool>> actions = new List<UnityEngine.Events.UnityAction<bool>>();
            int rowCount = 0;
            // Ids for which LocationConfig.Check fails get no cell.
            for(int i = 0; i < locationData.Length; i++)
            {
                string id = locationData[i].ToString();
                if (ISingleton<UIConfigMgr>.Inst.LocationConfig.Check(id))
                {
                    LocationUI locationUI = pool.Spawn(root).GetComponent<LocationUI>();
                    locationUI.transform.localScale = new Vector3(1f, 1f, 1f);
                    locationUI.RefreshUI(id);
                    locationUI.SwitchEmpty(false);
                    // Each closure captures its own id, so the toggle that turns on sets that id
                    // as the selection; turning a toggle off does nothing.
                    UnityEngine.Events.UnityAction<bool> action = (isOn) =>
                    {
                        if (isOn)
                        {
                            // Picking the player's current location disarms confirm, so confirming
                            // then only hides the window.
                            if (ISingleton<DataMgr>.Inst.PlayerProfile.Location != id)
                            {
                                canSendConfirmMsg = true;
                                confirmBtn.interactable = true;
                                selectingLocationId = id;
                            }
                            else
                            {
                                canSendConfirmMsg = false;
                            }
                        }
                    };
                    // Handlers are kept in actions at the same index as their cell so clearUI can
                    // remove each one.
                    locationUI.Toggle.onValueChanged.AddListener(action);
                    locationUI.Toggle.interactable = true;
                    locationUI.Toggle.group = toggleGroup;
                    uis.Add(locationUI);
                    actions.Add(action);
                    // rowCount cycles 0,1,2,3,0..., giving backgrounds 0,1,1,0,0,1,1,0 down the
                    // list, so with two cells per row the shade alternates row by row.
                    locationUI.SwitchBg(rowCount == 0|| rowCount == 3? 0 : 1);
                    rowCount = rowCount != 3 ? rowCount + 1 : 0;
                }
            }

            int count = 0;
            int num = 0;
            // Fewer than 8 real cells are padded to 16 in total, e.g. 5 real cells get 11 empty
            // ones; otherwise an odd count gets one empty cell, e.g. 9 becomes 10.
            if (uis.Count < 8)
            {
                count = 16 - uis.Count;
            }else if(uis.Count % 2 != 0)
            {
                count = 1;
            }
            // Empty cells continue the same rowCount cycle so the background pattern carries on
            // past the real entries.
            while (num != count)
            {
                LocationUI locationUI = pool.Spawn(root).GetComponent<LocationUI>();
                locationUI.SwitchEmpty(true);
                // Padding cells cannot be toggled and have no handler in locationUIActions.
                locationUI.Toggle.interactable = false;
                locationUI.RefreshUI(string.Empty);
                uis.Add(locationUI);
                num++;
                locationUI.SwitchBg(rowCount == 0 || rowCount == 3 ? 0 : 1);
                rowCount = rowCount != 3 ? rowCount + 1 : 0;
            }
            // After padding the list always holds at least 8 cells, so setSelectFirst's fallback
            // to index 0 has an entry.
            locationUIs = uis;
            locationUIActions = actions;
        }

        /// <summary>
        /// 清除UI
        /// </summary>
        private void clearUI()
        {
            // Only the first locationUIActions.Count cells have handlers, since real cells come
            // before padding cells.
            for(int i = 0; i < locationUIActions.Count; i++)
            {
                locationUIs[i].Toggle.onValueChanged.RemoveListener(locationUIActions[i]);
            }
            locationUIActions.Clear();
            // All pooled cells are returned before the list is emptied, so the next updateUI
            // spawns a full set.
            pool.DespawnAll();
            locationUIs.Clear();
        }

        /// <summary>
        /// 針對所在地ui設定佩戴
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private LocationUI setEquipLocation(string id)
        {
            // Every cell's equipped display is set, not just the match, so a previously equipped
            // cell is switched off.
            LocationUI locationUI = null;
            for (int i = 0; i < locationUIs.Count; i++)
            {
                if(locationUIs[i].Id == id)
                {
                    locationUIs[i].SwitchEquip(true);
                    locationUI = locationUIs[i];
                }
                else
                {
                    locationUIs[i].SwitchEquip(false);
                }
            }
            // If several cells share the id, the last one is returned.
            return locationUI;
        }

        /// <summary>
        /// 設定選擇第一個
        /// </summary>
        /// <param name="firstLocationUI"></param>
        private void setSelectFirst(LocationUI firstLocationUI)
        {
            if(firstLocationUI == null)
            {
                // When no cell is equipped, the first cell becomes the starting selection.
                firstLocationUI = locationUIs[0];
            }

            // All toggles in the group are turned off first so that setting isOn below fires the
            // handler for this cell.
            firstLocationUI.Toggle.group.SetAllTogglesOff();
            firstLocationUI.Toggle.isOn = true;
            int index = locationUIs.FindIndex((f) => { return f == firstLocationUI; });
            // Both divisions are integer divisions before Mathf.Ceil; e.g. index 5 with reelCount
            // 2 and 16 cells gives 6/2 = 3 over 16/2 = 8, so 0.375.
            float nomalPos = Mathf.Ceil(((index + 1) / reelCount))/(Mathf.Ceil((locationUIs.Count / reelCount)));
            // The ScrollRect's vertical position is 1 at the top, so the fraction is flipped;
            // 0.375 becomes 0.625.
            nomalPos = 1f - nomalPos;
            // The position is applied by a coroutine rather than set here directly.
            StartCoroutine(setScrollRectReposition(locationUIs.Count != 16, nomalPos));
        }

        /// <summary>
        /// 設定滑動框pos
        /// </summary>
        /// <param name="isCanScroll"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        private IEnumerator setScrollRectReposition(bool isCanScroll, float pos)
        {
            // Waits one frame before setting the position, after the freshly spawned cells have
            // had a frame to be laid out.
            yield return null;
            scrollRect.verticalNormalizedPosition = pos;
        }
    }
}
