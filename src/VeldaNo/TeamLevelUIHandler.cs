/*
 * Drives the team level window: before each show it fills in the team logo, level, experience bar
 * and one TeamLevelUIObj row per configured level. The back button hides the window and then
 * closes it through the UI manager. Start must run before the window first shows so that the
 * fill-in handler is attached.
 */
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class TeamLevelUIHandler : MonoBehaviour
    {
        [SerializeField] private WindowHandler _window;

        [SerializeField] private PageTitleUI _pageTitleUI;

        [SerializeField] private TeamLogoUIObj _teamLogo;
        [SerializeField] private Text _level;
        [SerializeField] private Image _expBar;
        [SerializeField] private Text _expText;

        [SerializeField] private GamePool _gamePool_MemberListObj;

        [SerializeField] private ScrollRect _scrollRect;

        private void Start()
        {
            _window.OnShowBefore += OnShowBefore;
            _pageTitleUI.BackBtn.onClick.AddListener(() =>
            {
                // Subscribed on every click and removed again in OnAfterHide, so the close runs
                // once per hide.
                _window.OnAfterHide += OnAfterHide;
                _window.Hide();
            });
        }

        private void OnDestroy()
        {
            // Only the show handler is removed here, because the hide handler removes itself.
            if (_window != null) {
                _window.OnShowBefore -= OnShowBefore;
                _window = null;
            }
        }

        public void OnClick_ShowInfo()
        {
            // UI
            ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "teamDesc_2"),
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "teamDesc_3"), TextAnchor.MiddleLeft, null, null, BtnBGColor.Red, null, true, "app_check", null, BtnBGColor.Green, null, true, "app_check", false);
        }

        private void OnShowBefore()
        {
            TeamInfo teamInfo = ISingleton<DataMgr>.Inst.MyTeam;

            // 隊徽
            _teamLogo.Setup(teamInfo.Logo);

            // 等級
            _level.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_3") + " <size=80>" + teamInfo.Level + "</size>";

            // 經驗
            int lvRange = teamInfo.ExpNext - teamInfo.ExpFrom;
            // Capping Exp at ExpNext keeps the bar from passing full, so ExpFrom 100, ExpNext 300
            // and Exp 250 give 150 / 200, or 0.75.
            int lvExp = Mathf.Min(teamInfo.Exp, teamInfo.ExpNext) - teamInfo.ExpFrom;

            _expBar.fillAmount = (float)lvExp / (float)lvRange;
            _expText.text = lvExp + " / " + lvRange;

            // 清單
            SortedList<int, TeamLevelUnlockData> data = ISingleton<DataMgr>.Inst.TeamConfig.LevelUnlockData;

            // Old rows go back to the pool first so that repeated shows do not stack rows. Rows
            // follow the SortedList's ascending level order, and a level counts as reached when
            // the team level is at least its key.
            _gamePool_MemberListObj.DespawnAll();
            foreach (KeyValuePair<int, TeamLevelUnlockData> pair in data)
            {
                TeamLevelUIObj unlockUI = _gamePool_MemberListObj.Spawn(_gamePool_MemberListObj.Prefab.transform.parent).GetComponent<TeamLevelUIObj>();
                unlockUI.Setup((teamInfo.Level >= pair.Key), pair.Key, pair.Value);
            }

            // A value of 1 scrolls the list back to the top.
            _scrollRect.verticalNormalizedPosition = 1;
        }

        private void OnAfterHide()
        {
            _window.OnAfterHide -= OnAfterHide;
            ISingletonMono<ArkUIMgr>.Inst.Hide(UI.TeamLevel);
        }
    }
}
