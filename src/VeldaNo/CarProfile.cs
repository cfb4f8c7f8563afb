/*
 * Defines a car's stored profile, its outfit part ids and its entries in the car selection list.
 * The static caps set the top value for each upgrade track, and two static checks compare a
 * profile's Upgrades against them. Outfit profiles can be copied field by field into another
 * instance. Selection items turn their raw Own flag and Type string into a bool and a
 * CarSelectType.
 */
using System;
using System.Collections.Generic;

namespace VeldaNo
{
    public class CarProfile
    {
        /// <summary>
        /// Static fields are shared across all profiles, and the max checks below read them on each
        /// call, so changing one changes every later check.
        /// </summary>
        public static int MaxLevel = 30;
        public static int MaxEngine = 10;
        public static int MaxGearBox = 5;
        public static int MaxTire = 4;
        public static int MaxBrake = 5;
        public static int MaxHardness = 5;
        public static int MaxLightening = 5;
        public static int MaxGeneralTuning = 3;
        public static int N2OMax = 4;

        public static int StoryRoundMax = 2;
        /// <summary>
        /// StoryStageMax equals StoryChapterMax times StoryStagePerChapter: 12 × 5 = 60.
        /// </summary>
        public static int StoryChapterMax = 12;
        public static int StoryStageMax = 60;
        public static int StoryStagePerChapter = 5;

        /// <summary>
        /// Returns true only when all seven non-N2O upgrade counters exactly equal their caps. With
        /// includeN2O set, the result then also depends on IsN2OLevelMax. A null profile returns
        /// false.
        /// </summary>
        public static bool IsCarUpgradeMax(CarProfile carProfile, bool includeN2O = true)
        {
            if (carProfile != null)
            {
                if (carProfile.Upgrades.Engine == MaxEngine &&
                    carProfile.Upgrades.GearBox == MaxGearBox &&
                    carProfile.Upgrades.Tire == MaxTire &&
                    carProfile.Upgrades.Brake == MaxBrake &&
                    carProfile.Upgrades.Hardness == MaxHardness &&
                    carProfile.Upgrades.Lightening == MaxLightening &&
                    carProfile.Upgrades.GeneralTuning == MaxGeneralTuning)
                {
                    // Passing includeN2O as false lets a car count as maxed while its N2O tracks
                    // are still below N2OMax.
                    if (includeN2O)
                        return IsN2OLevelMax(carProfile);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// All four N2O counters must equal the single N2OMax cap. For example, Average 4, Capacity
        /// 4, Efficiency 4 and Power 3 returns false. A null profile also returns false.
        /// </summary>
        public static bool IsN2OLevelMax(CarProfile carProfile)
        {
            if (carProfile != null)
            {
                var upgrade = carProfile.Upgrades;
                if (upgrade.N2OAverage == N2OMax &&
                    upgrade.N2OCapacity == N2OMax &&
                    upgrade.N2OEfficiency == N2OMax &&
                    upgrade.N2OPower == N2OMax)
                {
                    return true;
                }
            }
            return false;
        }

        public string ModelName;
        public CarType CarType;
        public DriveMode DriveMode;
        public int GearNum;
        public int Level;
        public int Exp;
        public int LimitSpeedPoint;
        public int ControlPoint;
        public int PowerPoint;
        public string LicenseNumber;
        public N2OType N2OCurrent;
        public TransmissionType TransmissionCurrent;
        /// <summary>
        /// Upgrades is read directly by both static max checks, so they see whatever values this
        /// holds.
        /// </summary>
        public CarUpgrade Upgrades = default(CarUpgrade);
        /// <summary>
        /// Story progress starts at round 1; StoryRoundMax caps it at 2.
        /// </summary>
        public int StoryRound = 1;
        public Dictionary<string, CarRecord> Stories = new Dictionary<string, CarRecord>();
        public Dictionary<string, PartnerProfile> Partners = new Dictionary<string, PartnerProfile>();
        public CarOutfitIDProfile DefaultOutfitIDProfile;
        public List<CarOutfitIDProfile> OutfitIDProfileList;

        public List<string> RaceListPartner;
    }

    [Serializable]
    public class CarOutfitIDProfile
    {
        public string Paint;
        public string Decal;
        public string Sticker;
        public string Glass;
        public string HeadLight;
        public string TailLight;
        public string Wheel;
        public string LEDColor;
        public string Speedometer;
        public string Tachometer;
        public string TachometerStyle;
        public string LicensePlate;
        public string LEDPattern;
        public string Wing;
        public string Caliper;

        /// <summary>
        /// Copies each of the fifteen part id references onto target, overwriting what target had.
        /// The target must be non-null, and any new part field has to be added here to be copied.
        /// </summary>
        public void CopyDataTo(CarOutfitIDProfile target)
        {
            target.Paint = Paint;
            target.Decal = Decal;
            target.Sticker = Sticker;
            target.Glass = Glass;
            target.HeadLight = HeadLight;
            target.TailLight = TailLight;
            target.Wheel = Wheel;
            target.LEDColor = LEDColor;
            target.Speedometer = Speedometer;
            target.Tachometer = Tachometer;
            target.TachometerStyle = TachometerStyle;
            target.LicensePlate = LicensePlate;
            target.LEDPattern = LEDPattern;
            target.Wing = Wing;
            target.Caliper = Caliper;
        }
    }

    public class CarSelectItem
    {
        public string CarName;
        public int Own;
        public string Type;
        public int Counts;
        public int Time;

        /// <summary>
        /// Only an Own value of exactly 1 counts as owned; 0, 2 or any other number returns false.
        /// </summary>
        public bool GetIsOwn()
        {
            var isOwn = false;
            if (Own == 1)
                isOwn = true;
            return isOwn;
        }

        /// <summary>
        /// A null Type gives Null. Otherwise the first enum whose integer value, as text, appears
        /// in the lowercased Type wins, tested in the order Default, VIP, AppLogin, Trial,
        /// TeamFullLv, Once. If none match, the result stays Default unless Type contains "null",
        /// in which case it is Null.
        /// </summary>
        public CarSelectType GetType()
        {
            var showType = CarSelectType.Default;
            if (Type == null)
                return CarSelectType.Null;
            if (Type.ToLower().Contains(((int) CarSelectType.Default).ToString()))
                showType = CarSelectType.Default;
            else if (Type.ToLower().Contains(((int) CarSelectType.VIP).ToString()))
                showType = CarSelectType.VIP;
            else if (Type.ToLower().Contains(((int) CarSelectType.AppLogin).ToString()))
                showType = CarSelectType.AppLogin;
            else if (Type.ToLower().Contains(((int) CarSelectType.Trial).ToString()))
                showType = CarSelectType.Trial;
            else if (Type.ToLower().Contains(((int) CarSelectType.TeamFullLv).ToString()))
                showType = CarSelectType.TeamFullLv;
            else if (Type.ToLower().Contains(((int) CarSelectType.Once).ToString()))
                showType = CarSelectType.Once;
            else if (Type.ToLower().Contains(CarSelectType.Null.ToString().ToLower()) || string.IsNullOrEmpty(Type))
                showType = CarSelectType.Null;
            return showType;
        }
    }
}
