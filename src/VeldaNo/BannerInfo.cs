/*
 * Holds one banner entry read from a JSON object, where the "type" value decides whether the store
 * item fields are read too.
 */
using System;

namespace VeldaNo
{
    public class BannerInfo
    {
        public BannerType Type;
        public string ImgURL;
        public ItemType ItemType;
        public string ItemOwner;
        public string TargetID;

        public BannerInfo() { }

        public BannerInfo(JSON json)
        {
            Type = (BannerType)json.ToInt("type");
            ImgURL = json.ToString("img_url");
            // Only Store banners read item_type and item_owner, so other banner types keep the
            // default ItemType and a null ItemOwner.
            if(Type == BannerType.Store)
            {
                ItemType = (ItemType)json.ToInt("item_type");
                ItemOwner = json.ToString("item_owner");
            }
            TargetID = json.ToString("id");
        }
    }
}
