/*
 * Shows a buff's description and the number of uses left in a fixed-format label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class UsingBuffUI : MonoBehaviour
    {
        [SerializeField]
        private Text descriptionText;

        [SerializeField]
        private Text lastTimesText;
        public void RefreshUI(string description, int lastTimes)
        {
            descriptionText.text = description;
            lastTimesText.text = $"餘 {lastTimes} 次";
        }
    }
}
