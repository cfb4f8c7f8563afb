using UnityEngine;

/// <summary>
/// Values 1 to 15 are car parts and are mapped to names by ItemToCarPartName. The buff and special
/// values start at 96, and the comment arrows record an old number mapped to the current one.
/// </summary>
public enum ItemType
{
	ItemType_Begin = 0,
	Paint = 1,                                  // 喷漆
	Decal = 2,			                        // 贴花
	Glass = 3,			                        // 贴纸
	Sticker = 4,		                        // 车贴
	HeadLight = 5,		                        // 车头灯	
	TailLight = 6,		                        // 车尾灯
    Wheel = 7,                                  // 轮胎
	Caliper = 8,		                        // 卡钳
	Wing = 9,			                        // 尾翼
	LEDPattern = 10,	                        // LED样式
	LEDColor = 11,		                        // LED颜色
	LicensePlate = 12,	                        // 车牌
	Speedometer = 13,	                        // 速度表
	Tachometer = 14,	                        // 转速表			
	TachometerStyle = 15,                       // 转速表样式
	
	
	/// <summary>
	/// These numbers must stay in step with the matching string IDs in ConsumeItem.
	/// </summary>
	Buff_SdCoin_01 = 96,						// 金币加成 20% 1124 -> 96
	Buff_CarExp_01 = 97,						// 赛车经验加成 20% 1123 -> 97
	Buff_PartnerExp_01 = 98,					// 女伴经验加成 20% 1125 ->  98
	Buff_N2O_01 = 99,                                           // 氮气加成 20% 1126 -> 99
	Buff_CarAllMax_01 = 100,					// 机器全满 100% 1127 -> 100
	Special_CarLevel_30 = 101,					// 漩涡30 1128 -> 101 
	Special_PartnerLevel_5 = 102,				// 安琪拉5 1129 -> 102
	Special_PlayerRename = 103,					// 改名 1130	-> 103
	CarTrial = 104,							// 试驾	包编号1177 客户端编号104
	
	/// <summary>
	/// The Item_ values are separate codes from the part values 7 to 15 above and have no case in
	/// ItemToCarPartName.
	/// </summary>
	Item_1		    = 111,						// 轮胎
	Item_2		    = 112,						// 卡钳
	Item_3		    = 113,						// 尾翼
	Item_4		    = 114,						// LED样式
	Item_5		    = 115,						// LED颜色
	Item_6		    = 116,						// 车牌
	Item_7		    = 117,						// 速度表
	Item_8		    = 118,						// 转速表
	Item_9		    = 119,						// 转速表样式
	
	/// <summary>
	/// Takes the next value after Item_9, so it is 120.
	/// </summary>
	ItemType_End 	
}

public class Item
{
    public Item() 
    {
    }
    
    /// <summary>
    /// The returned name is the enum member name. Any value without a case, such as a buff, gives
    /// an empty string.
    /// </summary>
    public static string ItemToCarPartName(ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.Paint:       return "Paint";
            case ItemType.Decal:       return "Decal";
            case ItemType.Glass:       return "Glass";
            case ItemType.Sticker:     return "Sticker";
            case ItemType.HeadLight:   return "HeadLight";
            case ItemType.TailLight:   return "TailLight";
            case ItemType.Wheel:       return "Wheel";
            case ItemType.Caliper:     return "Caliper";
            case ItemType.Wing:        return "Wing";
            case ItemType.LEDPattern:  return "LEDPattern";
            case ItemType.LEDColor:    return "LEDColor";
            case ItemType.LicensePlate:return "LicensePlate";
            case ItemType.Speedometer: return "Speedometer";
            case ItemType.Tachometer:  return "Tachometer";
            case ItemType.TachometerStyle:  return "TachometerStyle";
        }
        return string.Empty;
    }
}
