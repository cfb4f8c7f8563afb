/*
 * Shows a car paint product, setting the name and picture sprite from the car paint config. The
 * image stays enabled even when no sprite is found.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class CarPaintItemUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemId)
        {
            this.nameText.text = UIConfigMgr.Inst.CarPaintConfig.GetName(itemId);
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            this.pictureImg.sprite = UIConfigMgr.Inst.CarPaintConfig.GetIcon<Sprite>(itemId);
        }
    }
}
