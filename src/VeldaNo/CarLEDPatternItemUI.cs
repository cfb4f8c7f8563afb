/*
 * Shows an LED pattern product, setting the name and picture sprite from the LED pattern config.
 * The image stays enabled even when no sprite is found.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class CarLEDPatternItemUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemId)
        {
            this.nameText.text = UIConfigMgr.Inst.LEDPatternConfig.GetName(itemId);
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            this.pictureImg.sprite = UIConfigMgr.Inst.LEDPatternConfig.GetIcon<Sprite>(itemId);
        }
    }
}
