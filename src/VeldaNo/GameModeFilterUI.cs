/*
 * Game mode filter built on BaseFilterUI, using a fixed inspector list of mode and text id pairs.
 * Start builds one selection callback per entry, once, so RefreshUI only restores the header,
 * respawns the bubbles and rebinds them with SwitchActions. Selecting an entry sets the header
 * text, SelectingMode and SelectingIndex, raises OnSelectingModeChanged, and then starts the
 * animated close.
 */
using System;
using UnityEngine;
using ValriZo;

namespace VeldaNo
{
    public class GameModeFilterUI : BaseFilterUI
    {
        [SerializeField]
        FilterItem[] FilterAry;
        public GameMode SelectingMode { get; private set; }

        public event Action OnSelectingModeChanged;

        public override void Start()
        {
            base.Start();
            // Mode reported until the user picks an entry.
            SelectingMode = GameMode.FreeRace;

            for (int i = 0; i < FilterAry.Length; ++i)
            {
                var filter = FilterAry[i];
                // Per-iteration copy, so each callback stores its own array position.
                int index = i;
                var onClick = new UnityEngine.Events.UnityAction<bool>((value) =>
                {
                    if (value)
                    {
                        UpdateFilterText(filter.TextID);
                        SelectingMode = filter.Mode;
                        SelectingIndex = index;
                        if (OnSelectingModeChanged != null)
                            OnSelectingModeChanged();
                        StartCoroutine(CR_ClosePanel(0.0f));
                    }
                });
                onFilterList.Add(onClick);
            }
        }

        public void RefreshUI()
        {
            // The header is restored only for an index within FilterAry.
            if (SelectingIndex >= 0 && SelectingIndex < FilterAry.Length)
                UpdateFilterText(FilterAry[SelectingIndex].TextID);

            GamePoolListObj.DespawnAll();
            for (int i = 0; i < FilterAry.Length; ++i)
            {
                var bubble = GamePoolListObj.Spawn(ContentListPanel.transform);
                bubble.GetComponent<FilterSelectListUIObj>().Setup(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, FilterAry[i].TextID), i == SelectingIndex);
            }
            SwitchActions(true);
        }

        public void UpdateFilterText(string id)
        {
            curFilterText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, id);
        }

        [System.Serializable]
        public class FilterItem
        {
            public GameMode Mode;
            public string TextID;
        }
    }
}
