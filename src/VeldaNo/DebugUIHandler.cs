/*
 * A debug window that lets a tester grant things to the current player: profile values and titles,
 * a partner on an owned car, or a mail. Each request follows one pattern: subscribe a handler to
 * the matching PlayerSystem, CarSystem or MailSystem event, send the request, and have the handler
 * unsubscribe itself first, so each subscription handles one response. The Show methods request
 * any missing data and call themselves again on success before opening their page. A successful
 * grant sets needInitApp, and when the window hides, profile and car data are flagged for refresh
 * and the app flow is reset.
 */
using ValriZo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class DebugUIHandler : MonoBehaviour
    {
        public WindowHandler window;
        public GameObject Mask;
        public Text SuccessMsgText;
        public Toggle setPlayerProfileToggle;
        public GameObject setPlayerProfilePage;
        public Toggle setCarToggle;
        public GameObject setCarPage;
        public Toggle setMailToggle;
        public GameObject setMailPage;
        
        public Text AllTitleText;
        public InputField titleInput;
        public InputField rankingEXPInput;
        public InputField milageInput;
        public InputField sDcoinInput;
        public InputField diamondInput;
        public InputField ddCoinInput;
        public InputField TrophyGoldInput;
        public InputField TrophySilverInput;
        public InputField TrophyCopperInput;
        public InputField defeatLocalRaceInput;
        public InputField defeatGlobalRaceInput;
        public InputField buffExpInput;
        public InputField buffSDCoinInput;
        /// <summary>
        /// Title ids fetched by ShowSetPlayerProfile; null means they have not been fetched yet.
        /// </summary>
        private List<int> titleList;
        
        public Text AllCarText;
        public InputField carInput;
        public Text AllPartnerText;
        public InputField partnerInput;

        public InputField mailCarNameInput;
        public InputField mailAnnexCountInput;

        /// <summary>
        /// Filled in Start in a fixed order. The Show methods activate one entry and deactivate the
        /// rest by comparing references.
        /// </summary>
        private List<GameObject> pages = new List<GameObject>();

        private CarSystem carSystem;
        private PlayerSystem playerSystem;
        private MailSystem mailSystem;
        /// <summary>
        /// Set by any successful profile or partner grant and checked when the window hides;
        /// nothing in this class sets it back to false.
        /// </summary>
        private bool needInitApp = false;

        private void Awake()
        {
            // The systems are created in Awake, so they exist before Start or any button handler
            // runs. OnDestroy clears their callbacks and drops them.
            carSystem = new CarSystem();
            playerSystem = new PlayerSystem();
            mailSystem = new MailSystem();
        }

        void Start()
        {
            window.OnHideBefore += Window_OnHideBefore;
            pages.Add(setPlayerProfilePage);
            pages.Add(setCarPage);
            pages.Add(setMailPage);
        }

        private void OnDestroy()
        {
            carSystem.ClearAllCallback();
            carSystem = null;
            playerSystem.ClearAllCallback();
            playerSystem = null;
            mailSystem.ClearAllCallback();
            mailSystem = null;
        }

        private void Window_OnHideBefore()
        {
            // Hiding the window turns off the tab toggles and every page, so the next open starts
            // with no page shown.
            setPlayerProfileToggle.group.SetAllTogglesOff();
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].SetActive(false);
            }
            if (needInitApp)
            {
                // Both data timers get ShouldRefresh set before the flow reset, so the profile and
                // car data changed by the grants are flagged stale.
                var playerProfileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
                var playerCarsTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
                playerProfileTimer.ShouldRefresh = true;
                playerCarsTimer.ShouldRefresh = true;
                ValriZoFlow.Inst.GoTo<ValriZoFlow.Reset>();
            }
        }

        public void CreatProfile()
        {
            if (!ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc)
            {
                // Runs only for an account that is not active. It fetches a debug profile with the
                // key "ars", and the handler chain then sends it on and resets the flow if that
                // succeeds.
                playerSystem.DebugOnGetProfileRes += PlayerSystem_DebugOnCreateProfileRes;
                playerSystem.SendDebugGetProfile("ars");
            }
        }

        private void MailSystem_DebugOnAddMailResponse(bool success)
        {
            mailSystem.DebugOnAddMailResponse -= MailSystem_DebugOnAddMailResponse;
            if (success)
            {
                SuccessMsgText.text = "[Success]加信成功";
            }
            else
            {
                SuccessMsgText.text = "[Fail]加信失敗";
            }
        }

        private void PlayerSystem_DebugOnCreateProfileRes(bool success, JSON data)
        {
            playerSystem.DebugOnGetProfileRes -= PlayerSystem_DebugOnCreateProfileRes;
            // Second step: the fetched JSON is passed to SendDebugSetProfile. A failed fetch ends
            // the chain with no message.
            if (success) 
            {
                playerSystem.DebugOnSetProfileRes += PlayerSystem_DebugOnSetProfileRes;
                playerSystem.SendDebugSetProfile(data);
            }
        }

        private void PlayerSystem_DebugOnSetProfileRes(bool success)
        {
            playerSystem.DebugOnSetProfileRes -= PlayerSystem_DebugOnSetProfileRes;
            if (success)
            {
                ValriZoFlow.Inst.GoTo<ValriZoFlow.Reset>();
            }
        }

        public void ShowSetPlayerProfile()
        {
            // Two prerequisites load one at a time, first the player profile and then the title
            // list. Each fetch returns from here, and its handler calls this method again on
            // success, so the page opens only once both are present. A failed fetch leaves the
            // page closed.
            if (ISingleton<DataMgr>.Inst.PlayerProfile == null)
            {
                playerSystem.OnGetPlayerProfileResponse += PlayerSystem_OnGetPlayerProfileResponse;
                playerSystem.SendGetPlayerProfile();
                return;
            }
            if (titleList == null)
            {
                playerSystem.OnGetTitleListResponse += PlayerSystem_OnGetTitleListResponse;
                playerSystem.SendGetTitleList();
                return;
            }
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].SetActive(pages[i] == setPlayerProfilePage);
            }

            if (ISingleton<DataMgr>.Inst.PlayerProfile != null)
            {
                AllTitleText.text = string.Empty;
                for (int i = 0; i < titleList.Count; i++)
                {
                    // Lists every title id in brackets, so ids 3 and 7 show as [3][7].
                    AllTitleText.text += "[" + titleList[i] + "]";
                }
            }
        }

        private void PlayerSystem_OnGetTitleListResponse(bool success, int[] data)
        {
            playerSystem.OnGetTitleListResponse -= PlayerSystem_OnGetTitleListResponse;
            if (success)
            {
                titleList = data.ToList();
                ShowSetPlayerProfile();
            }
        }

        private void PlayerSystem_OnGetPlayerProfileResponse(bool success, bool active, PlayerProfile data)
        {
            playerSystem.OnGetPlayerProfileResponse -= PlayerSystem_OnGetPlayerProfileResponse;
            if (success)
            {
                // A response for an inactive account does not reopen the page.
                if (active)
                {
                    ShowSetPlayerProfile();
                }
            }
        }

        public void SendSetPlayerProfile()
        {
            if (ISingleton<DataMgr>.Inst.PlayerProfile == null)
            {
                SuccessMsgText.text = "[Fail]尚未取得玩家資料";
                return;
            }

            PlayerSystem.DebugPlayrerProfileData data = new PlayerSystem.DebugPlayrerProfileData();

            if (!string.IsNullOrEmpty(titleInput.text))
            {
                // Titles are comma-separated ids, so "5,12" becomes [5, 12]. Each piece is checked
                // against the profile's Titles as raw text before parsing. Any already-owned or
                // non-numeric piece aborts the whole request, and nothing is sent.
                string[] titleStrList = titleInput.text.Split(',');
                data.title = new List<int>();
                for (int i = 0; i < titleStrList.Length; i++)
                {
                    if (ISingleton<DataMgr>.Inst.PlayerProfile.Titles.Contains(titleStrList[i]))
                    {
                        SuccessMsgText.text = "[Fail]玩家已有該稱號";
                        return;
                    }
                    int addTitle;
                    if (int.TryParse(titleStrList[i], out addTitle))
                    {
                        data.title.Add(addTitle);
                    }
                    else
                    {
                        SuccessMsgText.text = "[Fail]輸入的稱號無法解析成Int";
                        return;
                    }
                }
            }
            int addInt;
            // Each numeric box is parsed on its own. An empty or non-numeric box leaves that field
            // of data at its default, so only the filled boxes are assigned.
            if (int.TryParse(rankingEXPInput.text, out addInt))
            {
                data.rankingEXP = addInt;
            }
            if (int.TryParse(milageInput.text, out addInt))
            {
                data.milage = addInt;
            }
            if (int.TryParse(sDcoinInput.text, out addInt))
            {
                data.sDCoin = addInt;
            }
            if (int.TryParse(diamondInput.text, out addInt))
            {
                data.diamond = addInt;
            }
            if (int.TryParse(ddCoinInput.text, out addInt))
            {
                data.dd_coin = addInt;
            }
            if (int.TryParse(TrophyGoldInput.text, out addInt))
            {
                data.trophyGold = addInt;
            }
            if (int.TryParse(TrophySilverInput.text, out addInt))
            {
                data.trophySilver = addInt;
            }
            if (int.TryParse(TrophyCopperInput.text, out addInt))
            {
                data.trophyCopper = addInt;
            }
            if (int.TryParse(defeatLocalRaceInput.text, out addInt))
            {
                data.defeatLocalRace = addInt;
            }
            if (int.TryParse(defeatGlobalRaceInput.text, out addInt))
            {
                data.defeatGlobalRace = addInt;
            }
            if (int.TryParse(buffExpInput.text, out addInt))
            {
                data.buffExp = addInt;
            }
            if (int.TryParse(buffSDCoinInput.text, out addInt))
            {
                data.buffSDCoin = addInt;
            }

            playerSystem.DebugOnAddSomethingRes += PlayerSystem_DebugOnAddSomethingRes;
            playerSystem.SendDebugAddSomething(data);
            // The mask stays up until the response handler hides it, on success or failure.
            Mask.SetActive(true);
        }

        private void PlayerSystem_DebugOnAddSomethingRes(bool success)
        {
            playerSystem.DebugOnAddSomethingRes -= PlayerSystem_DebugOnAddSomethingRes;
            if (success)
            {
                needInitApp = true;
                SuccessMsgText.text = "[Success]增加玩家資訊成功!";
            }
            else
            {
                SuccessMsgText.text = "[Fail]增加玩家資訊失敗!";
            }
            Mask.SetActive(false);
        }

        public void ShowSetCar()
        {
            // Uses the same lazy loading as the profile page: partner ids first, which the handler
            // stores into DataMgr, then the player's cars. Each successful fetch calls back into
            // this method.
            if (ISingleton<DataMgr>.Inst.TotalPartnersId == null)
            {
                carSystem.OnGetPartnerListResponse += CarSystem_OnGetPartnerList;
                carSystem.SendGetPartnerList();
                return;
            }
            if (ISingleton<DataMgr>.Inst.PlayerCarProfileList == null)
            {
                carSystem.OnGetPlayerAllCarResponse += CarSystem_OnGetPlayerAllCarResponse;
                carSystem.SendGetPlayerAllCar();
                return;
            }
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].SetActive(pages[i] == setCarPage);
            }

            if (ISingleton<DataMgr>.Inst.PlayerCarProfileList != null)
            {
                AllCarText.text = string.Empty;
                for (int i = 0; i < ISingleton<DataMgr>.Inst.PlayerCarProfileList.Count; i++)
                {
                    AllCarText.text += "[" + ISingleton<DataMgr>.Inst.PlayerCarProfileList[i].ModelName + "]";
                }
            }
            if (ISingleton<DataMgr>.Inst.TotalPartnersId != null)
            {
                AllPartnerText.text = string.Empty;
                for (int i = 0; i < ISingleton<DataMgr>.Inst.TotalPartnersId.Count; i++)
                {
                    AllPartnerText.text += "[" + ISingleton<DataMgr>.Inst.TotalPartnersId[i] + "]";
                }
            }
        }

        private void CarSystem_OnGetPartnerList(bool success, List<string> data)
        {
            carSystem.OnGetPartnerListResponse -= CarSystem_OnGetPartnerList;
            if (success)
            {
                ISingleton<DataMgr>.Inst.TotalPartnersId = data;
                ShowSetCar();
            }
        }

        private void CarSystem_OnGetPlayerAllCarResponse(bool success, List<CarProfile> data)
        {
            carSystem.OnGetPlayerAllCarResponse -= CarSystem_OnGetPlayerAllCarResponse;
            if (success)
            {
                // This handler ignores data and only calls ShowSetCar again, which checks
                // DataMgr.PlayerCarProfileList once more.
                ShowSetCar();
            }
        }

        public void SendSetCar()
        {
            // Checks run in order, and the first failure writes its message and returns: a car
            // name is given, the car is owned, a partner is given, and the partner is not already
            // on that car.
            if (string.IsNullOrEmpty(carInput.text))
            {
                SuccessMsgText.text = "[Fail]車子不可為空";
                return;
            }
            // Ownership means an exact ModelName match. PlayerCarProfileList must already have
            // been loaded, as ShowSetCar does.
            var carProfile = ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == carInput.text).FirstOrDefault();
            if (carProfile == null)
            {
                SuccessMsgText.text = "[Fail]玩家未持有該車輛";
                return;
            }
            if (string.IsNullOrEmpty(partnerInput.text))
            {
                SuccessMsgText.text = "[Fail]夥伴不可為空";
                return;
            }
            // The partner counts as already present when Partners has a key equal to the entered
            // text.
            if (carProfile.Partners.ContainsKey(partnerInput.text))
            {
                SuccessMsgText.text = "[Fail]該車已有該夥伴";
                return;
            }
            carSystem.DebugOnAddPartnerRes += CarSystem_DebugOnAddPartnerRes;
            carSystem.SendDebugAddPartner(carInput.text, partnerInput.text);
            Mask.SetActive(true);
        }

        private void CarSystem_DebugOnAddPartnerRes(bool success)
        {
            carSystem.DebugOnAddPartnerRes -= CarSystem_DebugOnAddPartnerRes;
            if (success)
            {
                // Success sets needInitApp, so hiding the window flags data for refresh and resets
                // the flow.
                needInitApp = true;
                SuccessMsgText.text = "[Success]增加夥伴成功!";
            }
            else
            {
                SuccessMsgText.text = "[Fail]增加夥伴失敗!";
            }
            Mask.SetActive(false);
        }

        public void ShowSetMail()
        {
            // The mail page needs no fetched data, so it switches pages directly.
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].SetActive(pages[i] == setMailPage);
            }
        }

        public void AddMail()
        {
            mailSystem.DebugOnAddMailResponse += MailSystem_DebugOnAddMailResponse;
            // mailAnnexCountInput must hold an integer, because int.Parse throws FormatException
            // on empty or non-numeric text. No mask is shown here, so the status label shows the
            // sending message until the response handler replaces it.
            mailSystem.DebugSendAddMail(mailCarNameInput.text, int.Parse(mailAnnexCountInput.text));
            SuccessMsgText.text = "發送增加信件";
        }
    }
}
