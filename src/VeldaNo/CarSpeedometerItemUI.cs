/*
 * Shows a speedometer product, setting the name and picture sprite from the speedometer config.
 * The image stays enabled even when no sprite is found.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class CarSpeedometerItemUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemId)
        {
            this.nameText.text = UIConfigMgr.Inst.SpeedometerConfig.GetName(itemId);
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            this.pictureImg.sprite = UIConfigMgr.Inst.SpeedometerConfig.GetIcon<Sprite>(itemId);
        }
    }
}
