/*
 * Shows a diamond product whose config name is a format string filled with the first item's count,
 * so "{0} Diamonds" with a count of 60 reads "60 Diamonds". Besides setting the icon,
 * setPictureImage shows the currency icons in both the normal and discount price areas to match
 * GameManager's cash type. It uses the CNY pair for CNY, the USD pair for USD, and hides all four
 * for any other type.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class DiamondProductUI : IBaseItemUI
    {
        [SerializeField]
        private GameObject rmbIcon;
        [SerializeField]
        private GameObject usaIcon;
        [SerializeField]
        private GameObject rmbIconDiscount;
        [SerializeField]
        private GameObject usaIconDiscount;

        protected override void setName(ProductProfile data, string itemID)
        {
            this.nameText.text = string.Format(UIConfigMgr.Inst.DiamondConfig.GetName(itemID), data.Items[0].ItemCount);
        }

        protected override void setPictureImage(ProductProfile data, string itemID)
        {
            Sprite sprite = UIConfigMgr.Inst.DiamondConfig.GetIcon<Sprite>(itemID);
            if (sprite != null)
            {
                this.pictureImg.sprite = sprite;
                this.pictureImg.enabled = true;
            }
            else
            {
                this.pictureImg.enabled = false;
            }

            CashType cash = GameManager.Inst.GetCashType();
            rmbIcon.SetActive(cash == CashType.CNY);
            usaIcon.SetActive(cash == CashType.USD);

            rmbIconDiscount.SetActive(cash == CashType.CNY);
            usaIconDiscount.SetActive(cash == CashType.USD);
        }
    }
}
