/*
 * Fills one row of the team member list. Setup writes the row number, a localized position label
 * with a per-position color, the player name, a sort-dependent value and a self highlight into the
 * serialized UI elements. It also keeps the handler and member info, so ShowInfoWindow can later
 * ask the handler to open that member's info window. SetSortText reads the stored member info, so
 * Setup must store it before calling it. OnDestroy drops both stored references.
 */
using ValriZo;
using VeldaNo;
using UnityEngine;
using UnityEngine.UI;

public class TeamMemberListUIObj : MonoBehaviour { 

    #region Valuables

    [SerializeField] private Text _number;
    [SerializeField] private Text _position;
    [SerializeField] private Text _name;
    [SerializeField] private Text _sortText;
    [SerializeField] private GameObject _bgForSelf;

    /// <summary>
    /// Label colors for the four position branches in Setup; any position other than Leader,
    /// ViceLeader or Cadre gets the member color.
    /// </summary>
    private static readonly Color _posColor_Leader = new Color(0.9333334f, 0.8392158f, 0.1882353f);
    private static readonly Color _posColor_ViceLeader = new Color(0.5215687f, 0.8980393f, 0.3882353f);
    private static readonly Color _posColor_Cadre = new Color(0.04313726f, 0.6862745f, 0.8313726f);
    private static readonly Color _posColor_Member = new Color(0.7921569f, 0.7254902f, 0.8117648f);

    private TeamMemberListUIHandler _teamMemberListUIHandler;
    private TeamMemberInfo _memberInfo;

    #endregion


    #region System

    private void OnDestroy() {
        _teamMemberListUIHandler = null;
        _memberInfo = null;
    }

    #endregion


    #region Main

    /// <summary>
    /// Every call rewrites the whole row, so the same row can be refilled by calling Setup again.
    /// For example, number 3 shows "3", isMe true turns on _bgForSelf, and isMe false turns it off.
    /// </summary>
    public void Setup(int number, TeamMemberListUIHandler teamMemberListUIHandler, TeamMemberInfo memberInfo, TeamMemberListSortType sortType, bool isMe) {
        // 設置序號
        _number.text = number.ToString();

        // 儲存資料
        _teamMemberListUIHandler = teamMemberListUIHandler;
        // Stored before SetSortText runs, because that method reads _memberInfo rather than the
        // parameter.
        _memberInfo = memberInfo;
        
        // 設置職位和顏色

        if (memberInfo.Position == TeamMemberPos.Leader) {
            _position.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_28");
            _position.color = _posColor_Leader;
        } else if (memberInfo.Position == TeamMemberPos.ViceLeader) {
            _position.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_29");
            _position.color = _posColor_ViceLeader;
        } else if (memberInfo.Position == TeamMemberPos.Cadre) {
            _position.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_30");
            _position.color = _posColor_Cadre;
        } else {
            // Fallback for Member and for any other position value.
            _position.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_31");
            _position.color = _posColor_Member;
        }

        // 設置名字
        _name.text = memberInfo.PlayerName;

        // 根據排序條件顯示數值
        SetSortText(sortType);

        // 如果是自己的話，開啟背景光
        _bgForSelf.SetActive(isMe);
    }

    /// <summary>
    /// Uses the handler and info from the latest Setup, so Setup must have run first.
    /// </summary>
    public void ShowInfoWindow() {
        _teamMemberListUIHandler.ShowMemberInfoWindow(_memberInfo);
    }

    private void SetSortText(TeamMemberListSortType sortType) {
        // A missing or invalid member shows an empty sort value instead of reading its fields.
        if (_memberInfo == null || !_memberInfo.IsValid()) {
            _sortText.text = string.Empty;
            return;
        }

        switch (sortType) {
            case TeamMemberListSortType.LastPlayTime:
                // Last play time goes through the shared formatter in TeamMemberInfo; every other
                // case prints the raw number with ToString.
                _sortText.text = TeamMemberInfo.GetLastPlayTimeStr(_memberInfo.LastPlayTime);
                break;
            case TeamMemberListSortType.LocalWins:
                _sortText.text = _memberInfo.LocalWins.ToString();
                break;
            case TeamMemberListSortType.GlobalWins:
                _sortText.text = _memberInfo.GlobalWins.ToString();
                break;
            case TeamMemberListSortType.Mileage:
                _sortText.text = _memberInfo.Mileage.ToString();
                break;
            case TeamMemberListSortType.Donate_Point:
                _sortText.text = _memberInfo.Donate_Point.ToString();
                break;
            case TeamMemberListSortType.Donate_SDCoin:
                _sortText.text = _memberInfo.Donate_SDCoin.ToString();
                break;
            case TeamMemberListSortType.Donate_Exp:
                _sortText.text = _memberInfo.Donate_Exp.ToString();
                break;
            // Unlisted sort types leave the value blank.
            default:
                _sortText.text = string.Empty;
                break;
        }
    }

    #endregion

}
