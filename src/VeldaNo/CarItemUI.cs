/*
 * Displays a car product, taking the name, icon and style from the first entry of the product's
 * Items rather than from the item id passed in. Both RefreshUI overloads run the same sequence of
 * product id, name, picture, lock, own, tip, price, discount and limit updates. The parameterless
 * one redraws the stored data, while the other stores new data first. Both use setPrice2 and
 * Discount2 instead of the setPrice and Discount used by the special and VIP products.
 */
namespace VeldaNo
{
	using ValriZo;
	using UnityEngine;
	using UnityEngine.UI;

	public class CarItemUI : IBaseItemUI
    {
        public CarInfo.StyleType Style;
        
		public ProductProfile Data
		{
			get
			{
				return this.data;
			}
		}

		protected override void setName(ProductProfile data, string itemId)
		{
            if (string.IsNullOrEmpty(itemId))
            {
                return;
            }
            this.nameText.text = UIConfigMgr.Inst.CarUIConfig.GetName(itemId);
            // Style is public and is set here as a side effect of naming, read from the car info
            // config rather than the car UI config.
            this.Style = UIConfigMgr.Inst.CarInfoConfig.GetInfo(itemId).Style;
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return;
            }
            this.pictureImg.sprite = UIConfigMgr.Inst.CarUIConfig.GetIcon<Sprite>(itemId);
            this.pictureImg.enabled = (this.pictureImg.sprite != null);
            // SetNativeSize resizes the image to the sprite's own pixel size, so the slot's size
            // follows each car icon's dimensions.
            this.pictureImg.SetNativeSize();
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
            this.setName(this.data, this.data.Items[0].ItemID);
            this.setPictureImage(this.data, this.data.Items[0].ItemID);
            this.SetLock(this.data.IsLock, this.data.UnlockNew, false);
            // The parameterless refresh passes IsEquip as the equipped flag, while the other
            // overload passes false.
            this.SetOwn(this.IsEquip, this.data.IsOwn, !this.data.IsOwn);
            this.SetTip(this.data.IsHint, this.data.IsNew, this.data.IsHot);
            this.setPrice2(this.data);
            this.SwitchDiscount(this.data.Discount2 != 100);
            this.SwitchLimit(this.data.TimerEndTime != 0L);
        }

        public override void RefreshUI(ProductProfile data, string itemId)
        {
            this.data = data;
            this.SetProductID(data.ID);
            this.SetID(itemId);
            this.setName(data, this.data.Items[0].ItemID);
            this.setPictureImage(data, this.data.Items[0].ItemID);
            this.SetLock(data.IsLock, data.UnlockNew, false);
            this.SetOwn(false, data.IsOwn, !data.IsOwn);
            this.SetTip(data.IsHint, data.IsNew, data.IsHot);
            this.setPrice2(this.data);
            this.SwitchDiscount(this.data.Discount2 != 100);
            this.SwitchLimit(this.data.TimerEndTime != 0L);
        }
    }
}
