/*
 * Provides debug actions on the current player account: activate it, overwrite profile values, or
 * clear it back to the inactive state. Every action button is refused on the Official login type
 * and outside the lobby. The actions call debug HTTP endpoints through UnityWebRequest, or go
 * through one lazily created PlayerSystem. Each handler subscribes just before its request and
 * unsubscribes when the response arrives. Activation and clearing both end in a popup, and on
 * success the game restarts.
 */
using ValriZo;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace VeldaNo
{
    public class Debug_PlayerData : MonoBehaviour
    {
        public bool IsNeedRefreshData;
        [SerializeField] private Button createNewPlayerBtn = null;
        [SerializeField] private Text createNewPlayerBtnText = null;
        [SerializeField] private GameObject playerDataPanel = null;
        [SerializeField] private GameObject setPlayerDataPanel = null;
        [SerializeField] private Image debugUIImage = null;
        [SerializeField] private Button setPlayerDataBtn = null;
        [SerializeField] private InputField sDcoinInput = null;
        [SerializeField] private InputField diamondInput = null;
        [SerializeField] private InputField ddCoinInput = null;
        [SerializeField] private InputField rankingEXPInput = null;
        [SerializeField] private InputField milageInput = null;
        [SerializeField] private InputField trophyGoldInput = null;
        [SerializeField] private InputField trophySilverInput = null;
        [SerializeField] private InputField trophyCopperInput = null;
        [SerializeField] private InputField defeatLocalRaceInput = null;
        [SerializeField] private InputField defeatGlobalRaceInput = null;
        [SerializeField] private Button clearAccountBtn = null;
        [SerializeField] private Button clearDailyRewardBtn = null;
        /// <summary>
        /// The label passed into Init receives action results, while the serialized MsgText below
        /// receives the lobby and Official refusal tips.
        /// </summary>
        private Text msgText = null;
        /// <summary>訊息面板</summary>
        [SerializeField] private Text MsgText = null;

        /// <summary>
        /// One PlayerSystem is created on first use and shared by all requests; OnDestroy clears
        /// its callbacks and drops it.
        /// </summary>
        private PlayerSystem playerSystem = null;
        private PlayerSystem GetPlayerSystem()
        {
            if (playerSystem == null)
            {
                playerSystem = new PlayerSystem();
            }

            return playerSystem;
        }

        private void Start()
        {
            createNewPlayerBtn.onClick.AddListener(() =>
            {
                // All three buttons use the same gate: the Official login type is refused
                // outright, and the other types also require being in the lobby.
                if (DebugUI.Inst.Network.Type != Debug_Network.LoginType.Official)
                {
                    if (GameManager.Inst.IsInLobby)
                    {
                        activateAccount();
                    }
                    else
                    {
                        CantUseTip_Lobby();
                    }
                }
                else
                {
                    CantUseTip_Official();
                }

            });

            setPlayerDataBtn.onClick.AddListener(() =>
            {
                if (DebugUI.Inst.Network.Type != Debug_Network.LoginType.Official)
                {
                    if (GameManager.Inst.IsInLobby)
                    {
                        sendSetPlayerProfile();
                    }
                    else
                    {
                        CantUseTip_Lobby();
                    }
                }
                else
                {
                    CantUseTip_Official();
                }
            });

            clearAccountBtn.onClick.AddListener(() =>
            {
                if (DebugUI.Inst.Network.Type != Debug_Network.LoginType.Official)
                {
                    if (GameManager.Inst.IsInLobby)
                    {
                        clearAccount();
                    }
                    else
                    {
                        CantUseTip_Lobby();
                    }
                }
                else
                {
                    CantUseTip_Official();
                }
            });
            // The daily-reward button is hidden at start and never gets a listener.
            clearDailyRewardBtn.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (playerSystem != null)
            {
                playerSystem.ClearAllCallback();
                playerSystem = null;
            }
        }

        public void Init(Text msgText)
        {
            this.msgText = msgText;
            IsNeedRefreshData = false;
        }

        /// <summary>
        /// Shows the activation button for an inactive account and the data-edit panel for an
        /// active one; only one of them is ever visible.
        /// </summary>
        public void Reset()
        {
            var bl = GameManager.Inst.IsActiveAcc;
            if (!bl)
            {
                createNewPlayerBtn.gameObject.SetActive(true);
                setPlayerDataPanel.SetActive(false);
            }
            else
            {
                createNewPlayerBtn.gameObject.SetActive(false);
                setPlayerDataPanel.SetActive(true);
            }
        }

        private void activateAccount()
        {
            // Runs only for an inactive account. The button stays disabled until
            // onGetPlayerProfile re-enables it, so a second click cannot start another coroutine.
            if (!GameManager.Inst.IsActiveAcc)
            {
                createNewPlayerBtn.interactable = false;
                createNewPlayerBtnText.text = "激活中...";
                StartCoroutine(activateAccountProcess());
            }
        }

        IEnumerator activateAccountProcess()
        {
            string secretSkillURL = GetSecretSkillUrl();
            string url = secretSkillURL + "/debug/clear_activate_player_data?app_player_id=" + GameManager.Inst.AppPlayerID;
            Debug.Log("activate url : " + url);
            var uwr = new UnityWebRequest(url, "GET");
            // The request's result is not checked; the profile is fetched either way, and its
            // isActive flag decides the outcome.
            yield return uwr.SendWebRequest();

            GetPlayerSystem().OnGetPlayerProfileResponse += onGetPlayerProfile;
            GetPlayerSystem().SendGetPlayerProfile();
        }

        private void onGetPlayerProfile(bool success, bool isActive, PlayerProfile data)
        {
            // The handler removes itself first, so repeated activations do not stack handlers on
            // the shared PlayerSystem.
            GetPlayerSystem().OnGetPlayerProfileResponse -= onGetPlayerProfile;
            // The debug image stays hidden while the popup is open and is re-enabled from the
            // popup's confirm callback.
            debugUIImage.enabled = false;
            playerDataPanel.SetActive(false);
            createNewPlayerBtn.gameObject.SetActive(false);
            createNewPlayerBtn.interactable = true;
            createNewPlayerBtnText.text = "激活帳號";
            if (isActive)
            {
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, "激活成功，重啟App", () =>
                {
                    debugUIImage.enabled = true;
                    GameManager.Inst.ReStart();
                }, null);
            }
            else
            {
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, "激活失敗, 請重新嘗試激活", () =>
                {
                    debugUIImage.enabled = true;
                }, null);
            }
        }

        /// <summary>
        /// 清除帳號
        /// </summary>
        private void clearAccount()
        {
            // Runs only for an active account; the debug image and panel are hidden before the
            // yes/no popup appears.
            if (GameManager.Inst.IsActiveAcc)
            {
                //關閉 DebugUI Toggle
                DebugUI.Inst.PlayerDataTog.group.SetAllTogglesOff();
                debugUIImage.enabled = false;
                playerDataPanel.SetActive(false);
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo, "是否要清除帳號，變成未激活的狀態?",
                    () =>
                    {
                        // Yes fetches the app player ID first, and clearing starts only if that
                        // succeeds. No just restores the debug image and leaves the panel closed.
                        GetPlayerSystem().OnGetAppPlayerIDResponse += OnClearAccountGetAppPlayerIDRes;
                        GetPlayerSystem().SendGetAppPlayerID();
                    },
                    () =>
                    {
                        debugUIImage.enabled = true;
                    }
                );
            }
        }

        private void OnClearAccountGetAppPlayerIDRes(bool success, string id)
        {
            GetPlayerSystem().OnGetAppPlayerIDResponse -= OnClearAccountGetAppPlayerIDRes;
            if (success)
            {
                // The clearing request uses GameManager's AppPlayerID, not the id returned to this
                // callback.
                StartCoroutine(ClearAccountProcess());
            }
            else
            {
                debugUIImage.enabled = true;
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, "清除失敗, 請重新嘗試清除", null, null);
            }
        }

        IEnumerator ClearAccountProcess()
        {
            string secretSkillURL = GetSecretSkillUrl();
            string url = secretSkillURL + "/debug/clear_player_data?app_player_id=" + GameManager.Inst.AppPlayerID;
            Debug.Log("clear url : " + url);
            UnityWebRequest uwr = new UnityWebRequest(url, "GET");
            yield return uwr.SendWebRequest();
            // A network or HTTP error shows the failure popup; any other result reports success
            // and restarts on confirm.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, "清除失敗, 請重新嘗試清除", () =>
                {
                    debugUIImage.enabled = true;
                }, null);
            }
            else
            {
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, "清除成功，重啟App", () =>
                {
                    debugUIImage.enabled = true;
                    GameManager.Inst.ReStart();
                }, null);
            }
        }

        private void sendSetPlayerProfile()
        {
            // The player profile must already be loaded, otherwise only a failure message is
            // shown.
            if (DataMgr.Inst.PlayerProfile == null)
            {
                msgText.text = "[Fail]尚未取得玩家資料";
            }
            else
            {
                PlayerSystem.DebugPlayrerProfileData data = new PlayerSystem.DebugPlayrerProfileData();

                // value is reused, and each field is assigned only when its text parses. Blank
                // text, "12a" or an overflowing "3000000000" leaves that field at the data
                // object's initial value; for example, diamond "50" with everything else blank
                // sets only diamond.
                int value = 0;
                if (int.TryParse(rankingEXPInput.text, out value))
                {
                    data.rankingEXP = value;
                }

                if (int.TryParse(milageInput.text, out value))
                {
                    data.milage = value;
                }

                if (int.TryParse(sDcoinInput.text, out value))
                {
                    data.sDCoin = value;
                }

                if (int.TryParse(diamondInput.text, out value))
                {
                    data.diamond = value;
                }

                if (int.TryParse(ddCoinInput.text, out value))
                {
                    data.dd_coin = value;
                }

                if (int.TryParse(trophyGoldInput.text, out value))
                {
                    data.trophyGold = value;
                }

                if (int.TryParse(trophySilverInput.text, out value))
                {
                    data.trophySilver = value;
                }

                if (int.TryParse(trophyCopperInput.text, out value))
                {
                    data.trophyCopper = value;
                }

                if (int.TryParse(defeatLocalRaceInput.text, out value))
                {
                    data.defeatLocalRace = value;
                }

                if (int.TryParse(defeatGlobalRaceInput.text, out value))
                {
                    data.defeatGlobalRace = value;
                }

                GetPlayerSystem().DebugOnAddSomethingRes += PlayerSystem_DebugOnAddSomethingRes;
                GetPlayerSystem().SendDebugAddSomething(data);
            }
        }

        private void PlayerSystem_DebugOnAddSomethingRes(bool success)
        {
            // On success IsNeedRefreshData tells the owner to reload player data; failure only
            // writes a message.
            GetPlayerSystem().DebugOnAddSomethingRes -= PlayerSystem_DebugOnAddSomethingRes;
            if (success)
            {
                msgText.text = "[Success]增加玩家資訊成功!";
                IsNeedRefreshData = true;
            }
            else
            {
                msgText.text = "[Fail]增加玩家資訊失敗!";
            }
        }


        /// <summary>
        /// 此功能只有在Lobby後端才能使用
        /// </summary>
        private void CantUseTip_Lobby()
        {
            MsgText.text = "此功能在進入大廳後才可使用";
        }

        /// <summary>
        /// 正式服無法使用
        /// </summary>
        private void CantUseTip_Official()
        {
            MsgText.text = "正式服無法使用";
        }

        /// <summary>
        /// 取得SecretSkill的URL
        /// </summary>
        /// <returns></returns>
        private string GetSecretSkillUrl()
        {
            string secretSkillURL = string.Empty;
            // Develop mode uses the CustomServer that Debug_Network.GetCurLoginURL last parsed;
            // every other mode uses one fixed ServerLocation.
            if (DebugUI.Inst.Network.Type == Debug_Network.LoginType.Develop)
            {
                secretSkillURL = ServerInfo.GetSecretSkillURL(DebugUI.Inst.Network.CustomServer);
            }
            else
            {
                secretSkillURL = ServerInfo.GetSecretSkillURL(ServerInfo.ServerLocation.Alibaba);
            }
            return secretSkillURL;
        }
    }
}
