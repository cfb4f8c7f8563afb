/*
 * Plain record of an item's display text: its ID, a name, three description strings and a get or
 * unlock note.
 */
using UnityEngine;

// 物品描述信息
public class ItemDescription
{
    public string ID;
	public string ItemName;                             // 物品名称
	public string ItemDescription0;                     // 物品说明0
    public string ItemDescription1;                     // 物品说明1
    public string ItemDescription2;                     // 物品说明2
	public string Description_Get_Unlock;               // 获得/解锁说明
}
