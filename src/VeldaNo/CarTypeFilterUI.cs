/*
 * Car style filter built on BaseFilterUI: RefreshUI rebuilds the choices as "all" followed by
 * StyleType values 0 to 3, makes one selection callback per choice, respawns a bubble for each and
 * binds them with SwitchActions. Picking a bubble updates the header text, SelectingType and
 * SelectingIndex, raises OnSelectingStyleChanged, and starts the animated close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValriZo;

namespace VeldaNo
{
    public class CarTypeFilterUI : BaseFilterUI
    {
        List<CarInfo.StyleType> FilterList = new List<CarInfo.StyleType>();
        const CarInfo.StyleType _allStyleID = CarInfo.StyleType.None;

        // Starts at all styles, so a list refreshed before Start runs is not filtered to the enum's
        // first style.
        public CarInfo.StyleType SelectingType { get; private set; } = CarInfo.StyleType.None;

        public event Action OnSelectingStyleChanged;

        public override void Start()
        {
            base.Start();
            SelectingType = CarInfo.StyleType.None;
        }

        public void RefreshUI()
        {
            // Both lists are cleared so that repeated refreshes do not append extra callbacks, and
            // so onFilterList[i] keeps matching bubble i.
            FilterList.Clear();
            onFilterList.Clear();

            //add all 
            FilterList.Add(CarInfo.StyleType.None); 
            // add list 
            for (int i = 0; i <= 3; i++)
            {
                // Enum.ToObject accepts the integers 0 to 3 whether or not each one is a named
                // member.
                CarInfo.StyleType Type = (CarInfo.StyleType)Enum.ToObject(typeof(CarInfo.StyleType), i);
                FilterList.Add(Type);
            }

            for (int i = 0; i < FilterList.Count; ++i)
            {
                CarInfo.StyleType typeID = FilterList[i];
                // Per-iteration copy, so each callback stores its own position in FilterList.
                int index = i;
                var onClick = new UnityEngine.Events.UnityAction<bool>((value) =>
                {
                    if (value)
                    {
                        UpdateFilterText(typeID);
                        SelectingType = typeID; // 需要用的ID
                        SelectingIndex = index; // 存顯示
                        if (OnSelectingStyleChanged != null)
                            OnSelectingStyleChanged();
                        StartCoroutine(CR_ClosePanel(0.0f));
                    }
                });
                onFilterList.Add(onClick);
            }
            // The header is updated only while the stored index falls inside the rebuilt list.
            if (SelectingIndex >= 0 && SelectingIndex < FilterList.Count)
                UpdateFilterText(FilterList[SelectingIndex]);

            GamePoolListObj.DespawnAll();
            for (int i = 0; i < FilterList.Count; ++i)
            {
                var bubble = GamePoolListObj.Spawn(ContentListPanel.transform);
                string text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.CarStyleConfig, GetTextID (FilterList[i]));
                bubble.GetComponent<FilterSelectListUIObj>().Setup(text, i == SelectingIndex);
            }

            SwitchActions(true);
        }

        public void UpdateFilterText(CarInfo.StyleType type)
        {
            curFilterText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.CarStyleConfig, GetTextID(type));
        }

        /// <summary>
        /// None maps to the text id "Style0"; any other value uses its ToString result, which is
        /// the plain number for an unnamed value.
        /// </summary>
        public string GetTextID(CarInfo.StyleType type)
        {
            if (type == CarInfo.StyleType.None)
                return "Style0";

            return type.ToString();
        }
    }
}
