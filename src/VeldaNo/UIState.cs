using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

#pragma warning disable 169
#pragma warning disable 649
#pragma warning disable 162

namespace VeldaNo
{
	[System.Serializable]
	public struct ItemTypeString
	{
		/// <summary>
		/// Inside VeldaNo this is VeldaNo.ItemType, not the global enum of the same name.
		/// </summary>
		public ItemType ItemType;
		public string String;
	}

	[System.Serializable]
	public struct ButtonString
	{
		public Button Button;
		public string String;
	}

	public enum BannerType
	{
		Bulletin,
		Store,
	}

	/// <summary>
	/// Inside this namespace EventType means this enum, hiding UnityEngine.EventType. It starts at
	/// 1, so 0 is no event.
	/// </summary>
	public enum EventType
	{
		Buy = 1,
		Unlock = 2,
	}

	public enum ItemType
	{
		Car = 1,
		Paint = 10,				//喷漆
		Pattern = 11,           //贴纸(圆形)
		Sticker = 12,           //贴纸(方形)
		Windshield = 13,        //贴纸(不规则)
		HeadLight = 20,			//头灯
		TailLight = 21,			//尾灯
		Wheel = 22,				//轮圈
		Caliper = 23,			//刹车
		Wing = 24,				//尾翼
		LEDPattern = 25,		//LED图案
		LEDColor = 26,			//LED颜色
		LicensePlate = 27,		//车牌
		Speedometer = 28,		//速度表
		Tachometer = 29,		//转速表
		TachometerStyle = 30,   //转速表式样

		VIP = 40,				//VIP
		Clothing = 41,			//服装
		HairColor = 42,			//发色
		EyeColor = 43,			//眼色
		VictoryDeclaration = 44,//胜利宣言
		CDAlbum = 45,			//CD专辑
		Buff = 46,				//N2O
		GhostCar = 47,			//幽灵车
		PhotoFrame = 48,		//照片框
		Special = 49,			//特殊

		VictoryIntro = 61,			//胜利演出宣言
		VictoryPerformance = 62,    //胜利演出
		Secretary = 63,				//秘书
		SecretarySkin = 64,			//秘书皮肤

		Diamond = 70,			//钻石
		SdCoin = 71,			//SdCoin
		DdCoin = 72,			//DdCoin

		// 新人快速加入战队赛
		Exchange_Car = 501,       //车
		/// <summary>
		/// Each Exchange_ value is its base item plus 500, e.g. Exchange_Paint 510 = Paint 10 +
		/// 500.
		/// </summary>
		Exchange_Paint = 510,               //喷漆
		Exchange_Decal = 511,               //贴纸(圆形)
		Exchange_Sticker = 512,             //贴纸(方形)
		Exchange_Glass = 513,               //玻璃花纹
		Exchange_HeadLight = 520,           //头灯
		Exchange_TailLight = 521,           //尾灯
		Exchange_Wheel = 522,               //轮圈
		Exchange_Wing = 524,                //尾翼
		Exchange_LEDPattern = 525,          //LED图案
		Exchange_LEDColor = 526,            //LED颜色
		Exchange_LicensePlate = 527,        //车牌
		Exchange_Speedometer = 528,         //速度表
		Exchange_Tachometer = 529,          //转速表
		Exchange_TachometerStyle = 530,     //转速表式样

		Exchange_Clothing = 541,            //服装
		Exchange_HairColor = 542,           //发色
		Exchange_EyeColor = 543,            //眼色
		Exchange_CDAlbum = 545,             //CD专辑
		Exchange_Buff = 546,                //N2O
		Exchange_GhostCar = 547,            //幽灵车
		Exchange_PhotoFrame = 548,          //照片框
		Exchange_Special = 549,             //特殊


		Exchange_VictoryPerformance = 562,       //胜利演出
		Exchange_Secretary = 563,         //秘书
		Exchange_SecretarySkin = 564,     //秘书皮肤

		UnitCard = 80,
		NavigatorCard = 81,
	}

	public enum GameSettingType
	{
		Shortcut,
		RaceCar,
	}

	public enum CashType
	{
		None = 0,
		USD = 1,
		TWD = 2,
		MYR = 3,
		CNY = 4,
		JPY = 5
	}

	public enum CameraMode
	{
		Close,
		Open,
		ZoomIn
	}

	public enum GameMode
	{
		FreeRace,
		StoryMode,
		LocalRace,
		TimeAttack,

		GlobalRace,	//全球赛
		TeamChallenge,	//战队挑战赛
	}

	/// <summary>
	/// Values equal the number of draws, so casting to int gives the count (Ten is 10).
	/// </summary>
	public enum GachaNum : byte
	{
		None = 0,
		One = 1,
		Ten = 10
	}
	public enum GachaRare : byte
	{
		/// <summary>
		/// Min aliases Blue (0) and Max is one past Rainbow, giving the half-open range 0 to 3.
		/// ToString of 0 may print Min or Blue.
		/// </summary>
		Min = 0,
		Blue = 0,
		Silver = 1,
		Gold = 2,
		Rainbow = 3,
		Max = 4
	}

	public enum Channel
	{
		IOS = 1,
		AndroidOfficailWebsite = 6,//(1+2+0+0+0+3)
		AndroidWechat = 11,
		GooglePlay = 13, //(1+3+0+0+0+9)
	}

	public enum GearMode
	{
		Auto,
		/// <summary>
		/// Same values as GearType (0, 17, 34), so casting between the two keeps each gear.
		/// </summary>
		MT2Shaft = 1 << 4 | 1,
		MT6Shaft = 1 << 5 | 2,
	}

	public enum CarSelectType
	{
		Default = 0,
		VIP = 1,//VIP车
		AppLogin = 2,//应用登陆相关的
		Trial = 3,//试驾车
		TeamFullLv = 4,	//战队满级
		Null = 5,	//老服车
		Once = 6,
	}

	/// <summary>
	/// Hides the global CarType inside VeldaNo. It uses the same numbering as CarSelectType 0 to
	/// 4 and SpecialCarType; Null (5) has no counterpart here.
	/// </summary>
	public enum CarType
	{
		Default,
		VIP,			//VIP车
		AppLogin,		//应用登陆相关的
		Trial,			//试驾车
		TeamLevelMax,	//战队满级车
	}

	/// <summary>
	/// Values are implicit and consecutive, so inserting a member renumbers everything after it.
	/// Anything that keeps these as ints would then mismatch.
	/// </summary>
	public enum Data
	{
		None = 0,

		#region StaticData
		News,
		BannerByNews,
		BannerByStore,
		Rank,
		#endregion

		#region UserData
		// 邮件
		Mail,
		// 玩家信息
		PlayerProfile,
		// 称号
		Title,
		// 地域
		Location,
		TimingGrade,
		FreeRaceGrade,
		GlobalWinGrade,

		// 爱车
		PlayerCars,
		RacingCars,
		// 售卖爱车
		SaleCars,
		// 售卖外观零件
		SaleOutward,
		// 售卖换装零件
		SaleOutfit,
		// 售卖钻石
		SaleDiamond,

		// 拥有的NPC
		Partners,
		// 参赛的NPC
		RacingPartners,

		// 剧情
		Stage,

		//用户包含的物品
		OwnCarOutfit,

		SalePaint,              //售卖中的喷漆
		SalePattern,            //售卖中的贴纸(圆形)
		SaleSticker,            //售卖中的贴纸(方形)
		SaleWindshield,         //售卖中的贴纸(不规则)
		SaleHeadLight,          //售卖中的前灯
		SaleTailLight,          //售卖中的后灯
		SaleWheel,              //售卖中的轮毂
		SaleCaliper,            //售卖中的刹车
		SaleWing,               //售卖中的尾翼
		SaleLEDPattern,         //售卖中的LED图案
		SaleLEDColor,           //售卖中的LED颜色
		SaleLicensePlate,       //售卖中的车牌
		SaleSpeedometer,        //售卖中的速度表
		SaleTachometer,         //售卖中的转速表
		SaleSecretary,          //售卖中的秘书
		SaleVictoryPerformance, //售卖中的胜利演出
		SaleBonusPerformance,   //售卖中的原创奖励演出

		OwningPaint,            //拥有的喷漆
		OwningPattern,          //拥有的贴纸(圆形)
		OwningSticker,          //拥有的贴纸(方形)
		OwningWindshield,       //拥有的贴纸(不规则)
		OwningHeadLight,        //拥有的前灯
		OwningTailLight,        //拥有的后灯
		OwningWheel,            //拥有的轮圈
		OwningCaliper,          //拥有的刹车
		OwningWing,             //拥有的尾翼
		OwningLEDPattern,       //拥有的LED图案
		OwningLEDColor,         //拥有的LED颜色
		OwningLicensePlate,     //拥有的车牌
		OwningSpeedometer,      //拥有的速度表
		OwningTachometer,       //拥有的转速表


		//兄弟会数据
		TeamConfig,				//兄弟会设置
		MyTeamInfo,				//我在4.5当中的兄弟会
		MyTeamMemberInfo,		//我在4.5的兄弟会成员信息
		TeamLogoList,			//兄弟会logo选择列表
		TeamMemberList,			//兄弟会成员列表
		TeamPendingList,		//兄弟会审核成员列表
		TeamChallenge,			//兄弟会挑战赛
		GhostCar,				//幽灵车
		SaleClothing,           //售卖中的衣服
		SalePhotoFrame,			//照片裱框
		SaleCDAlbum,			//CD专辑
		SaleBuff,				//N2O
		SaleSpecial,			//特殊
		SaleSecretarySkin,		//秘书皮肤
		SaleVIP,				//VIP
		ConsumeItem,			//消耗品
		StoreInfo,				//商品信息
		Buff,					//Buff信息
		VipInfo,				//Vip信息
		#endregion

		Gacha,					//抽取

		#region 新手快速加入战队的购买与发放界面
		SaleExchange_Car,                   //车
		SaleExchange_Paint,                 //喷漆
		SaleExchange_Decal,                 //贴纸(圆形)
		SaleExchange_Sticker,               //贴纸(方形)
		SaleExchange_Glass,                 //玻璃花纹
		SaleExchange_HeadLight,             //头灯
		SaleExchange_TailLight,             //尾灯
		SaleExchange_Wheel,                 //轮圈
		SaleExchange_Wing,                  //尾翼
		SaleExchange_LEDPattern,            //LED图案
		SaleExchange_LEDColor,              //LED颜色
		SaleExchange_LicensePlate,          //车牌
		SaleExchange_Speedometer,           //速度表
		SaleExchange_Tachometer,            //转速表
		SaleExchange_TachometerStyle,       //转速表式样
		SaleExchange_Clothing,              //服装
		SaleExchange_HairColor,             //发色
		SaleExchange_EyeColor,              //眼色
		SaleExchange_CDAlbum,               //CD专辑
		SaleExchange_Buff,                  //N2O
		SaleExchange_GhostCar,              //幽灵车
		SaleExchange_PhotoFrame,            //照片框
		SaleExchange_Special,               //特殊
		SaleExchange_VictoryPerformance,    //胜利演出
		SaleExchange_Secretary,             //秘书
		SaleExchange_SecretarySkin,         //秘书皮肤
        SaleTachometerStyle,                //转速表样式
		#endregion
	}
}
