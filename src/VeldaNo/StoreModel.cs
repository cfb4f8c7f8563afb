/*
 * Parses a store product from server JSON into ProductProfile: prices in two currencies, ownership
 * and display flags, contained and free items, paints and the IAP id. Parsing finishes by calling
 * ParsingProductProfileCountSelectAry, which parses each count_select_list entry as a full
 * ProductProfile of its own. This recursion lets one product offer several quantity options.
 */
using System;
using ValriZo;

namespace VeldaNo
{
	public class ProductProfileCount
	{
		public ProductProfile[] ProductProfileCountSelectAry;
	}

	[Serializable]
	public class ProductProfile
	{
		/// <summary>
		/// Values start at 1, so a missing or zero currency maps to no named member.
		/// </summary>
		public enum PriceType
		{
			// 1：单车币 2：钻石 3：当当币 4：RM
			SDCoin = 1,
			Diamond,
			DDCoin,
			Cash
		}

		/// <summary>
		/// Inside ProductProfile, the name ItemInfo refers to this nested class, not
		/// VeldaNo.ItemInfo.
		/// </summary>
		[Serializable]
		public class ItemInfo
		{
			public string ItemID;
			public int ItemCount;
			public int ItemAdded;
		}

		[Serializable]
		public class FreebieItem
		{
			public string ItemID;
			public int ItemCount;
		}
		public string ID;
		public ItemType Type;
		public PriceType PriceCategory;
		public float Price;
		public int Discount;
		public float Sale;
		public ItemInfo[] Items;
		public string[] SellingPaints;
		public string IAPProductID;
		public bool IsOwn;
		public int IsOwnCount;
		public bool IsLock;
		public bool IsNew;
		public bool IsHot;
		public bool UnlockNew;
		public bool IsHint;
		public long TimerEndTime;
		public FreebieItem[] FreebieItems;

		//第二种货币
		public PriceType PriceCategory2;
		public int Price2;
		public int Discount2;
		public int Sale2;

		public ProductProfileCount productProfileCount;

		public void Parsing(JSON json)
		{
			this.ID = json.ToString ("id");
			this.PriceCategory = (PriceType)json.ToInt ("currency");
			this.Price = json.ToFloat ("price");
			this.Discount = json.ToInt ("discount");
			this.Sale = json.ToFloat ("sale");
			// IsOwn is true for any count of 1 or more, while the other flags need exactly 1.
			this.IsOwn = json.ToInt ("isOwn") >= 1 ? true : false;
			this.IsOwnCount = json.ToInt ("isOwn");
			this.IsLock = json.ToInt ("isLock") == 1 ? true : false;
			this.IsNew = json.ToInt ("isNew") == 1 ? true : false;
			this.IsHot = json.ToInt ("isHot") == 1 ? true : false;
			this.UnlockNew = json.ToInt ("unlockNew") == 1 ? true : false;
			this.IsHint = json.ToInt ("isHint") == 1 ? true : false;
			this.TimerEndTime = json.ToInt64 ("timer_end_time");

			this.Type = (ItemType)json.ToInt ("type");
			JSON[] obj1 = json.ToArray<JSON>("content");
			ItemInfo[] objArray1 = new ItemInfo[obj1.Length];
			for (int index = 0; index < obj1.Length; ++index) {
				ProductProfile.ItemInfo itemInfo = new ProductProfile.ItemInfo();
				itemInfo.ItemID = obj1[index].ToString("itemID");
				itemInfo.ItemCount = obj1[index].ToInt("itemCount");
				// addCount is optional, and ItemAdded stays 0 when it is missing.
				if (obj1[index].fields.ContainsKey("addCount"))
				{
					itemInfo.ItemAdded = obj1[index].ToInt("addCount");
				}

				objArray1[index] = itemInfo;
			}

			this.Items = objArray1;

			JSON[] obj2 = json.ToArray<JSON>("freebie");
			FreebieItem[] objArray2 = new FreebieItem[obj2.Length];
			for (int index = 0; index < obj2.Length; ++index)
			{
				ProductProfile.FreebieItem itemInfo = new ProductProfile.FreebieItem();
				itemInfo.ItemID = obj2[index].ToString("itemID");
				itemInfo.ItemCount = obj2[index].ToInt("itemCount");
				objArray2[index] = itemInfo;
			}
			this.FreebieItems = objArray2;

			// The second price comes from a nested currency2 object; unlike the float Price and
			// Sale, its price and sale are read as integers.
			JSON jsonTemp = json.ToJSON ("currency2");
			this.PriceCategory2 = (PriceType)jsonTemp.ToInt ("currency");
			this.Price2 = jsonTemp.ToInt ("price");
			this.Discount2 = jsonTemp.ToInt ("discount");
			this.Sale2 = jsonTemp.ToInt ("sale");

			this.SellingPaints = json.ToArray<string>("car_paint");
			this.IAPProductID = json.ToString ("product_id");

			ParsingProductProfileCountSelectAry (json);
		}

		/// <summary>
		/// Always replaces productProfileCount. A null or empty list leaves its array null. Each
		/// entry is parsed with Parsing, so nested entries can hold their own count lists.
		/// </summary>
		public void ParsingProductProfileCountSelectAry(JSON json)
		{
			productProfileCount = new ProductProfileCount ();
			JSON[] objProduct = json.ToArray<JSON>("count_select_list");

			if (objProduct != null && objProduct.Length > 0) {

				productProfileCount.ProductProfileCountSelectAry = new ProductProfile[objProduct.Length];
		
				for (int index = 0; index < objProduct.Length; ++index) {

					productProfileCount.ProductProfileCountSelectAry [index] = new ProductProfile ();
					productProfileCount.ProductProfileCountSelectAry [index].Parsing (objProduct [index]);
				}
			}
		}
	}
}
