/*
 * Shows a wheel product, setting the name and picture sprite from the wheel config. The image
 * stays enabled even when no sprite is found.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class CarWheelItemUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemId)
        {
            this.nameText.text = UIConfigMgr.Inst.WheelConfig.GetName(itemId);
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            this.pictureImg.sprite = UIConfigMgr.Inst.WheelConfig.GetIcon<Sprite>(itemId);
        }
    }
}
