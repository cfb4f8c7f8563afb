/*
 * Serializable per-car save data: identity, level and tuning points, upgrades, the current and
 * saved outfits, and race records keyed by stage. Helpers derive values from these fields, such as
 * the boost name from the selected N2O type and its upgrade level, and whether the story's final
 * stages are all complete. Outfit parts are edited by field name through reflection on the
 * OutfitCurrent struct.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class CarProfile
{
    public string ProfileName;
    public CarProfileType Type;
    public string ModelName;
    public string LicenseNumber = string.Empty;
    public string Partner = string.Empty;
    public List<string> RaceListPartner = new List<string>();

    public GearType GearType = GearType.SixAxis;
    public int Level;
    public int Exp;

    public CarUpgrade Upgrades = new CarUpgrade();

    public CarOutfit OutfitCurrent = new CarOutfit();
    public List<CarOutfit> OutfitList = new List<CarOutfit>();

    public float Milage;

    public int LimitSpeedPoint;
    public int ControlPoint;
    public int PowerPoint;
    public int BuffMaxControlPoint;
    public int BuffMaxPowerPoint;
    public N2OType N2OCurrent;

    public TransmissionType TransmissionType;

    public int StoryRound = 1;

    public Dictionary<string, CarRecord> RecStoryMode = new Dictionary<string, CarRecord>();
    public Dictionary<string, CarRecord> RecFreeRace = new Dictionary<string, CarRecord>();
    public Dictionary<string, CarRecord> RecTimeAttack = new Dictionary<string, CarRecord>();
    public Dictionary<string, CarRecord> RecLocalRace = new Dictionary<string, CarRecord>();
    public Dictionary<string, CarRecord> RecGlobalRace = new Dictionary<string, CarRecord>();

    public Dictionary<string, PartnerInfo> Partners;

    public string BuyDateTime;

    public SpecialCarType CarType;
    public int UseCount;

    public static int MaxLevel = 30;
    public static int MaxAdjustPoint = 20;

    public const string CommonOutfitPrefix = "Default_";

    /// <summary>
    /// Stage keys that IsAllStageClear looks up in RecStoryMode.
    /// </summary>
    private string[] _finalStages = new string[] { "1201", "1202", "1203", "1204", "1205" };

    /// <summary>
    /// OutfitList, the record dictionaries, Milage, GearType, StoryRound and BuyDateTime are not
    /// copied and keep their defaults. The partner list and dictionary become new containers
    /// holding the same entries.
    /// </summary>
    public CarProfile Clone()
    {
        CarProfile newCar = new CarProfile();

        newCar.ProfileName = ProfileName;
        newCar.Type = Type;
        newCar.ModelName = ModelName;
        newCar.Level = Level;
        newCar.Exp = Exp;
        newCar.LimitSpeedPoint = LimitSpeedPoint;
        newCar.ControlPoint = ControlPoint;
        newCar.PowerPoint = PowerPoint;
        newCar.BuffMaxControlPoint = BuffMaxControlPoint;
        newCar.BuffMaxPowerPoint = BuffMaxPowerPoint;
        newCar.LicenseNumber = LicenseNumber;
        newCar.N2OCurrent = N2OCurrent;

        newCar.TransmissionType = TransmissionType;

        newCar.Upgrades = Upgrades;
        newCar.OutfitCurrent = OutfitCurrent;
        newCar.Partner = Partner;

        if (RaceListPartner != null)
        {
            newCar.RaceListPartner = new List<string>(RaceListPartner);
        }

        if (Partners != null)
        {
            newCar.Partners = new Dictionary<string, PartnerInfo>(Partners);
        }

        newCar.CarType = CarType;
        newCar.UseCount = UseCount;

        return newCar;
    }

    /// <summary>
    /// An index of -1, or one at or past the end of OutfitList, leaves OutfitCurrent as it is.
    /// </summary>
    public void SetOutfitCurrent(int outfitIndex)
    {
        if (outfitIndex != -1 && outfitIndex < OutfitList.Count)
        {
            OutfitCurrent = OutfitList[outfitIndex];
        }
    }

    public CarProfile CloneOutfitData()
    {
        CarProfile cloneCar = new CarProfile
        {
            ModelName = ModelName,
            LicenseNumber = LicenseNumber,
            OutfitCurrent = OutfitCurrent
        };

        return cloneCar;
    }

    /// <summary>
    /// Returns the upgrade level that matches the selected N2O type, or -1 when the type is none of
    /// the four handled ones.
    /// </summary>
    public int GetCurrentN2OLevel()
    {
        int info = -1;

        switch (N2OCurrent)
        {
            case N2OType.Average: info = Upgrades.N2OAverage; break;
            case N2OType.Capacity: info = Upgrades.N2OCapacity; break;
            case N2OType.Efficiency: info = Upgrades.N2OEfficiency; break;
            case N2OType.Power: info = Upgrades.N2OPower; break;
        }

        return info;
    }

    /// <summary>
    /// Uses the literal 20, the same value as MaxAdjustPoint; for example, LimitSpeedPoint 6 gives
    /// 14.
    /// </summary>
    public int GetAccelerationPoint()
    {
        return (20 - LimitSpeedPoint);
    }

    public void SetDefaultOutfitList()
    {
        OutfitList.Clear();
        OutfitList.Add(OutfitCurrent);
    }

    /// <summary>
    /// partType must name a public field of CarOutfit, or GetField returns null and the call
    /// throws. The struct is boxed so that SetValue changes that one box, which is then unboxed
    /// back into OutfitCurrent; calling SetValue on the field directly would change only a
    /// temporary copy.
    /// </summary>
    public void SetCarOutfitPart(string partType, string partName)
    {
        var field = OutfitCurrent.GetType().GetField(partType);
        object boxed = OutfitCurrent;
        field.SetValue(boxed, partName);
        OutfitCurrent = (CarOutfit)boxed;
    }

    /// <summary>
    /// Joins the enum name and the level, e.g. Power at level 3 gives "Power_3"; an unhandled type
    /// gives the suffix -1.
    /// </summary>
    public string GetBoostName()
    {
        return N2OCurrent.ToString("g") + "_" + GetCurrentN2OLevel();
    }

    /// <summary>
    /// Replaces everything up to the first underscore with the prefix, e.g. "Paint_Red" gives
    /// "Default_Red". With no underscore, IndexOf returns -1 and the whole name follows the prefix.
    /// </summary>
    public static string GetCommonOutfitName(string outfit)
    {
        int split = outfit.IndexOf("_");

        return CommonOutfitPrefix + outfit.Substring(split + 1, outfit.Length - split - 1);
    }

    /// <summary>
    /// True only from story round 2 on, and only when every final stage has a record in state
    /// Complete; a missing record counts as not cleared.
    /// </summary>
    public bool IsAllStageClear()
    {
        if (StoryRound >= 2)
        {
            CarRecord record;
            for (int i = 0; i < _finalStages.Length; ++i)
            {
                if (RecStoryMode.TryGetValue(_finalStages[i], out record))
                {
                    if (record.State != StoryStatusCode.Complete)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }
}
