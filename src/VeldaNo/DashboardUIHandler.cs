/*
 * Shows or hides a dashboard window and sets the speedometer and tachometer skin images in it.
 * Each skin setter hides its image when given null, and otherwise enables the image with the new
 * sprite; Clean clears both sprites and hides both images.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    public class DashboardUIHandler : MonoBehaviour
    {
        [SerializeField]
        WindowHandler window;
        [SerializeField]
        Image speedometerSkinImg;
        [SerializeField]
        Image tachometerSkinImg;
        [SerializeField]
        IArkTween tachometerTween;

        public void Toggle(bool open)
        {
            if (open)
            {
                window.Show();
            }
            else
            {
                window.Hide(true);
            }
        }

        public void Clean()
        {
            speedometerSkinImg.sprite = null;
            speedometerSkinImg.enabled = false;
            tachometerSkinImg.sprite = null;
            tachometerSkinImg.enabled = false;
        }

        /// <summary>
        /// When null is passed, the previous sprite stays assigned and only the image's visibility
        /// changes.
        /// </summary>
        public void SetSpeedometerSkin(Sprite sprite)
        {
            if (sprite == null)
                speedometerSkinImg.enabled = false;
            else
            {
                speedometerSkinImg.enabled = true;
                speedometerSkinImg.sprite = sprite;
            }
        }

        public void SetTachometerSkin(Sprite sprite)
        {
            if (sprite == null)
                tachometerSkinImg.enabled = false;
            else
            {
                tachometerSkinImg.enabled = true;
                tachometerSkinImg.sprite = sprite;
            }
        }
    }
}
