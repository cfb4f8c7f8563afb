using Ark;
using ValriZo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Menu opened from the profile page: mailbox, news, ranking and the garage, with the
    /// unread-mail remind icon on the mail button, and for a guest the binding to WeChat.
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
        Button _garageButton;
        [SerializeField]
        Button _bindButton;
        [SerializeField]
        GameObject _remindIcon;

        UnityAction _onMailAction;
        UnityAction _onNewsAction;
        UnityAction _onRankAction;
        UnityAction _onCloseAction;
        UnityAction _onGarageAction;
        UnityAction _onBindAction;

        BindWechatChecker _bindWechatChecker;

        void Start()
        {
            _onMailAction = () => { ISingletonMono<ArkUIMgr>.Inst.Show(UI.Mail, UI.HomeMenu); };
            _onNewsAction = () => { ISingletonMono<ArkUIMgr>.Inst.Show(UI.News, UI.HomeMenu); };
            _onRankAction = () => { ISingletonMono<ArkUIMgr>.Inst.Show(UI.Rank, UI.HomeMenu); };
            _onCloseAction = () => { ISingletonMono<ArkUIMgr>.Inst.BackPreUI(); };
            // The garage: the player picks one of their cars, then edits its custom outfit slots.
            _onGarageAction = () =>
            {
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarSelect, UI.HomeMenu, false);
                CarSelectUIHandler carSelect = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarSelectUIHandler>(UI.CarSelect);
                carSelect.SetRaceCarList(ISingleton<DataMgr>.Inst.PlayerProfile.RaceListCar);
                carSelect.OnSelectCar = onGarageCarSelected;
            };

            // Binding a guest to WeChat; once signed in as WeChat the game starts again.
            _bindWechatChecker = new BindWechatChecker();
            _onBindAction = () => { _bindWechatChecker.CheckWechatStatus(); };
            _bindWechatChecker.OnLoginAfterBind += ISingletonMonoDynamic<GameManager>.Inst.ReStart;
            // A bind in the chooser keeps the game running, so the bind button goes when it ends.
            ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<BindWechatUIHandler>(UI.BindWechat).OnBindFinished += onShowBefore;

            _window.OnShowBefore += onShowBefore;

            _mailButton.onClick.AddListener(_onMailAction);
            _newsButton.onClick.AddListener(_onNewsAction);
            _rankButton.onClick.AddListener(_onRankAction);
            _closeButton.onClick.AddListener(_onCloseAction);
            _garageButton.onClick.AddListener(_onGarageAction);
            _bindButton.onClick.AddListener(_onBindAction);
        }

        void OnDestroy()
        {
            _window.OnShowBefore -= onShowBefore;
        }

        /// <summary>
        /// Only a guest sees the bind button. The icon follows the profile page's, which the
        /// unread-mail count sets.
        /// </summary>
        void onShowBefore()
        {
            _bindButton.gameObject.SetActive(ISingletonMonoDynamic<GameManager>.Inst.LoginType == LandeTo.LoginType.Guest);
            ProfileUIHandler profileUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<ProfileUIHandler>(UI.Profile);
            if (profileUI)
            {
                RefreshRemindIcon(profileUI.IsShowRemindIcon);
            }
        }

        void onGarageCarSelected(string carID, int carSort, int carLevel)
        {
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarOutfitList, UI.HomeMenu);
            ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarOutfitListUIHandler>(UI.CarOutfitList).SelectingCarId = carID;
        }

        public void RefreshRemindIcon(bool show)
        {
            _remindIcon.SetActive(show);
        }
    }
}
