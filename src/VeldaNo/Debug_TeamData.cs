/*
 * Provides a debug panel for the player's team: it shows current experience, level, coin and point
 * values, and takes inputs for adding assets or setting a challenge rank. Reset switches between a
 * prompt to fetch team info and the input view, depending on whether a valid team is loaded. Both
 * click handlers parse their inputs, return early on zero or non-positive values, and pass
 * OnClick_Check. The response handlers report results to the label given to Init.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class Debug_TeamData : MonoBehaviour
    {
        [HideInInspector]
        public bool IsNeedRefreshData;
        [SerializeField] private GameObject getTeamInfoRoot = null;
        [SerializeField] private GameObject inputRoot = null;
        [SerializeField] private InputField teamExpInput = null;
        [SerializeField] private Text teamExpCurrent = null;
        [SerializeField] private InputField teamSDCoinInput = null;
        [SerializeField] private Text teamSDCoinCurrent = null;
        [SerializeField] private InputField teamPointInput = null;
        [SerializeField] private Text teamPointCurrent = null;
        [SerializeField] private InputField teamSetChallengeRank = null;

        private Text msgText = null;

        /// <summary>
        /// One TeamSystem is created on first use; OnDestroy clears its callbacks and drops it.
        /// </summary>
        private TeamSystem teamSystem = null;
        private TeamSystem GetTeamSystem()
        {
            if (teamSystem == null)
            {
                teamSystem = new TeamSystem();
            }

            return teamSystem;
        }

        private void OnDestroy()
        {
            if (teamSystem != null)
            {
                teamSystem.ClearAllCallback();
                teamSystem = null;
            }
        }

        public void Init(Text msgText)
        {
            this.msgText = msgText;
            IsNeedRefreshData = false;
        }

        public void Reset()
        {
            // With no valid team loaded, only the fetch-info root is shown. Otherwise the inputs
            // are shown with current values, e.g. "now=120,lv=3".
            if (DataMgr.Inst.MyTeam == null || !DataMgr.Inst.MyTeam.IsValid())
            {
                getTeamInfoRoot.SetActive(true);
                inputRoot.SetActive(false);
            }
            else
            {
                getTeamInfoRoot.SetActive(false);
                inputRoot.SetActive(true);

                TeamInfo team = DataMgr.Inst.MyTeam;
                teamExpCurrent.text = "now=" + team.Exp + ",lv=" + team.Level;
                teamSDCoinCurrent.text = "now=" + team.SDCoin;
                teamPointCurrent.text = "now=" + team.Point;
            }
        }

        public void OnClick_TeamDonate()
        {
            int teamExp;
            // A failed TryParse leaves 0, so blank or non-numeric fields count as zero; if all
            // three are zero the method returns before any check.
            int.TryParse(teamExpInput.text, out teamExp);

            int teamSDCoin;
            int.TryParse(teamSDCoinInput.text, out teamSDCoin);

            int teamPoint;
            int.TryParse(teamPointInput.text, out teamPoint);

            if (teamExp == 0 && teamSDCoin == 0 && teamPoint == 0)
            {
                return;
            }

            if (!OnClick_Check())
            {
                return;
            }
        }

        public void OnClick_SetChallengeRank()
        {
            float rank;
            // Blank or unparsable text gives 0, and any rank of 0 or less returns early.
            float.TryParse(teamSetChallengeRank.text, out rank);

            if (rank <= 0)
            {
                return;
            }

            if (!OnClick_Check())
            {
                return;
            }

            // Team challenge data must already be loaded, or only a message is shown.
            if (DataMgr.Inst.TeamChallenge == null)
            {
                msgText.text = "尚未取得車隊挑戰資料，無法使用。請到車隊挑戰頁並開啟挑戰";
                return;
            }
        }

        private bool OnClick_Check()
        {
            // Checks run in order: the Official type is refused with a message, then a missing or
            // invalid team calls Reset to switch back to the fetch view without a message.
            if (DebugUI.Inst.Network.Type == Debug_Network.LoginType.Official)
            {
                msgText.text = "正式服無法使用";
                return false;
            }

            if (DataMgr.Inst.MyTeam == null || !DataMgr.Inst.MyTeam.IsValid())
            {
                Reset();
                return false;
            }

            return true;
        }

        private void OnTeamDonateResponse(bool isSuccess)
        {
            if (isSuccess)
            {
                IsNeedRefreshData = true;
                msgText.text = "[Success]增加車隊資產成功!";
            }
            else
            {
                msgText.text = "[Fail]增加玩家資訊失敗!";
            }
        }

        private void OnSetChallengeRankingResponse(bool isSuccess, bool isUpdate)
        {
            if (isSuccess)
            {
                // isUpdate tells whether the upload replaced the recorded ranking; only then is a
                // refresh requested.
                if (isUpdate)
                {
                    IsNeedRefreshData = true;
                    msgText.text = "[Success]上傳挑戰排名成功，已刷新紀錄!";
                }
                else
                {
                    msgText.text = "[Success]上傳挑戰排名成功，但並沒刷新紀錄!";
                }
            }
            else
            {
                msgText.text = "[Fail]上傳車隊挑戰排名失敗!";
            }
        }
    }
}
