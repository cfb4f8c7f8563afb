/*
 * Serializable value type grouping a ToggleRemind, a UI screen, an ItemType and a line Image.
 */
using UnityEngine;

namespace VeldaNo
{
    [System.Serializable]
    public struct ItemTypeToggle
    {
        public ToggleRemind ToggleRemind;
        public VeldaNo.UI UIName;
        public ItemType ItemType;
        public UnityEngine.UI.Image Line;
    }
}
