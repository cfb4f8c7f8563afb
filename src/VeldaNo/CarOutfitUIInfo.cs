/*
 * Base display for an outfit entry: Toggle shows or hides container, and RefreshUI writes the name
 * only when a Text is assigned, so subclasses without a label still work.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarOutfitUIInfo : MonoBehaviour
    {
        [SerializeField]
        protected GameObject container;
        [SerializeField]
        protected Text nameText;

        public virtual void Toggle(bool open)
        {
            container.SetActive(open);
        }
        public virtual void RefreshUI(string name)
        {
            if (nameText != null)
            {
                nameText.text = name;
            }
        }

    }

}
