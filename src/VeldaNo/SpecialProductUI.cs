/*
 * Shows a general item product whose name is the item config entry formatted with the first item's
 * count. Its icon comes from the item config and is hidden when missing. Both RefreshUI overloads
 * use the normal price and Discount fields, and both show the item as not owned whatever IsOwn
 * holds.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class SpecialProductUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemID)
        {
            this.nameText.text = string.Format(UIConfigMgr.Inst.ItemConfig.GetName(itemID), data.Items[0].ItemCount);
        }

        protected override void setPictureImage(ProductProfile data, string itemID)
        {
            Sprite sprite = UIConfigMgr.Inst.ItemConfig.GetIcon<Sprite>(itemID);
            if (sprite != null)
            {
                this.pictureImg.sprite = sprite;
                this.pictureImg.enabled = true;
            }
            else
            {
                this.pictureImg.enabled = false;
            }
        }

        public override void RefreshUI()
        {
            if (this.data == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(this.data.ID))
            {
                return;
            }
            this.SetProductID(this.data.ID);
            // The parameterless refresh reuses the item id this item already holds instead of
            // taking a new one.
            this.SetID(this.ItemID);
            this.setName(this.data, this.data.Items[0].ItemID);
            this.setPictureImage(this.data, this.data.Items[0].ItemID);
            this.setPrice(this.data);
            this.SetLock(this.data.IsLock, this.data.UnlockNew, false);
            // The own-state arguments are fixed to the not-owned values here, whereas the car
            // items pass the product's IsOwn.
            this.SetOwn(false, false, true);
            this.SetTip(this.data.IsHint, this.data.IsNew, this.data.IsHot);
            // Any Discount other than 100 shows the discount price, and a nonzero TimerEndTime
            // switches the limit display on.
            this.SwitchDiscount(this.data.Discount != 100);
            this.SwitchLimit(this.data.TimerEndTime != 0L);
        }

        public override void RefreshUI(ProductProfile data, string itemId)
        {
            this.data = data;
            this.SetProductID(data.ID);
            this.SetID(itemId);
            this.setName(data, this.data.Items[0].ItemID);
            this.setPictureImage(data, this.data.Items[0].ItemID);
            this.setPrice(data);
            this.SetLock(data.IsLock, data.UnlockNew, false);
            this.SetOwn(false, false, true);
            this.SetTip(data.IsHint, data.IsNew, data.IsHot);
            this.SwitchDiscount(this.data.Discount != 100);
            this.SwitchLimit(this.data.TimerEndTime != 0L);
        }
    }
}
