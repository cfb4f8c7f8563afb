using ValriZo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Menu opened from the profile page: mailbox, news and ranking, with the unread-mail remind
    /// icon on the mail button.
    /// </summary>
    public class HomeMenuUIHandler : MonoBehaviour
    {
        [SerializeField]
        WindowHandler _window;
        [SerializeField]
        Button _mailButton;
        [SerializeField]
        Button _newsButton;
        [SerializeField]
        Button _rankButton;
        [SerializeField]
        Button _closeButton;
        [SerializeField]
        GameObject _remindIcon;

        UnityAction _onMailAction;
        UnityAction _onNewsAction;
        UnityAction _onRankAction;
        UnityAction _onCloseAction;

        void Start()
        {
            _onMailAction = () => { ISingletonMono<ArkUIMgr>.Inst.Show(UI.Mail, UI.HomeMenu); };
            _onNewsAction = () => { ISingletonMono<ArkUIMgr>.Inst.Show(UI.News, UI.HomeMenu); };
            _onRankAction = () => { ISingletonMono<ArkUIMgr>.Inst.Show(UI.Rank, UI.HomeMenu); };
            _onCloseAction = () => { ISingletonMono<ArkUIMgr>.Inst.BackPreUI(); };

            _window.OnShowBefore += onShowBefore;

            _mailButton.onClick.AddListener(_onMailAction);
            _newsButton.onClick.AddListener(_onNewsAction);
            _rankButton.onClick.AddListener(_onRankAction);
            _closeButton.onClick.AddListener(_onCloseAction);
        }

        void OnDestroy()
        {
            _window.OnShowBefore -= onShowBefore;
        }

        /// <summary>
        /// The icon follows the profile page's, which the unread-mail count sets.
        /// </summary>
        void onShowBefore()
        {
            ProfileUIHandler profileUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<ProfileUIHandler>(UI.Profile);
            if (profileUI)
            {
                RefreshRemindIcon(profileUI.IsShowRemindIcon);
            }
        }

        public void RefreshRemindIcon(bool show)
        {
            _remindIcon.SetActive(show);
        }
    }
}
