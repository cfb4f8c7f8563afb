/*
 * Fills one row of a team list from a team info object and forwards a tap on the row to the list
 * handler. Setup must run before ShowJoinWindow, because the handler and the team it passes on are
 * only stored there. OnDestroy drops both references.
 */
using ValriZo;
using VeldaNo;
using SWS;
using UnityEngine;
using UnityEngine.UI;

public class TeamListUIObj : MonoBehaviour
{
    [SerializeField] private TeamLogoUIObj _logo;
    [SerializeField] private Text _teamName;
    [SerializeField] private Text _level;
    [SerializeField] private Text _memberCount;
    [SerializeField] private VariableImage _joinSetting;
    [SerializeField] private Image _requestingBG;

    private VeldaNo.TeamListUIHandler _teamListUIHandler;
    private VeldaNo.TeamInfo _teamInfo;

    private void OnDestroy()
    {
        _teamListUIHandler = null;
        _teamInfo = null;
    }

    public void Setup(VeldaNo.TeamListUIHandler teamListUIHandler, VeldaNo.TeamInfo teamInfo)
    {
        _teamListUIHandler = teamListUIHandler;
        _teamInfo = teamInfo;

        _logo.Setup(teamInfo.Logo);
        _teamName.text = teamInfo.TeamName;
        _level.text = teamInfo.Level.ToString();
        _memberCount.text = teamInfo.GetMemberCountStr();
        // A pending request takes priority over every other state and is the only case that shows
        // the request background.
        if (teamInfo.IsRequesting)
        {
            _joinSetting.ChangeSprite("UI_Team_Processingicon", false);
            _requestingBG.enabled = true;
        }
        else
        {
            _requestingBG.enabled = false;
            // The view icon appears when the team needs approval, when it is full (member count at
            // or above the maximum, e.g. 20 of 20), or when the local player already has a valid
            // team; otherwise the join icon appears.
            if ((teamInfo.JoinSetting == VeldaNo.TeamJoinSetting.Check) || 
                (teamInfo.MemberCount >= teamInfo.MemberCountMax) ||
                (DataMgr.Inst.MyTeam != null && DataMgr.Inst.MyTeam.IsValid()))
            {
                _joinSetting.ChangeSprite("UI_Team_Viewicon", false);
            } else {
                _joinSetting.ChangeSprite("UI_Team_Joinicon", false);
            }
        }
    }

    public void ShowJoinWindow()
    {
        _teamListUIHandler.ShowJoinWindow(_teamInfo);
    }
}
