/*
 * Shows a general message popup. Show sets the title and background skin, puts the content into
 * either the plain Text or the TextMeshPro label, configures two optional buttons, a close button
 * and background clicks, sets padding, and then opens the window. Each call first clears the
 * listeners the previous call left behind. When the window has finished hiding, MyOnAfterHide
 * raises OnAfterHide, drops the one-shot callback passed to Show and clears every button listener,
 * so a Show's handlers last for one showing only.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ValriZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using UnityAction = UnityEngine.Events.UnityAction;
using TMP_Text = TMPro.TMP_Text;

namespace VeldaNo
{
    public class MsgPopUIHandler : MonoBehaviour
    {
        public event Action OnAfterHide;

        public enum InputText
        {
            None,
            SingleLine,
            MultiLine
        }

        public bool IsHiding => _window.IsHiding;

        [SerializeField] private WindowHandler _window;
        [SerializeField] private VariableImage _bg;
        [SerializeField] private VerticalLayoutGroup _bgLayoutGroup;

        [Header("Block")]
        [SerializeField] private Button _blockBtn;

        [Header("Content")]
        [SerializeField] private Text _title;

        [SerializeField] private Text _contentText;
        [SerializeField] private TextMeshProUGUI _contentText_TMP;
        [SerializeField] private ContentSizeFitter _bgSizeFitter;
        [SerializeField]
        private float _contentScrollRectMaxHeight = 800;

        private const float _contentGap = 25f;

        private float _autoCloseTime = -1f;

        [Header("Btns")]
        [SerializeField] private GameObject _btnRoot;
        [SerializeField] private Button _btnL;
        [SerializeField] private TextMeshProUGUI _btnL_TMP;
        [SerializeField] private Button _btnR;
        [SerializeField] private TextMeshProUGUI _btnR_TMP;
        [SerializeField] private Button _button_Close;

        [Header("BlackImage")]
        [SerializeField] private Button _button_Black;

        #region PublicAPI
        /// <summary>
        /// A button gets listeners only when its text is non-empty. Its own callback is added
        /// before Hide, and UnityEvent calls listeners in the order they were added, so the
        /// caller's action runs before the popup starts hiding.
        /// </summary>
        public void Show(
            string title,
            Color contentTextColor,
            string content = null,
            TextAnchor alignment = TextAnchor.MiddleCenter,
            string btnL_text = null,
            UnityAction onClick_BtnL = null,
            bool closeIfClickBtnL = true,
            string btnR_text = null,
            UnityAction onClick_BtnR = null,
            bool closeIfClickBtnR = true,
            bool hasClose = false,
            UnityAction onClick_Close = null,
            bool closeIfClickBlack = false,
            Action onAfterHide = null)
        {
            bool hasTitle = false;
            // An empty or null title clears the title text and picks the skin without a title
            // area; the hasTitle flag set here also chooses the padding further down.
            if (string.IsNullOrEmpty(title))
            {
                _title.text = string.Empty;
                _bg.ChangeSprite((int)VariableImage.SiriusSkin.NofreetitleSkin, false);
            }
            else
            {
                _title.text = title;
                _bg.ChangeSprite((int)VariableImage.SiriusSkin.FreetitleSkin, false);
                hasTitle = true;
            }

            if (string.IsNullOrEmpty(content))
            {
                _contentText.gameObject.SetActive(false);
                _contentText_TMP.gameObject.SetActive(false);
            }
            else if (_tmpTextRegex.IsMatch(content))
            {
                _contentText.gameObject.SetActive(false);
                _contentText_TMP.gameObject.SetActive(true);
                _contentText_TMP.text = content;
                _contentText_TMP.alignment = _alignmentConverter[alignment];
                _contentText_TMP.color = contentTextColor;
            }
            else
            {
                _contentText.gameObject.SetActive(true);
                _contentText_TMP.gameObject.SetActive(false);
                _contentText.text = content;
                _contentText.alignment = alignment;
                _contentText.color = contentTextColor;
            }

            bool hasBtn = false;

            #region Btn
            // L
            _btnL.onClick.RemoveAllListeners();
            if (string.IsNullOrEmpty(btnL_text))
            {
                _btnL_TMP.gameObject.SetActive(false);
            }
            else
            {
                _btnL_TMP.gameObject.SetActive(true);
                _btnL_TMP.text = btnL_text;
                if (onClick_BtnL != null)
                {
                    _btnL.onClick.AddListener(onClick_BtnL);
                }
                if (closeIfClickBtnL)
                {
                    _btnL.onClick.AddListener(Hide);
                }
                hasBtn = true;
            }

            //R
            _btnR.onClick.RemoveAllListeners();
            if (string.IsNullOrEmpty(btnR_text))
            {
                _btnR_TMP.gameObject.SetActive(false);
            }
            else
            {
                _btnR_TMP.gameObject.SetActive(true);
                _btnR_TMP.text = btnR_text;
                if (onClick_BtnR != null)
                {
                    _btnR.onClick.AddListener(onClick_BtnR);
                }
                if (closeIfClickBtnR)
                {
                    _btnR.onClick.AddListener(Hide);
                }
                hasBtn = true;
            }

            // Close
            _button_Close.onClick.RemoveAllListeners();
            // The close button always hides the popup, even when onClick_Close is null.
            if (hasClose)
            {
                _button_Close.gameObject.SetActive(true);
                if (onClick_Close != null)
                {
                    _button_Close.onClick.AddListener(onClick_Close);
                }
                _button_Close.onClick.AddListener(Hide);
            }
            else
            {
                _button_Close.gameObject.SetActive(false);
            }

            _button_Black.onClick.RemoveAllListeners();
            _blockBtn.onClick.RemoveAllListeners();
            // onClick_Close also runs for background clicks. _blockBtn is wired only when the
            // popup has no left, right or close button; otherwise it stays without listeners.
            if (closeIfClickBlack)
            {
                if (onClick_Close != null)
                {
                    _button_Black.onClick.AddListener(onClick_Close);
                }
                _button_Black.onClick.AddListener(Hide);

                if (string.IsNullOrEmpty(btnL_text) && string.IsNullOrEmpty(btnR_text) && !hasClose)
                {
                    if (onClick_Close != null)
                    {
                        _blockBtn.onClick.AddListener(onClick_Close);
                    }
                    _blockBtn.onClick.AddListener(Hide);
                }
            }
            #endregion Btn

            _btnRoot.SetActive(!string.IsNullOrEmpty(btnL_text) || !string.IsNullOrEmpty(btnR_text));

            // Unhooks the callback from the previous Show before storing the new one, so showing
            // again before a hide finishes leaves only the latest callback subscribed.
            if (_onAfterHideForUser != null)
            {
                OnAfterHide -= _onAfterHideForUser;
            }
            _onAfterHideForUser = onAfterHide;
            if (_onAfterHideForUser != null)
            {
                OnAfterHide += _onAfterHideForUser;
            }

            // Padding with a title is top 265, with bottom 160 when there are buttons or 180
            // without; with no title it is top 215, with bottom 160 or 215.
            if (hasTitle)
            {
                _bgLayoutGroup.padding.top = 265;
                _bgLayoutGroup.padding.bottom = hasBtn ? 160 : 180;
            }
            else
            {
                _bgLayoutGroup.padding.top = 215;
                _bgLayoutGroup.padding.bottom = hasBtn ? 160 : 215;
            }

            _window.Show();
        }

        /// <summary>
        /// Bound as a listener by Show; passes false to the window's Hide.
        /// </summary>
        public void Hide()
        {
            _window.Hide(false);
        }
        #endregion PublicAPI

        #region Interal
        /// <summary>
        /// Matches a sprite tag holding one or more digits anywhere in the text, such as
        /// &lt;sprite=12&gt;; a tag naming a sprite does not match.
        /// </summary>
        static readonly Regex _tmpTextRegex = new Regex("<sprite=\\d+>");

        /// <summary>
        /// Subscribed once for the object's life and undone in OnDestroy.
        /// </summary>
        private void Awake()
        {
            _window.OnAfterHide += MyOnAfterHide;
        }

        /// <summary>
        /// Drops all outside subscribers and, if the window reference still exists, unhooks from
        /// it.
        /// </summary>
        private void OnDestroy()
        {
            OnAfterHide = null;
            if (_window != null)
            {
                _window.OnAfterHide -= MyOnAfterHide;
                _window = null;
            }
        }

        /// <summary>
        /// Covers all nine TextAnchor values, so the lookup in Show always finds an entry.
        /// </summary>
        static readonly Dictionary<TextAnchor, TextAlignmentOptions> _alignmentConverter = new Dictionary<TextAnchor, TextAlignmentOptions>
        {
            { TextAnchor.UpperLeft, TextAlignmentOptions.TopLeft },
            { TextAnchor.UpperCenter, TextAlignmentOptions.Top },
            { TextAnchor.UpperRight, TextAlignmentOptions.TopRight },
            { TextAnchor.MiddleLeft, TextAlignmentOptions.MidlineLeft },
            { TextAnchor.MiddleCenter, TextAlignmentOptions.Center },
            { TextAnchor.MiddleRight, TextAlignmentOptions.MidlineRight },
            { TextAnchor.LowerLeft, TextAlignmentOptions.BottomLeft },
            { TextAnchor.LowerCenter, TextAlignmentOptions.Bottom },
            { TextAnchor.LowerRight, TextAlignmentOptions.BottomRight },
        };

        /// <summary>
        /// The callback passed to the latest Show, kept so that exact delegate can be unsubscribed
        /// from OnAfterHide.
        /// </summary>
        private Action _onAfterHideForUser = null;

        /// <summary>
        /// Runs once the window has finished hiding. The Show callback is removed right after it is
        /// invoked, so it fires for one hide only, while handlers added directly to OnAfterHide
        /// stay.
        /// </summary>
        private void MyOnAfterHide()
        {
            if (OnAfterHide != null)
            {
                OnAfterHide();
                if (_onAfterHideForUser != null)
                {
                    OnAfterHide -= _onAfterHideForUser;
                    _onAfterHideForUser = null;
                }
            }

            // Clearing here leaves every button inert until the next Show wires it again.
            _btnL.onClick.RemoveAllListeners();
            _btnR.onClick.RemoveAllListeners();
            _button_Close.onClick.RemoveAllListeners();
            _button_Black.onClick.RemoveAllListeners();
            _blockBtn.onClick.RemoveAllListeners();
        }
        #endregion Interal
    }
}
