/*
 * Serializable pairings of a UI control with its label, a car style or a RemindUI, so the
 * inspector can wire each pair as one entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    [System.Serializable]
    public class ButtonText
    {
        public Button Button;
        public Text Text;
    }

    [System.Serializable]
    public class CarStyleButton
    {
        public CarInfo.StyleType Style;
        public Button Button;
        public Text Text;
    }

    [System.Serializable]
    public class ButtonRemind
    {
        public Button Button;
        public RemindUI RemindUI;
    }
}
