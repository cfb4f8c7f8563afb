/*
 * Singleton holding the client's cached state for the player, garage, store, team and gacha
 * screens. Most fields are plain shared storage, and the property setters add the behaviour.
 * PlayerProfile moves its change handler to the new profile, mirrors it for WeChat logins and
 * seeds the racing car list. PlayerRacingCarsId writes back into the profile and raises an event,
 * and MyTeam flags the Buff data timer when the team changes. AddRaceCar edits the profile's race
 * list up to RaceCarMax and flags the RacingCars timer, and Reset clears the team state.
 */
using Ark;
using ValriZo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VeldaNo;

namespace VeldaNo
{
    public class DataMgr : ISingleton<DataMgr>
    {

        #region Player
        public List<LoginMethod> LoginMethods;

        private PlayerProfile playerProfile;
        public PlayerProfile PlayerProfile
        {
            get
            {
                return playerProfile;
            }
            set
            {
                // Removing the handler from the old profile keeps its later changes from raising
                // OnPlayerProfileChanged.
                if (playerProfile != null)
                {
                    playerProfile.OnValueChangedAction -= onPlayerProfileValueChanged;
                }

                playerProfile = value;

                // For WeChat logins the same profile is also kept as PlayerProfileOfWechat.
                if (ISingletonMonoDynamic<GameManager>.Inst.LoginType == LandeTo.LoginType.WeChat)
                {
                    playerProfileOfWechat = value;
                }

                if (playerProfile != null)
                {
                    if (playerProfile.RaceListCar != null)
                    {
                        // The field now refers to the profile's own RaceListCar list, not a copy.
                        // This writes the field directly, so OnUpdatePlayerRacingCarsId is not
                        // raised.
                        playerRacingCarsId = playerProfile.RaceListCar;
                    }

                    playerProfile.OnValueChangedAction += onPlayerProfileValueChanged;
                    // Raised once right away, so listeners see the newly set profile without
                    // waiting for a value change.
                    onPlayerProfileValueChanged(playerProfile);
                }
            }
        }

        public event Action<PlayerProfile> OnPlayerProfileChanged;

        private void onPlayerProfileValueChanged(PlayerProfile profile)
        {
            if (OnPlayerProfileChanged != null)
            {
                // Passes the current playerProfile, not the profile argument it received.
                OnPlayerProfileChanged(playerProfile);
            }
        }

        PlayerProfile playerProfileOfWechat;
        public PlayerProfile PlayerProfileOfWechat
        {
            get { return playerProfileOfWechat; }
            set
            {
                playerProfileOfWechat = value;

                if (ISingletonMonoDynamic<GameManager>.Inst.LoginType == LandeTo.LoginType.WeChat)
                {
                    // Writes the backing field directly and bypasses the PlayerProfile setter, so
                    // the change handler is not moved and OnPlayerProfileChanged is not raised.
                    playerProfile = value;
                }

            }
        }

        public List<CarProfile> PlayerCarProfileList;

        public event Action OnUpdatePlayerRacingCarsId;

        List<string> playerRacingCarsId = null;
        public List<string> PlayerRacingCarsId
        {
            get
            {
                return playerRacingCarsId;
            }
            set
            {
                playerRacingCarsId = value;
                
                // The list is written back to the profile only when both are non-null. The event
                // is raised in every case, including null.
                if (playerProfile != null && playerRacingCarsId != null)
                {
                    playerProfile.RaceListCar = playerRacingCarsId;
                }

                if (OnUpdatePlayerRacingCarsId != null)
                {
                    OnUpdatePlayerRacingCarsId();
                }
            }
        }

        public event Action OnUpdateRacingPartnersId;
        Dictionary<string, List<string>> playerRacingPartnersId = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> PlayerRacingPartnersId
        {
            get
            {
                return playerRacingPartnersId;
            }
            set
            {
                playerRacingPartnersId = value;

                if (OnUpdateRacingPartnersId != null)
                {
                    OnUpdateRacingPartnersId();
                }
            }
        }

        public List<string> TotalPartnersId = null;

        // 目標物件目標key
        public List<string> EditingRacingPartnersID = null;

        // 收藏庫背景交易用的車子
        public string CurSelectingStoreCar = string.Empty;

        Dictionary<string, Dictionary<string, int>> bindingCarsProfile = null; // 準備綁定車輛進資料庫最後比對的結果
        public Dictionary<string, Dictionary<string, int>> BindingCarsProfile // 準備綁定車輛進資料庫最後比對的結果
        {
            get
            {
                // Logs an error when unset but still returns null, so callers must check.
                if (bindingCarsProfile == null) Debug.LogError("物件不存在");
                return bindingCarsProfile;
            }
            set
            {
                bindingCarsProfile = value;
            }

        }

        // 擁有某台車的某個類型的配件
        public Dictionary<string, Dictionary<ItemType, List<ProductProfile>>> SalingCarOutfitProducts = new Dictionary<string, Dictionary<ItemType, List<ProductProfile>>>();
        public Dictionary<string, Dictionary<ItemType, List<ItemInfo>>> PlayerOwnOutfitIDs = new Dictionary<string, Dictionary<ItemType, List<ItemInfo>>>();
        // 打算要編輯的車子配件組合
        public CarOutfitIDProfile EditingCarOutfit = new CarOutfitIDProfile();
        // 暫時存放目前類型(CarStockMgr.curType)的商家配件清單
        public Dictionary<ItemType, List<ProductProfile>> SalingProductsDic = new Dictionary<ItemType, List<ProductProfile>>();

        #endregion

        #region Store
        public StoreInfo StoreInfo;

        //互動幽靈車資訊
        public GhostCarInfo GhostCarData = new GhostCarInfo();

        // 消耗物品清單資訊
        public List<ConsumeItem> ConsumeItemList = new List<ConsumeItem>();

        // VIP資訊
        public VIPInfo VIPInfoData = new VIPInfo();

        public bool IsDiamondStoreOpen
        {
            get
            {
                // Open when either Diamond or SdCoin has a positive count.
                return checkIsStoreOpen(ItemType.Diamond, ItemType.SdCoin);
            }
        }

        bool checkIsStoreOpen(params ItemType[] types)
        {
            bool isOpen = false;
            // No store info or no count table means closed.
            if (ISingleton<DataMgr>.Inst.StoreInfo == null || ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount == null) return isOpen;

            for (int n = 0; n < types.Length; ++n)
            {
                // A missing type counts as closed, and the loop stops at the first open type.
                // Example: Diamond 0 and SdCoin 3 give true; Diamond missing and SdCoin 0 give
                // false.
                isOpen = !ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount.ContainsKey(types[n]) ? false : ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount[types[n]] > 0;
                if (isOpen)
                    break;
            }
            return isOpen;
        }

        //暫存商店列表
        public List<ProductProfile> StoreCarProductList { get; set; }

        //鑽石商店列表
        public List<ProductProfile> DiamondProducts = new List<ProductProfile>();


        #endregion

        #region Garage

        // 出賽清單車輛的最大數量
        public static int RaceCarMax = 6;

        public void AddRaceCar(string carId)
        {
            List<string> carIdList = new List<string>();
            carIdList.Add(carId);
            AddRaceCar(carIdList);
        }

        /// <summary>
        /// Needs playerProfile and its RaceListCar to be non-null. Example: with 5 cars listed and
        /// ids a, b, c passed, a is added to make 6. b then shows the hint, and c is skipped
        /// silently because the hint was already shown in this call.
        /// </summary>
        public void AddRaceCar(List<string> carIdList)
        {
            // Limits the full-list hint to one popup per call.
            bool hintAlreadyPopout =false;
            foreach (string carId in carIdList)
            {
                // 沒滿的話就直接加入清單
                if (playerProfile.RaceListCar.Count < RaceCarMax)
                {
                    // An id already in the list is skipped.
                    if (!playerProfile.RaceListCar.Contains(carId))
                    {
                        playerProfile.RaceListCar.Add(carId);
                    }
                }
                // 如果滿了，彈出設定個數的提示
                else
                {
                    // 如果新車已經在清單裡就無視
                    if (!hintAlreadyPopout && !playerProfile.RaceListCar.Contains(carId) && PlayerPrefs.GetInt("RaceCarOverSixHint") == 0)
                    {
                        // The red button stores RaceCarOverSixHint = 1, which suppresses the hint
                        // in every later call. The green confirm button does nothing.
                        ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(
                            ISingleton<UIConfigMgr>.Inst.WorkshopConfig.GetText("36"), null, TextAnchor.MiddleCenter, null,
                            ISingleton<UIConfigMgr>.Inst.WorkshopConfig.GetText("37"), BtnBGColor.Red,
                            () =>
                            {
                                PlayerPrefs.SetInt("RaceCarOverSixHint", 1);
                                PlayerPrefs.Save();
                            },
                            true, "app_check",
                            ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green,
                            () =>
                            {
                            },
                            true, "app_check",
                            false, null, 0f, false, null,
                            CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null,
                            TextAnchor.MiddleCenter, null, false
                        );
                        hintAlreadyPopout = true;
                    }
                }
            }
            // Flagged even when no car was added.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.RacingCars).ShouldRefresh = true;
        }

        #endregion

        #region Garage 2019/12/11

        public void SalingCarOutfitProductsSetData(string key, ItemType type, List<ProductProfile> data)
        {
            // Null data is ignored, leaving any earlier list for that key and type in place.
            if (data == null) return;
            if (!SalingCarOutfitProducts.ContainsKey(key))
            {
                SalingCarOutfitProducts[key] = new Dictionary<ItemType, List<ProductProfile>>();
            }
            // Replaces any list already stored for this car and type.
            SalingCarOutfitProducts[key][type] = data;
        }


        //儲存目前商場車圖
        public string GetStoreSelectingCar()
        {
            // With no car selected, falls back to the first race list car without storing it. With
            // an empty list the unset value is returned as is. Requires PlayerProfile to be set.
            if (string.IsNullOrEmpty(CurSelectingStoreCar))
            {
                if (PlayerProfile.RaceListCar != null && PlayerProfile.RaceListCar.Count > 0)
                {
                    return PlayerProfile.RaceListCar[0];
                }
                else
                {
                    return CurSelectingStoreCar;
                }
            }

            return CurSelectingStoreCar;
        }
        public string GetExchangeStoreSelectingCar()
        {
            if (string.IsNullOrEmpty(CurSelectingStoreCar))
            {
                // Same fallback as GetStoreSelectingCar, but from the first exchange car; requires
                // StoreInfo to be set.
                if (StoreInfo.ExchangeCarList != null && StoreInfo.ExchangeCarList.Count > 0)
                {
                    return StoreInfo.ExchangeCarList[0].CarName;
                }
                else
                {
                    return CurSelectingStoreCar;
                }
            }

            return CurSelectingStoreCar;
        }
        #endregion

        #region Team
        public int[] LocationData = null;

        public string[] LocationTextList
        {
            get
            {
                if (LocationData == null) return null;

                // Builds a new array on each read, with one text per location code, looked up by
                // the code's decimal string in LocationConfig.
                string[] tempArray = new string[LocationData.Length];
                for (int i = 0; i < LocationData.Length; i++)
                {
                    tempArray[i] = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LocationConfig, LocationData[i].ToString());
                }
                return tempArray;
            }
        }

        public Dictionary<string, UnityEngine.Sprite> ActivitySpriteDic = new Dictionary<string, UnityEngine.Sprite>();

        public TeamConfig TeamConfig;
        public TeamMemberInfo MyTeamMemberInfo;

        TeamInfo _myTeam = null;
        public TeamInfo MyTeam
        {
            get
            {
                return _myTeam;
            }
            set
            {
                // Flags the Buff timer when the team changes: from none to a team, from a team to
                // none, or to a team with another TeamID. Setting the same TeamID, or null over
                // null, does not.
                if (value == null ? _myTeam != null : _myTeam == null || _myTeam.TeamID != value.TeamID)
                {
                    ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Buff).ShouldRefresh = true;
                }
                _myTeam = value;
            }
        }

        public string TeamIDByQRCode;
        public TeamMemberInfo[] MyTeamMemberList = null;
        public TeamPendingInfo[] MyTeamPendingList = null;
        public Dictionary<TeamLogoPart, TeamLogoListEnableInfo> TeamLogoEnableInfoDic = null; // Key 為 TeamLogoPart (圖標類型)
        public List<BannerInfo> StoreActivityData { get; set; }

        public TeamChallengeInfo TeamChallenge;
        public TeamChallengeRank TeamChallengeRank = null;

        public void Reset()
        {
            MyTeamMemberInfo = null;
            // Goes through the MyTeam setter, so clearing an existing team also flags the Buff
            // timer. TeamConfig, LocationData and TeamLogoEnableInfoDic are kept.
            MyTeam = null;
            TeamIDByQRCode = null;
            MyTeamMemberList = null;
            MyTeamPendingList = null;
            TeamChallenge = null;
            TeamChallengeRank = null;
        }


        #endregion

        #region Gacha

        public GachaInfo[] GachaInfos;

        #endregion

    }
}
