/*
 * Serializable pairings of a Toggle with its label or its RemindUI, for wiring in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    [System.Serializable]
    public class ToggleText
    {
        public Toggle Toggle;
        public Text Text;
    }

    [System.Serializable]
    public class ToggleRemind
    {
        public Toggle Toggle;
        public RemindUI RemindUI;
    }
}
