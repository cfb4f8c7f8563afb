/*
 * Draws one partner card in one of two styles. The lit style is for an owned partner and shows the
 * name, ability text and filled or empty stars. The dark style is for a partner the player does
 * not own and shows a grey portrait, the name and a tip on how to get it, with no stars. RefreshUI
 * stores the profile and the style flag, and RefreshRankUI reads both, so RefreshUI has to run
 * first. A click passes the stored profile's Id and Level to whatever OnSelectProcess the owner
 * assigned, and does nothing if none is assigned.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    public class PartnerUI : MonoBehaviour
    {
        [SerializeField] private GameObject _frameLight = null;
        [SerializeField] private GameObject _frameDark = null;
        [SerializeField] private Image _roleImage = null;
        [SerializeField] private Text _nameTextLight = null;
        [SerializeField] private Text _nameTextDark = null;
        [SerializeField] private Text _effectText = null;
        [SerializeField] private Text _getConditionText = null;
        [SerializeField] private Text _getConditionTip = null;
        [SerializeField] private Image[] _stars = null;
        [SerializeField] private Image[] _starsDark = null;
        [SerializeField] private Button _button = null;
        /// <summary>
        /// The partner currently drawn; the click handler reads its Id and Level at click time, so
        /// it always reflects the latest RefreshUI call.
        /// </summary>
        public PartnerProfile PartnerProfile { get; set; }
        /// <summary>
        /// Set by RefreshUI and read by RefreshRankUI to choose the star layout.
        /// </summary>
        private bool _dark;
        private UnityAction onSelectAction;
        public delegate void OnSelect(string partnerID, int level);
        /// <summary>
        /// Assigned by the owner after RefreshUI; when null, clicks are ignored.
        /// </summary>
        public OnSelect OnSelectProcess;

        public void Start()
        {
            // The lambda looks up OnSelectProcess on every click instead of capturing it, so the
            // owner can reassign the delegate without registering the listener again.
            onSelectAction = () =>
            {
                if (OnSelectProcess != null)
                {
                    OnSelectProcess(PartnerProfile.Id, PartnerProfile.Level);
                }
            };
            _button.onClick.AddListener(onSelectAction);
        }

        public void RefreshUI(PartnerProfile partner, bool dark)
        {
            PartnerProfile = partner;
            _dark = dark;
            // Each lit/dark pair is toggled to opposite values, so exactly one frame and one name
            // text are visible.
            _frameLight.SetActive(!dark);
            _frameDark.SetActive(dark);
            _nameTextLight.gameObject.SetActive(!dark);
            _nameTextDark.gameObject.SetActive(dark);
            _effectText.gameObject.SetActive(!dark);
            _getConditionText.gameObject.SetActive(dark);
            _getConditionTip.gameObject.SetActive(dark);
            _roleImage.sprite = UIConfigMgr.Inst.PartnerConfig.GetIcon<Sprite>(partner.Id);
            // Dark cards tint the portrait to about 65/255 grey on each channel; lit cards reset
            // it to white, because a reused card may still carry the grey tint.
            if (dark)
            {
                // 暗圖
                _roleImage.color = new Color(0.255f, 0.255f, 0.255f);// 深灰
                _nameTextDark.text = UIConfigMgr.Inst.PartnerConfig.GetName(partner.Id);
                _getConditionTip.text = UIConfigMgr.Inst.PartnerConfig.GetGetWayMsg(partner.Id);
            }
            else
            {
                // 亮圖
                _roleImage.color = Color.white;
                _nameTextLight.text = UIConfigMgr.Inst.PartnerConfig.GetName(partner.Id);
                // The ability text is looked up with the level as well as the Id, so it follows
                // the partner's current level.
                _effectText.text = UIConfigMgr.Inst.PartnerConfig.GetAbility(partner.Id, partner.Level);
            }
            RefreshRankUI();
            // The button is switched back on here because the handler turns off every card's
            // button when its window hides.
            SwitchInteractable(true);
        }

        public void RefreshRankUI()
        {
            Image star;
            // The loop runs over _stars and indexes _starsDark with the same i, so _starsDark
            // needs at least as many entries. Example: Level 3 with five stars lights stars 0 to
            // 2, and for stars 3 and 4 disables the image and shows the matching dark star.
            for (int i = 0; i < _stars.Length; i++)
            {
                star = _stars[i];
                // In dark style every lit star object is hidden, and the dark stars are not
                // touched.
                if (_dark)
                {
                    // 暗圖
                    star.gameObject.SetActive(false);
                }
                else
                {
                    // 亮圖
                    star.gameObject.SetActive(true);
                    if (PartnerProfile.Level > i)
                    {
                        // This only toggles whether the Image draws; the star object itself stays
                        // active.
                        star.enabled = true;
                        _starsDark[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        star.enabled = false;
                        _starsDark[i].gameObject.SetActive(true);
                    }
                }
            }
        }

        public void SwitchInteractable(bool interactable)
        {
            _button.interactable = interactable;
        }
    }
}
