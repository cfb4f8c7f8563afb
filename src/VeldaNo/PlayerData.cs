/*
 * Holds player account data: profile, partners, avatar, shortcut settings and scenario, title and
 * ghost car records. Seven PlayerProfile properties wrap backing fields and raise
 * OnValueChangedAction after each set, so listeners see every change made through them. UpdateCoin
 * applies coin fields from a server JSON message only when the message's ark_id matches the
 * logged-in player's ArkId on LobbyClient. Avatar builds icon, clothing and store product names
 * from its id and skin, using "girl" in the id to pick the gender prefix.
 */
using System.Collections.Generic;
using ValriZo;
using System;

namespace VeldaNo
{
    public class PartnerProfile
    {
        /// <summary>
        /// Shared cap for partner levels, separate from CarProfile.MaxLevel.
        /// </summary>
        public static int MaxLevel = 5;

        public string Id;
        public int Level;
        public int Exp;
    }

    public class PlayerProfile
    {
        public string ArkId;
        public string Name;
        public string raw_name;
        public PlayerRank Ranking;
        public int RankingExp;
        public List<string> RaceListCar;
        public List<string> RaceListPartner = new List<string>();
        public string TeamId;
        public string[] Titles;
        public int DefeatLocalRace;
        public int DefeatGlobalRace;
        public int WinLocal;
        public int WinSingle;
        public int WinDouble;
        public int WinFour;
        public float Milage;
        public int TrophyGold;
        public int TrophySilver;
        public int TrophyCopper;
        public int SD4DefeatLocal;
        public int SD4DefeatGlobal;
        public string location;
        public string titleCurrent;
        public int sdCoin;
        public int sdCoinConsume;
        public int diamond;
        public int diamond_Consume;
        public long diamond_accu;
        public int dd_coin;
        public Avatar Avatar;
        public int VipLv;
        public int VipPoint;
        public Dictionary<string, PartnerProfile> Partners;
        public ShortCutInfo ShortCut = new ShortCutInfo();
        public ScenarioInfo ScenarioInfo = new ScenarioInfo();
        public string Partner = string.Empty;
        public string Bgm;

        /// <summary>
        /// Raised with the whole profile after any wrapped property is set. Writing the lowercase
        /// backing fields directly skips it.
        /// </summary>
        public event Action<PlayerProfile> OnValueChangedAction;

        /// <summary>
        /// Each wrapped property follows the same pattern: store the value, then notify. A set
        /// raises the event even when the value is unchanged.
        /// </summary>
        public int SDCoin
        {
            get { return sdCoin; }
            set
            {
                sdCoin = value;
                if(OnValueChangedAction != null)
                    OnValueChangedAction(this);
            }
        }

        public int Diamond
        {
            get { return diamond; }
            set
            {
                diamond = value;
                if(OnValueChangedAction != null)
                    OnValueChangedAction(this);
            }
        }

        public int Diamond_Consume
        {
            get { return diamond_Consume; }
            set
            {
                diamond_Consume = value;
                if(OnValueChangedAction != null)
                    OnValueChangedAction(this);
            }
        }

        public long Diamond_accu
        {
            get { return diamond_accu; }
            set
            {
                diamond_accu = value;
                if(OnValueChangedAction != null)
                    OnValueChangedAction(this);
            }
        }

        public int DD_coin
        {
            get { return dd_coin; }
            set
            {
                dd_coin = value;
                if(OnValueChangedAction != null)
                    OnValueChangedAction(this);
            }
        }

        public string TitleCurrent
        {
            get { return titleCurrent; }
            set
            {
                titleCurrent = value;
                if (OnValueChangedAction != null)
                    OnValueChangedAction(this);
            }
        }

        public string Location
        {
            get { return location; }
            set
            {
                location = value;
                if (OnValueChangedAction != null)
                    OnValueChangedAction(this);
            }
        }

        /// <summary>
        /// Messages for another ark_id are ignored. Each coin key is applied only when present, so
        /// a missing key keeps the old value. Every applied key raises the event on its own, up to
        /// four times per message. Diamond_accu is not updated here.
        /// </summary>
        public void UpdateCoin(JSON json)
        {
            string id = json.ToString("ark_id");
            if (id != ISingleton<LobbyClient>.Inst.LandeTo.ArkId) return;

            if (json.fields.ContainsKey(AccountCoinType.sDCoin.ToString()))
                SDCoin = json.ToInt(AccountCoinType.sDCoin.ToString());

            if (json.fields.ContainsKey(AccountCoinType.diamond.ToString()))
                Diamond = json.ToInt(AccountCoinType.diamond.ToString());

            if (json.fields.ContainsKey(AccountCoinType.diamond_consume.ToString()))
                Diamond_Consume = json.ToInt(AccountCoinType.diamond_consume.ToString());

            if (json.fields.ContainsKey(AccountCoinType.dd_coin.ToString()))
                DD_coin = json.ToInt(AccountCoinType.dd_coin.ToString());
        }
    }

    public class Avatar
    {
        public string ID;
        public string Hair;
        public string Eye;
        public string Skin;
        public string PhotoFrame;

        /// <summary>
        /// Fills all five avatar fields, overwriting earlier values.
        /// </summary>
        public void Setup(JSON json)
        {
            Hair = json.ToString("hair");
            Eye = json.ToString("eye");
            ID = json.ToString("id");
            Skin = json.ToString("skin");
            PhotoFrame = json.ToString("photoframe");
        }

        /// <summary>
        /// Joins ID and the lowercased Skin with an underscore. Skin must be set, for example by
        /// Setup, before calling.
        /// </summary>
        public string GetIconName()
        {
            return ID + "_" + Skin.ToLower();
        }

        /// <summary>
        /// Removes the gender's skin prefix from itemID, lowercases the rest and puts ID in front.
        /// For example, ID "girl01" with "Girl_Skin_Tshirt_01" gives "girl01_tshirt_01".
        /// </summary>
        public string GetClothingIdName(string itemID)
        {
            var key = string.Empty;

            if (GetGenderIsGirl(ID))
                key = ID + itemID.Replace("Girl_Skin", string.Empty).ToLower();
            else
                key = ID + itemID.Replace("Boy_Skin", string.Empty).ToLower();

            return key;
        }

        public string GetDefaultStoreProductId()
        {
            if (GetGenderIsGirl(ID))
                return "Girl_Skin_Tshirt_01";
            else
                return "Boy_Skin_Tshirt_01";
        }

        /// <summary>
        /// Puts the gender prefix in front of Skin without changing its case, unlike GetIconName.
        /// </summary>
        public string GetStoreProductId()
        {
            var productId = string.Empty;
            if (GetGenderIsGirl(ID))
                productId = "Girl_Skin_" + Skin;
            else
                productId = "Boy_Skin_" + Skin;
            return productId;
        }

        /// <summary>
        /// The match is case-sensitive, so only a lowercase "girl" in the id counts as girl; every
        /// other id is treated as boy.
        /// </summary>
        public bool GetGenderIsGirl(string id)
        {
            return id.Contains("girl");
        }
    }

    public class ShortCutInfo
    {
        public bool Enable;
        public bool Tuning;
        public GameMode GameMode;
        public bool CarSelect;
        public string DefaultCar;
        public bool UseGearType;
        public GearMode GearType;
        public CameraMode Camera;
        public bool Graphics;
        public bool DriveAssist;
        public int FirstPersonHudStyleIdx;
        public bool TakePhoto;
        public bool ShowPlayerPhotoFront;
        public bool ShowPlayerPhotoBack;

        /// <summary>
        /// These private fields have no other use shown here beyond being copied by the
        /// constructor.
        /// </summary>
        private CameraMode camera;
        private bool isOpenCamera;
        private bool isZoomInCamera;

        /// <summary>
        /// Passing null gives all defaults. Otherwise every field, including the three private
        /// camera fields, is copied, so a new field must also be added here to survive copying.
        /// </summary>
        public ShortCutInfo(ShortCutInfo data = null)
        {
            if (data != null)
            {
                this.Enable = data.Enable;
                this.CarSelect = data.CarSelect;
                this.DefaultCar = data.DefaultCar;
                this.GearType = data.GearType;
                this.UseGearType = data.UseGearType;
                this.DriveAssist = data.DriveAssist;
                this.Tuning = data.Tuning;
                this.FirstPersonHudStyleIdx = data.FirstPersonHudStyleIdx;
                this.TakePhoto = data.TakePhoto;
                this.ShowPlayerPhotoFront = data.ShowPlayerPhotoFront;
                this.ShowPlayerPhotoBack = data.ShowPlayerPhotoBack;
                this.GameMode = data.GameMode;
                this.Camera = data.Camera;
                this.camera = data.camera;
                this.isOpenCamera = data.isOpenCamera;
                this.isZoomInCamera = data.isZoomInCamera;
                this.Graphics = data.Graphics;
            }
        }
    }

    /// <summary>
    /// Plain record for a title's id, type, name, how it is obtained and its target count.
    /// </summary>
    public class TitleUIInfo
    {
        public string Id;
        public TitleType Type;
        public string Name;
        public string GetWay;
        public int TargetTimes;
    }

    /// <summary>
    /// Plain record for the scenario's secretary, garage rank and performance choices.
    /// </summary>
    public class ScenarioInfo
    {
        public string Secretary;
        public string SecretarySkin;
        public int GarageRank;
        public string VictoryPerformance;
        public string BonusPerformance;
    }

    /// <summary>
    /// Plain record for a ghost car's score, ranking and cup counts.
    /// </summary>
    public class GhostCarInfo
    {
        public int Score;
        public int Ranking;
        public int CopperCup;
        public int SilverCup;
        public int GoldCup;
    }
}
