/*
 * Runs a car filter dropdown. RefreshUI rebuilds the options from the all-cars entry followed by
 * each car in the player's profile list, creates one toggle callback per option, and respawns one
 * pooled row per option with the selected row on. Choosing an option updates the shown text,
 * stores the car ID and index, raises OnSelectingStyleChanged and starts CR_ClosePanel. The
 * highlighted row and the label come from SelectingIndex, while IsAllCar reads SelectingItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// 計時成績車輛選單模組
    /// </summary>
    public class TimingGradeFilterUI : BaseFilterUI
    {
        /// <summary>
        /// 全部車輛ID
        /// </summary>
        public const string _allCarID = "1";

        /// <summary>
        /// 過濾清單
        /// </summary>
        private List<string> FilterList = new List<string>();

        /// <summary>
        /// 當前選擇文字
        /// </summary>
        public string SelectingItem { get; private set; }

        /// <summary>
        /// 當前選擇對象改變時，呼叫
        /// </summary>
        public event System.Action<string> OnSelectingStyleChanged;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Start()
        {
            base.Start();

            // Starts on all cars; only the ID is set here.
            SelectingItem = _allCarID;
        }

        /// <summary>
        /// 更新UI
        /// </summary>
        public void RefreshUI()
        {
            // Both lists are cleared, so each refresh rebuilds its callbacks instead of adding to
            // the old ones.
            FilterList.Clear();
            onFilterList.Clear();

            FilterList.Add(_allCarID);
            for (int i = 0; i < ValriZo.ISingleton<DataMgr>.Inst.PlayerCarProfileList.Count; i++)
            {
                FilterList.Add(ValriZo.ISingleton<DataMgr>.Inst.PlayerCarProfileList[i].ModelName);
            }

            for (int i = 0; i < FilterList.Count; i++)
            {
                // Copied into locals so each lambda captures its own ID and index rather than the
                // shared loop variable.
                string carID = FilterList[i];
                int index = i;

                UnityAction<bool> onClickCarSortItem = (value) =>
                {
                    // Only a toggle turning on acts; the previous row turning off is ignored.
                    if (value)
                    {
                        UpdateFilterText(carID);
                        SelectingItem = carID;
                        SelectingIndex = index;

                        if (OnSelectingStyleChanged != null)
                            OnSelectingStyleChanged(SelectingItem);

                        StartCoroutine(CR_ClosePanel());
                    }
                };

                // Callbacks are added in the same order as the rows spawned below.
                onFilterList.Add(onClickCarSortItem);
            }

            // Guards against an index past the end of the list, as when the list is shorter than
            // at the last selection.
            if (SelectingIndex >= 0 && SelectingIndex < FilterList.Count)
                UpdateFilterText(FilterList[SelectingIndex]);

            // Old rows are despawned first, so the rows shown match this refresh's list.
            GamePoolListObj.DespawnAll();
            for (int i = 0; i < FilterList.Count; i++)
            {
                GameObject obj = GamePoolListObj.Spawn(ContentListPanel.transform);
                // The row label is the car config text for the ID; the row is on only when i
                // equals SelectingIndex.
                obj.GetComponent<FilterSelectListUIObj>().Setup(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.CarUIConfig, FilterList[i]), i == SelectingIndex);
            }

            SwitchActions(true);
        }

        /// <summary>
        /// 更新當前過濾文字
        /// </summary>
        /// <param name="id">車輛ID</param>
        public void UpdateFilterText(string id)
        {
            curFilterText.text = ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.CarUIConfig, id);
        }

        /// <summary>
        /// 是否為全車輛
        /// </summary>
        public bool IsAllCar()
        {
            return SelectingItem == _allCarID;
        }
    }
}
