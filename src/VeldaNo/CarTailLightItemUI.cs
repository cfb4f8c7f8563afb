/*
 * Shows a tail light product with its name from the tail light config. Instead of receiving a
 * sprite, the picture is tinted by parsing the config's icon string as an HTML color such as
 * "#FF0000".
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class CarTailLightItemUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemId)
        {
            this.nameText.text = UIConfigMgr.Inst.TailLightConfig.GetName(itemId);
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            string str = UIConfigMgr.Inst.TailLightConfig.GetIcon(itemId);
            Color fromHtmlRGB = new Color();
            ColorUtility.TryParseHtmlString(str, out fromHtmlRGB);
            this.pictureImg.color = fromHtmlRGB;
        }
    }
}
