/*
 * Runs a title filter dropdown whose options are a serialized array of style and text-ID pairs.
 * Start builds one toggle callback per entry, once, and RefreshUI only respawns pooled rows
 * labelled from the profile text config, with the row at SelectingIndex on. Selecting a row
 * updates the label, stores the entry's Style and index, raises OnSelectingStyleChanged and starts
 * CR_ClosePanel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// 稱號過濾模組
    /// </summary>
    public class TitleFilterUI : BaseFilterUI
    {
        /// <summary>
        /// 過濾項目
        /// </summary>
        [System.Serializable]
        public class FilterItem
        {
            /// <summary>
            /// Style is the value reported on selection; TextID is a key into the profile text
            /// config.
            /// </summary>
            public int Style;
            public string TextID;
        }
        [SerializeField]
        private FilterItem[] FilterAry;

        /// <summary>
        /// 當前選擇種類
        /// </summary>
        public int SelectingStyle { get; private set; }

        /// <summary>
        /// 當前選擇種類改變時，呼叫
        /// </summary>
        public event System.Action<int> OnSelectingStyleChanged;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Start()
        {
            base.Start();

            // Starts at style 0, and the label is not set until RefreshUI runs.
            SelectingStyle = 0;

            for (int i = 0; i < FilterAry.Length; i++)
            {
                FilterItem filter = FilterAry[i];
                // Copied into locals so each lambda captures its own entry and index rather than
                // the shared loop variable.
                int index = i;

                UnityAction<bool> onClickCarSortItem = (value) =>
                {
                    // Only a toggle turning on acts; the previous row turning off is ignored.
                    if (value)
                    {
                        UpdateFilterText(filter.TextID);
                        SelectingStyle = filter.Style;
                        SelectingIndex = index;

                        //呼叫事件
                        if (OnSelectingStyleChanged != null)
                            OnSelectingStyleChanged(SelectingStyle);

                        StartCoroutine(CR_ClosePanel());
                    }
                };

                onFilterList.Add(onClickCarSortItem);
            }
        }

        /// <summary>
        /// 更新UI
        /// </summary>
        public void RefreshUI()
        {
            // Guards against an index outside FilterAry before the label is set.
            if (SelectingIndex >= 0 && SelectingIndex < FilterAry.Length)
                UpdateFilterText(FilterAry[SelectingIndex].TextID);

            // Old rows are despawned before one row is spawned per array entry.
            GamePoolListObj.DespawnAll();
            for (int i = 0; i < FilterAry.Length; i++)
            {
                GameObject obj = GamePoolListObj.Spawn(ContentListPanel.transform);
                obj.GetComponent<FilterSelectListUIObj>().Setup(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, FilterAry[i].TextID), i == SelectingIndex);
            }

            SwitchActions(true);
        }

        /// <summary>
        /// 更新當前過濾文字
        /// </summary>
        /// <param name="id">文字ID</param>
        public void UpdateFilterText(string id)
        {
            curFilterText.text = ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, id);
        }
    }
}
