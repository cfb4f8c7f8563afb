/*
 * Serializable player record holding identity, avatar, currencies, trophies, settings and team
 * data. Convert normalizes the avatar skin and copies Raw_Name into Name. SetSDCoin and SetDiamond
 * keep those two currencies between 0 and their static maxima. Clone builds a new profile that
 * deep-copies only the avatar and shares every other reference-typed field with its source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerProfile
{
    public string               Ark_ID = string.Empty;
    public string               Name = string.Empty;
    public string               Raw_Name = string.Empty;
    public string               TeamID = string.Empty;
    public AvatarPack           Avatar;

    /* ランキングはPVP用の指標。ランクは機体に設定された値をプレイヤーが        *
     * 所持し、それによって機体が使えるかどうか決まると思われる。              */
    public int                  Ranking;    //ランキング 1~1000

    public int                  TitleCurrent; // Placeから更新
    public int                  SDCoin;
    public int                  Diamond;
    public int                  DiamondAccu;
    public float                Milage;
    public int                  TrophyGold;
    public int                  TrophySilver;
    public int                  TrophyCopper;
    public PerspectiveType      Perspective;
    public int                  DefeatLocalRace;
    public int                  DefeatGlobalRace;
    public Dictionary<int, int> BuffExp;
    public Dictionary<int, int> BuffSDCoin;
    //相棒
    public int                  RankingEXP;
    //称号
    public List<bool>           Titles;
    public ShortCutSetting      ShortCut;
    public ScenarioInfo         ScenarioInfo;
    public List<string>         RaceListCar;
    public int                  SD4DefeatLocal;
    public int                  SD4DefeatGlobal;
    public bool                 isShowGuide;
    public NewAccountFreeContinueState NewAccountReward = NewAccountFreeContinueState.NoFreeContinue;
    public int                        AppLoginMachineReward = 1;
    public string               BGM = "bgm56";
    public int                  BGMVolume;


    //アイテム情報　Dictionary<Race_ID,Dictionary<"Consumption"/"Gained",Item_ID,Item_Num>>
    public Dictionary<int, Dictionary<string, Dictionary<string, int>>> Race_Item_List = null;

    public TeamInfo                   TeamInfo = new TeamInfo();

    /// <summary>
    /// The caps are mutable statics, so changing one affects every later clamp in all profiles;
    /// only SDCoinMax and DiamondMax are read in this class.
    /// </summary>
    public static int RankingMax = 58;
    public static int SDCoinMax = 99999999;
    public static int DiamondMax = 9999;
    public static int BuffExpMax = 99;
    public static int BuffSDCoinMax = 99;

    /// <summary>
    /// Avatar must be set, since it is dereferenced without a check. A null or empty skin becomes
    /// "tshirt_01" and any other skin is lower-cased, so "TShirt_02" becomes "tshirt_02"; Name is
    /// then overwritten with Raw_Name.
    /// </summary>
    public void Convert()
    {
        if (string.IsNullOrEmpty(this.Avatar.Skin))
        {
            this.Avatar.Skin = "tshirt_01";
        }
        else
        {
            this.Avatar.Skin = this.Avatar.Skin.ToLower();
        }
        this.Name = this.Raw_Name;
    }

    public void SetSDCoin(int coin)
    {
        // Clamps to 0..SDCoinMax: -5 stores 0, and 100000000 stores 99999999.
        this.SDCoin = Mathf.Clamp(coin, 0, SDCoinMax);
    }

    public void SetDiamond(int coin)
    {
        // Same clamp with DiamondMax: 12000 stores 9999.
        this.Diamond = Mathf.Clamp(coin, 0, DiamondMax);
    }

    /// <summary>
    /// Dictionaries, lists, ShortCut, ScenarioInfo and TeamInfo are shared, so editing them through
    /// the clone also changes the source. Raw_Name, Perspective and AppLoginMachineReward are not
    /// copied and keep the clone's initial values: empty, the enum's default and 1. A null target
    /// or target.Avatar throws.
    /// </summary>
    public static PlayerProfile Clone(PlayerProfile target)
    {
        return new PlayerProfile
        {
            Ark_ID = target.Ark_ID,
            Name = target.Name,
            TeamID = target.TeamID,
            Avatar = target.Avatar.GetCopy(),
            Ranking = target.Ranking,
            TitleCurrent = target.TitleCurrent,
            SDCoin = target.SDCoin,
            Diamond = target.Diamond,
            DiamondAccu = target.DiamondAccu,
            Milage = target.Milage,
            TrophyGold = target.TrophyGold,
            TrophySilver = target.TrophySilver,
            TrophyCopper = target.TrophyCopper,
            DefeatLocalRace = target.DefeatLocalRace,
            DefeatGlobalRace = target.DefeatGlobalRace,
            BuffExp = target.BuffExp,
            BuffSDCoin = target.BuffSDCoin,
            RankingEXP = target.RankingEXP,
            Titles = target.Titles,
            ShortCut = target.ShortCut,
            RaceListCar = target.RaceListCar,
            ScenarioInfo = target.ScenarioInfo,
            SD4DefeatLocal = target.SD4DefeatLocal,
            SD4DefeatGlobal = target.SD4DefeatGlobal,
            isShowGuide = target.isShowGuide,
            NewAccountReward = target.NewAccountReward,
            TeamInfo = target.TeamInfo,
            BGM = target.BGM,
            BGMVolume = target.BGMVolume,
            Race_Item_List = target.Race_Item_List
        };
    }
}
