/*
 * Keeps a list of store ids for each item type, with a flag per id telling whether that store's
 * tab should show a hint. SetTabHitLog records a flag taken from a product list, and GetTabHitLog
 * reads it back. UpdateStoreInfo reconciles the records with DataMgr.StoreInfo.TotalStoreHint2 and
 * drops types no longer in it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ValriZo;
using VeldaNo;

namespace VeldaNo
{
	public class TabHintHandler : ISingleton<TabHintHandler>
	{
		private Dictionary<ItemType, List<DataLog>> DataDics = new Dictionary<ItemType, List<DataLog>>();

		/// <summary>
		/// One record per store id within a type; SetTabHitLog never adds a second record for an id
		/// already present.
		/// </summary>
		public class DataLog
		{
			public string id;
			public bool HasHit;
		}

		//ItemType type：產品類型
		//string id：當前商店名稱(dedecaleida01_day18)
		//List<ProductProfile> list：當前商店所有產品資訊
		public void SetTabHitLog(ItemType type, string id, List<ProductProfile> list)
		{
			//若無資料，則return；表示目前該商店並無商品上架
			if (list == null)
			{
				return;
			}

			// Set when any product has IsHint; an empty list records false.
			bool IsHinting = false;//確保沒有被重複新增
			for (int i = 0; i < list.Count; i++) //迴圈：取當前商店每個產品
			{
				if (list[i].IsHint) //該產品有打星
				{
					IsHinting = true;
					break;
				}
			}

			if (DataDics.ContainsKey(type))//已有相關的類別型別
			{
				if (DataDics.TryGetValue(type, out var itemLists))
				{
					for (int i = 0; i < itemLists.Count; i++) //迴圈：取出相關型別的所有元素，itemLists[i]：該元素
					{
						if (itemLists[i].id == id)//該類別中有相同的元素
						{
							// An existing id is updated in place and the method returns, so no
							// duplicate is added.
							itemLists[i].HasHit = IsHinting;//不需再新增(打星) 直接設定
							return;
						}
					}
					itemLists.Add(new DataLog { id = id, HasHit = IsHinting});//設定框框元素
				}
			}
			else
			{
				List<DataLog> NewitemLists = new List<DataLog>();
				NewitemLists.Add(new DataLog { id = id, HasHit = IsHinting});//設定框框元素
				DataDics.Add(type, NewitemLists);
			}
		}

		//ItemType type：產品類型
		//string id：當前商店名稱(dedecaleida01_day18)
		//out bool result：該商店是否打星
		public bool GetTabHitLog(ItemType type, string id, out bool result)
		{
			bool HasFind = false; //是否有找到
			result = false;

			if (DataDics.ContainsKey(type)) //已有相關的類別型別
			{
				if (DataDics.TryGetValue(type, out var itemLists))
				{
					for (int i = 0; i < itemLists.Count; i++) //取出元素
					{
						// The loop does not stop at a match, so with repeated ids the last
						// record's flag would be returned.
						if (itemLists[i].id == id) //itemLists[i]：格式(dedecaleida01_day18)
						{
							HasFind = true;
							result = itemLists[i].HasHit;//HasHit = false，則不打星
						}
					}
				}
			}

			// False means no record was found, in which case result is also false.
			return HasFind;//找到了，回傳true
		}

		//若是現在的商店已下架，則刪除相關類型的列表
		public void UpdateStoreInfo()
		{
			if (ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreHint2 == null)
			{
				return;
			}

			// Types are collected here and removed after the foreach, since removing from a
			// Dictionary while enumerating it throws.
			List<ItemType> removeList = new List<ItemType>();

			//紀錄每個商品"現在上架的"所有檔名
			foreach (var pair in DataDics)
			{
				if (ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreHint2.ContainsKey(pair.Key))
				{
					switch (pair.Key)
					{
						case ItemType.HeadLight:
						case ItemType.TailLight:
						case ItemType.Wheel:
						case ItemType.Wing:
						case ItemType.LEDPattern:
						case ItemType.LEDColor:
						case ItemType.LicensePlate:
						case ItemType.Speedometer:
						case ItemType.Tachometer:
						case ItemType.TachometerStyle:
						case ItemType.Exchange_HeadLight:
						case ItemType.Exchange_TailLight:
						case ItemType.Exchange_Wheel:
						case ItemType.Exchange_Wing:
						case ItemType.Exchange_LEDPattern:
						case ItemType.Exchange_LEDColor:
						case ItemType.Exchange_LicensePlate:
						case ItemType.Exchange_Speedometer:
						case ItemType.Exchange_Tachometer:
						case ItemType.Exchange_TachometerStyle:
						case ItemType.Paint:
						case ItemType.Pattern:
						case ItemType.Sticker:
						case ItemType.Windshield:
						case ItemType.Exchange_Paint:
						case ItemType.Exchange_Decal:
						case ItemType.Exchange_Sticker:
						case ItemType.Exchange_Glass:
							if (DataDics.TryGetValue(pair.Key, out var itemLists))
							{
								for (int i = 0; i < itemLists.Count; i++)
								{
									// For the listed types a record is flagged only when its id
									// appears in that type's TotalStoreHint2 list. For example,
									// records A and B with the list [B] end as A false and B true.
									itemLists[i].HasHit = false;
									for (int j = 0; j < ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreHint2[pair.Key].Count; j++)
									{
										if (itemLists[i].id == ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreHint2[pair.Key][j])
										{
											itemLists[i].HasHit = true;
										}
									}
								}
							}
							break;
						default:
							if (DataDics.TryGetValue(pair.Key, out var _itemLists))
							{
								for (int k = 0; k < _itemLists.Count; k++)
								{
									// Any other type present in TotalStoreHint2 gets all of its
									// records flagged, whatever its list holds.
									_itemLists[k].HasHit = true;
								}
							}
							break;
					}
				}
				else
				{
					removeList.Add(pair.Key);
				}
			}

			for (int i = 0; i < removeList.Count; i++)
			{
				DataDics.Remove(removeList[i]);
			}
		}
	}
}
