/*
 * Fills one row of the pending join list from a TeamPendingInfo and keeps it with the handler, so
 * ShowInfoWindow can ask the handler to open that applicant's info window.
 */
using ValriZo;
using VeldaNo;
using UnityEngine;
using UnityEngine.UI;

public class TeamPendingListUIObj : MonoBehaviour {
    #region Valuables

    [SerializeField] private PlayerRankUI _rank;
    [SerializeField] private Text _name;
    [SerializeField] private Text _lastPlayTime;
    [SerializeField] private LocalizationText _location;

    private TeamMemberListUIHandler _teamMemberListUIHandler;
    private TeamPendingInfo _pendingInfo;

    #endregion


    #region System

    private void OnDestroy() {
        _teamMemberListUIHandler = null;
        _pendingInfo = null;
    }

    #endregion


    #region Main

    public void Setup(TeamMemberListUIHandler teamMemberListUIHandler, TeamPendingInfo pendingInfo) {
        // 儲存資料
        _teamMemberListUIHandler = teamMemberListUIHandler;
        _pendingInfo = pendingInfo;

        // 設置資料
        _rank.Set(pendingInfo.Ranking);
        _name.text = pendingInfo.PlayerName;
        // Reads the stored field, which is the same object as the parameter stored just above.
        _lastPlayTime.text = (TeamMemberInfo.GetLastPlayTimeStr(_pendingInfo.LastPlayTime));
        // The location value's string form becomes the localization ID, and Refresh makes the text
        // resolve it again.
        _location.ID = pendingInfo.Location.ToString();
        _location.Refresh();
    }

    public void ShowInfoWindow() {
        _teamMemberListUIHandler.ShowPendingInfoWindow(_pendingInfo);
    }

    #endregion
}
