/*
 * Drives a reusable popup that can show an optional title, body text, a single-line or multi-line
 * input field, a note under the input, up to two buttons and a close button, then opens its
 * WindowHandler. Each Show call clears the click and end-edit listeners on its buttons and input
 * fields and rebuilds them from its arguments, so callbacks from an earlier call do not pile up.
 * Window hooks connect the pieces: before showing, a coroutine re-runs layout over several frames
 * and caps the scroll area's height. After hiding, every button and input listener is removed and
 * the caller's after-hide callback runs once. Input text passes through NGWord.CheckInputChar and
 * is cut to the clamped limit before it reaches the caller. A nested copy made by CreateSubMsg can
 * be shown over this one through ShowSubMsg, and Hide hides that copy first.
 */
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using ValriZo;

namespace VeldaNo
{
    public class CommonMsgPopUIHandler : MonoBehaviour
    {
        #region Event

        /// <summary>
        /// Raised at the end of MyOnAfterHide. Each Show adds its own onAfterHide argument here,
        /// and OnDestroy clears every subscriber.
        /// </summary>
        public event System.Action OnAfterHide;

        #endregion

        #region Inspector

        [SerializeField]
        [Tooltip("有Window跟SimpleWindow兩種可選")]
        private WindowHandler _window;
        [SerializeField]
        private VariableImage _bg;
        [SerializeField]
        private VerticalLayoutGroup _bgLayoutGroup;
        [SerializeField]
        private Button _blockBtn;
        [SerializeField]
        private Button _contentBlockBtn;
        [SerializeField]
        private Text _title;
        [SerializeField]
        private ContentSizeFitter _contentSizeFitter;
        [SerializeField]
        private VerticalLayoutGroup _contentLayoutGroup;
        [SerializeField]
        private Text _contentText;
        [SerializeField]
        private TextMeshProUGUI _contentText_TMP;
        [SerializeField]
        private ContentSizeFitter _bgSizeFitter;
        /// <summary>
        /// Upper bound for the scroll rect's height in DelaySetupUITrans. Content taller than this
        /// scrolls instead of making the popup grow.
        /// </summary>
        [SerializeField]
        private float _contentScrollRectMaxHeight = 800f;
        [SerializeField]
        private ScrollRect _contentScrollRect;
        // InputField部分。
        [SerializeField]
        private InputField _input_SingleLine;
        [SerializeField]
        private Text _input_SingleLine_Placeholder;
        [SerializeField]
        private GameObject _input_MultiLineRoot;
        [SerializeField]
        private InputField _input_MultiLine;
        [SerializeField]
        private Text _input_MultiLine_Placeholder;
        [SerializeField]
        private InputFieldCharacterNum _input_MultiLine_CharacterNum;
        // InputField下方的文字顯示。
        [SerializeField]
        private Text _contentUnderInput;
        [SerializeField]
        private TextMeshProUGUI _contentUnderInput_TMP;
        // 按鈕部分。
        [SerializeField]
        private GameObject _btnRoot;
        [SerializeField]
        private Button _btnL;
        [SerializeField]
        private CommonButtonUI _btnL_UI;
        [SerializeField]
        private SoundPlayer _btnL_Sound;
        [SerializeField]
        private Button _btnR;
        [SerializeField]
        private CommonButtonUI _btnR_UI;
        [SerializeField]
        private SoundPlayer _btnR_Sound;
        [SerializeField]
        private Button _button_Close;
        [SerializeField]
        private Button _button_Black;
        // 其他。
        [SerializeField]
        private ScrollBarDynamicDisplayer _scrollBarDynamicDisplayer;

        #endregion

        #region Private Static

        /// <summary>
        /// 單行String的最大輸入字數限制。
        /// </summary>
        public const int InputCharLimitMax_SingleLine = 15;
        /// <summary>
        /// 多行的String最大輸入字數限制。
        /// </summary>
        public const int InputCharLimitMax_MultiLine = 80;
        /// <summary>
        /// 用來判斷文字中是否有TMP的sprite標籤。
        /// </summary>
        private static readonly Regex _tmpTextRegex = new Regex(@"<sprite=\d+>");
        /// <summary>
        /// Text跟TMP的TextAlignment轉換表。
        /// </summary>
        private static Dictionary<TextAnchor, TextAlignmentOptions> _alignmentConverter;

        #endregion

        #region Private

        /// <summary>
        /// Multiplied by 4, this gives a spacing of 100 when there is no input field. With an input
        /// field the spacing is a fixed 30.
        /// </summary>
        private const float _contentGap = 25f;
        /// <summary>
        /// 如果要另開一個拿來顯示的出來的話要先實做Instantiate。
        /// </summary>
        private CommonMsgPopUIHandler _subMsg;
        /// <summary>
        /// The onAfterHide passed to the latest Show. It is kept so the next Show, or
        /// MyOnAfterHide, can unsubscribe it from OnAfterHide, so it fires at most once per Show.
        /// </summary>
        private System.Action _onAfterHideForUser;
        /// <summary>
        /// Set only by AddInputResultCallback, and only when the caller passes a result callback.
        /// </summary>
        private UnityAction<string> _onInputResultForUser;
        /// <summary>
        /// Holds the clamped limit, because AddInputResultCallback sets the field's own
        /// characterLimit to 0, which is no limit in Unity's InputField. OnInputResult enforces
        /// this value instead.
        /// </summary>
        private int _inputCharacterLimit;
        /// <summary>
        /// The field that AddInputResultCallback last wired. OnInputResult writes corrected or
        /// trimmed text back into it.
        /// </summary>
        private InputField _currentInput;
        private float _autoCloseTime = -1;

        #endregion

        #region Public

        /// <summary>
        /// Both properties forward to the window, so they reflect its animation state, not what
        /// Show was last asked to do.
        /// </summary>
        public bool IsShowing { get { return _window.IsShowing; } }
        public bool IsHiding { get { return _window.IsHiding; } }

        #endregion

        #region Unity Callback

        /// <summary>
        /// Window hooks are subscribed once per instance, including clones made by CreateSubMsg,
        /// and OnDestroy removes them.
        /// </summary>
        private void Awake()
        {
            _window.OnShowBefore += MyOnShowBefore;
            _window.OnAfterShow += MyOnAfterShow;
            _window.OnAfterHide += MyOnAfterHide;
        }

        private void OnDestroy()
        {
            // Drops every external subscriber so they are no longer referenced from this destroyed
            // component.
            OnAfterHide = null;

            if (_window != null)
            {
                _window.OnShowBefore -= MyOnShowBefore;
                _window.OnAfterShow -= MyOnAfterShow;
                _window.OnAfterHide -= MyOnAfterHide;
                _window = null;
            }
        }

        #endregion

        #region Public Function

        /// <summary>
        /// Each part is shown or hidden from its own arguments: an empty string hides that part,
        /// and empty texts on both buttons with hasClose false lets clicks on the blank areas close
        /// the popup. Padding is chosen from the title and button flags, and _window.Show runs
        /// last, so the window's show hook sees the finished content.
        /// </summary>
        public void Show(
            // 標題的內容，沒有傳入的話會直接是沒有標題。
            string title,
            // 敘述的內容，沒有的話會整個不顯示。
            string content,
            TextAnchor alignment,
            Color contentTextColor,
            // 按鈕的文字，沒有傳入的話按鈕會直接被關閉。
            string btnL_text, BtnBGColor btnL_bg, UnityAction onClick_BtnL, bool closeIfClickBtnL, string btnL_Sound,
            string btnR_text, BtnBGColor btnR_bg, UnityAction onClick_BtnR, bool closeIfClickBtnR, string btnR_Sound,
            bool hasClose, UnityAction onClick_Close,
            // 為true時按Black會關閉視窗；若沒有任何按鈕且hasClose為false，按空白處也會關閉視窗。
            bool closeIfClickBlack,
            System.Action onAfterHide,
            // 輸入文字相關。
            InputText input, InputField.ContentType inputType, int characterLimit,
            // 預設輸入文字。
            string inputDefaultText,
            // 輸入文字的預設Placeholder。
            string placeholder,
            UnityAction<string> onInputResult,
            // 輸入框下方的特別訊息文字，主要是要來提醒玩家輸入的規則，沒有傳的話就不顯示。
            string contentUnderInput, TextAnchor alignmentUnderInput, Color contentUnderInputTextColor)
        {
            //
            // 處理標題。
            //

            var haveTitle = false;

            // Background sprite index 1 is used without a title and 0 with one. haveTitle later
            // picks the padding.
            if (string.IsNullOrEmpty(title))
            {
                _title.text = string.Empty;
                _bg.ChangeSprite(1, false);
            }
            else
            {
                _title.text = title;
                _bg.ChangeSprite(0, false);
                haveTitle = true;
            }

            //
            // 處理內容。
            //

            if (string.IsNullOrEmpty(content))
            {
                _contentText.gameObject.SetActive(false);
                _contentText_TMP.gameObject.SetActive(false);
            }
            else
            {
                // 文中有使用到TMP的sprite，改用TMP顯示。
                if (CommonMsgPopUIHandler._tmpTextRegex.IsMatch(content))
                {
                    // The regex matches tags such as <sprite=3>, which only the TextMeshPro
                    // component renders. The legacy Text object is hidden so only one copy is
                    // visible.
                    _contentText.gameObject.SetActive(false);
                    _contentText_TMP.gameObject.SetActive(true);

                    _contentText_TMP.text = content;
                    // Every one of the nine TextAnchor values is in the converter table, so this
                    // lookup cannot miss.
                    _contentText_TMP.alignment = CommonMsgPopUIHandler._alignmentConverter[alignment];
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
            }

            //
            // 處理輸入文字。
            //

            _input_SingleLine.onEndEdit.RemoveAllListeners();
            _input_MultiLine.onEndEdit.RemoveAllListeners();

            // With no input, both fields are hidden. Their end-edit listeners were already cleared
            // just above.
            if (input == InputText.None)
            {
                _input_SingleLine.gameObject.SetActive(false);
                _input_MultiLineRoot.SetActive(false);

                // 把內容往下推。
                _contentLayoutGroup.spacing = CommonMsgPopUIHandler._contentGap * 4;
            }
            else
            {
                // 把內容往下推。
                _contentLayoutGroup.spacing = 30f;

                // Any value other than None and SingleLine, which means MultiLine, takes the else
                // branch.
                if (input == InputText.SingleLine)
                {
                    _input_SingleLine.gameObject.SetActive(true);
                    _input_MultiLineRoot.SetActive(false);

                    // Clamped, 0 becomes 1 and 40 becomes 15 here, while in the multi-line branch
                    // 40 stays 40 and 200 becomes 80. The limit must be set before
                    // AddInputResultCallback, which reads it and then replaces it with 0.
                    _input_SingleLine.characterLimit = Mathf.Clamp(characterLimit, 1, InputCharLimitMax_SingleLine);
                    // The text is set before AddInputResultCallback, which reports a non-empty
                    // default text to the caller right away.
                    _input_SingleLine.text = inputDefaultText;
                    _input_SingleLine_Placeholder.text = placeholder;
                    AddInputResultCallback(_input_SingleLine, onInputResult);
                    _input_SingleLine.contentType = inputType;
                }
                else
                {
                    _input_SingleLine.gameObject.SetActive(false);
                    _input_MultiLineRoot.SetActive(true);

                    _input_MultiLine.characterLimit = Mathf.Clamp(characterLimit, 1, InputCharLimitMax_MultiLine);
                    // The counter gets the clamped value before AddInputResultCallback sets the
                    // field's own limit to 0.
                    _input_MultiLine_CharacterNum.SetCharacterLimit(_input_MultiLine.characterLimit);
                    _input_MultiLine.text = inputDefaultText;
                    _input_MultiLine_Placeholder.text = placeholder;
                    AddInputResultCallback(_input_MultiLine, onInputResult);
                    _input_MultiLine.contentType = inputType;
                }
            }

            //
            // 處理補充在輸入框下方的文字。
            //

            if (string.IsNullOrEmpty(contentUnderInput))
            {
                _contentUnderInput.gameObject.SetActive(false);
                _contentUnderInput_TMP.gameObject.SetActive(false);
            }
            else
            {
                // 文中有使用到TMP的sprite，改用TMP顯示。
                if (CommonMsgPopUIHandler._tmpTextRegex.IsMatch(contentUnderInput))
                {
                    _contentUnderInput.gameObject.SetActive(false);
                    _contentUnderInput_TMP.gameObject.SetActive(true);

                    _contentUnderInput_TMP.text = contentUnderInput;
                    _contentUnderInput_TMP.alignment = CommonMsgPopUIHandler._alignmentConverter[alignmentUnderInput];
                    _contentUnderInput_TMP.color = contentUnderInputTextColor;
                }
                else
                {
                    _contentUnderInput.gameObject.SetActive(true);
                    _contentUnderInput_TMP.gameObject.SetActive(false);

                    _contentUnderInput.text = contentUnderInput;
                    _contentUnderInput.alignment = alignmentUnderInput;
                    _contentUnderInput.color = contentUnderInputTextColor;
                }
            }

            //
            // 處理按鈕。
            //

            var haveButton = false;

            // Listeners are cleared first so repeated Show calls do not stack handlers on the same
            // button.
            _btnL.onClick.RemoveAllListeners();

            if (string.IsNullOrEmpty(btnL_text))
            {
                _btnL_UI.gameObject.SetActive(false);
            }
            else
            {
                _btnL_UI.gameObject.SetActive(true);
                _btnL_UI.Set(btnL_text, btnL_bg);

                if (onClick_BtnL != null)
                {
                    _btnL.onClick.AddListener(onClick_BtnL);
                }

                // Hide is added after the caller's listener, so the caller's action runs first
                // when the button is clicked.
                if (closeIfClickBtnL)
                {
                    _btnL.onClick.AddListener(Hide);
                }

                // The sound name is only updated for a visible button. A hidden button keeps the
                // previous name.
                _btnL_Sound.AudioName = btnL_Sound;
                haveButton = true;
            }

            _btnR.onClick.RemoveAllListeners();

            if (string.IsNullOrEmpty(btnR_text))
            {
                _btnR_UI.gameObject.SetActive(false);
            }
            else
            {
                _btnR_UI.gameObject.SetActive(true);
                _btnR_UI.Set(btnR_text, btnR_bg);

                if (onClick_BtnR != null)
                {
                    _btnR.onClick.AddListener(onClick_BtnR);
                }

                if (closeIfClickBtnR)
                {
                    _btnR.onClick.AddListener(Hide);
                }

                _btnR_Sound.AudioName = btnR_Sound;
                haveButton = true;
            }

            _button_Close.onClick.RemoveAllListeners();

            // A visible close button always hides the popup, after running onClick_Close if one
            // was given.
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

            // closeIfClickBlack為true時按Black會讓這個視窗關閉。
            _button_Black.onClick.RemoveAllListeners();
            _blockBtn.onClick.RemoveAllListeners();
            _contentBlockBtn.onClick.RemoveAllListeners();
            // When closeIfClickBlack is false, _button_Black has no listeners left from the clears
            // above, so clicking it does nothing.
            if (closeIfClickBlack)
            {
                if (onClick_Close != null)
                {
                    _button_Black.onClick.AddListener(onClick_Close);
                }
                _button_Black.onClick.AddListener(Hide);
            }

            // 如果目前沒有任何按鈕，按空白處這個視窗就會直接關閉。
            if (string.IsNullOrEmpty(btnL_text) && string.IsNullOrEmpty(btnR_text) && !hasClose)
            {
                // This runs only when no button text is given and hasClose is false. Both
                // blank-area buttons then get onClick_Close followed by Hide; otherwise they stay
                // without listeners.
                if (onClick_Close != null)
                {
                    _blockBtn.onClick.AddListener(onClick_Close);
                    _contentBlockBtn.onClick.AddListener(onClick_Close);
                }
                _blockBtn.onClick.AddListener(Hide);
                _contentBlockBtn.onClick.AddListener(Hide);
            }

            // 沒有按鈕的時候把按鈕區域關掉。
            _btnRoot.SetActive(!string.IsNullOrEmpty(btnL_text) || !string.IsNullOrEmpty(btnR_text));

            // Swaps in the new after-hide callback. A previous Show's callback that never fired is
            // removed so it cannot run for this popup.
            if (_onAfterHideForUser != null)
            {
                OnAfterHide -= _onAfterHideForUser;
            }
            _onAfterHideForUser = onAfterHide;
            if (_onAfterHideForUser != null)
            {
                OnAfterHide += _onAfterHideForUser;
            }

            // The padding matches the background sprite chosen above. With a title: top 265,
            // bottom 160 with buttons or 180 without. Without a title: top 215, bottom 160 or 215.
            if (haveTitle)
            {
                _bgLayoutGroup.padding.top = 265;
                _bgLayoutGroup.padding.bottom = haveButton ? 160 : 180;
            }
            else
            {
                _bgLayoutGroup.padding.top = 215;
                _bgLayoutGroup.padding.bottom = haveButton ? 160 : 215;
            }

            // MyOnShowBefore is subscribed to the window's OnShowBefore, so the layout coroutine
            // follows from this call.
            _window.Show();
        }

        /// <summary>
        /// Takes the same parameters as Show and passes them unchanged to the nested copy made by
        /// CreateSubMsg, so a second message can appear over this one.
        /// </summary>
        public bool ShowSubMsg(
            string title,
            string content,
            TextAnchor alignment,
            Color contentTextColor,
            string btnL_text, BtnBGColor btnL_bg, UnityAction onClick_BtnL, bool closeIfClickBtnL, string btnL_Sound,
            string btnR_text, BtnBGColor btnR_bg, UnityAction onClick_BtnR, bool closeIfClickBtnR, string btnR_Sound,
            bool hasClose, UnityAction onClick_Close,
            bool closeIfClickBlack,
            System.Action onAfterHide,
            InputText input, InputField.ContentType inputType, int characterLimit,
            string inputDefaultText,
            string placeholder,
            UnityAction<string> onInputResult,
            string contentUnderInput, TextAnchor alignmentUnderInput, Color contentUnderInputTextColor)
        {
            // 主視窗正在關閉或沒有建立subMsg時無法顯示，回傳false；顯示成功回傳true。
            if (_window.IsHiding || _subMsg == null)
            {
                return false;
            }

            _subMsg.Show(
                title,
                content,
                alignment,
                contentTextColor,
                btnL_text, btnL_bg, onClick_BtnL, closeIfClickBtnL, btnL_Sound,
                btnR_text, btnR_bg, onClick_BtnR, closeIfClickBtnR, btnR_Sound,
                hasClose, onClick_Close,
                closeIfClickBlack,
                onAfterHide,
                input, inputType, characterLimit, inputDefaultText, placeholder, onInputResult,
                contentUnderInput, alignmentUnderInput, contentUnderInputTextColor);

            return true;
        }

        /// <summary>
        /// Buttons created with a close flag call this method as well. The nested popup is hidden
        /// first, unless it is already hiding.
        /// </summary>
        public void Hide()
        {
            // 有subMsg的話主Msg關閉前要先關閉subMsg。
            if (_subMsg != null && !_subMsg.IsHiding)
            {
                _subMsg.Hide();
            }

            _window.Hide(false);
        }

        /// <summary>
        /// 請在起始處先進行對subMsg的Instantiate。
        /// </summary>
        public void CreateSubMsg()
        {
            // The clone copies this whole hierarchy as a child, and its own _subMsg starts null
            // because that field is not serialized, so ShowSubMsg on the clone returns false. Its
            // Awake subscribes its own window hooks.
            var subMsgObj = GameObject.Instantiate(gameObject, transform);
            subMsgObj.name = "SubMsg";
            _subMsg = subMsgObj.GetComponent<CommonMsgPopUIHandler>();
        }

        #endregion

        #region Private Function

        //
        // UI動畫相關。
        //

        private void MyOnShowBefore()
        {
            // The scroll bar displayer stays off while DelaySetupUITrans reshapes the scroll area,
            // and MyOnAfterShow turns it back on.
            _scrollBarDynamicDisplayer.enabled = false;
            StartCoroutine(DelaySetupUITrans());
        }

        private void MyOnAfterShow()
        {
            _scrollBarDynamicDisplayer.enabled = true;
        }

        private void MyOnAfterHide()
        {
            // 避免快速按鈕時會導致功能被呼叫到兩次。
            _btnL.onClick.RemoveAllListeners();
            // All six button event lists are emptied, so a click arriving during or after the hide
            // cannot run a caller's action again.
            _btnR.onClick.RemoveAllListeners();
            _button_Close.onClick.RemoveAllListeners();
            _button_Black.onClick.RemoveAllListeners();
            _blockBtn.onClick.RemoveAllListeners();
            _contentBlockBtn.onClick.RemoveAllListeners();
            // InputField的事件也會要關閉。
            _input_SingleLine.onEndEdit.RemoveAllListeners();
            _input_MultiLine.onEndEdit.RemoveAllListeners();

            _window.Hide(_subMsg != null);

            // This runs after the listeners are cleared, so a user callback can call Show again.
            // The user callback is removed from the event before the handlers run, so a callback
            // added by such a Show stays subscribed.
            var handlers = OnAfterHide;
            // A delegate is immutable, so handlers still contains the user callback after the -=
            // below. It runs this once and is no longer subscribed afterwards.
            if (handlers != null)
            {
                if (_onAfterHideForUser != null)
                {
                    OnAfterHide -= _onAfterHideForUser;
                    _onAfterHideForUser = null;
                }

                handlers();
            }
        }

        //
        // UI調整相關。
        //

        private IEnumerator DelaySetupUITrans()
        {
            // UI調整需要先整體關了再打開，否則ScrollRect會卡住不能往上(往下是可以的)。
            _contentSizeFitter.enabled = false;
            _bgSizeFitter.enabled = false;
            // Each yield return null waits one frame. The fitters are turned off for one frame and
            // back on for one frame before the size is read.
            yield return null;
            _contentSizeFitter.enabled = true;
            _bgSizeFitter.enabled = true;
            yield return null;
            // The size is read after the fitters had a frame to recompute. For example, a content
            // height of 1200 becomes 800 with the default cap, and the width is copied unchanged.
            var size = (_contentSizeFitter.transform as RectTransform).sizeDelta;
            if (size.y > _contentScrollRectMaxHeight)
            {
                size.y = _contentScrollRectMaxHeight;
            }
            (_contentScrollRect.transform as RectTransform).sizeDelta = size;
            yield return null;
            // 跑兩個frame的ScrollRect才會真的置頂，原因不明。
            yield return null;
            // In Unity's ScrollRect, a vertical normalized position of 1 is the top.
            _contentScrollRect.verticalNormalizedPosition = 1;
        }

        //
        // 有文字輸入的時候接收。
        //

        private void AddInputResultCallback(InputField input, UnityAction<string> onInputResultForUser)
        {
            // Without a result callback, no end-edit listener is added and the field keeps its
            // clamped characterLimit.
            if (onInputResultForUser == null)
            {
                return;
            }

            _currentInput = input;
            // The clamped limit is stored, then the field's own limit is lifted. This lets
            // OnInputResult see the full text and cut it to _inputCharacterLimit itself.
            _inputCharacterLimit = input.characterLimit;
            input.characterLimit = 0;
            _onInputResultForUser = onInputResultForUser;
            input.onEndEdit.AddListener(OnInputResult);

            // 這是有時候程式先知道文字內容是什麼的狀況下傳值。
            if (!string.IsNullOrEmpty(input.text))
            {
                // Show sets the field's text before calling this method, so a non-empty default
                // text is reported at once, with the same checks as typed input.
                OnInputResult(input.text);
            }
        }

        private void OnInputResult(string s)
        {
            if (_onInputResultForUser == null)
            {
                return;
            }

            // CheckInputChar may change s through ref. When it returns true, s is written back to
            // the field.
            if (NGWord.CheckInputChar(ref s))
            {
                _currentInput.text = s;
            }

            // For example, with a limit of 15 and an 18-character s, the field is cut to its first
            // 15 characters and the callback receives that shorter text.
            if (s.Length <= _inputCharacterLimit)
            {
                _onInputResultForUser(s);
            }
            else
            {
                _currentInput.text = s.Substring(0, _inputCharacterLimit);
                _onInputResultForUser(_currentInput.text);
            }
        }

        #endregion

        #region Inner Class & Enum

        /// <summary>
        /// Selects which input field Show activates. Any value other than None and SingleLine takes
        /// the multi-line path.
        /// </summary>
        public enum InputText
        {
            None,
            SingleLine,
            MultiLine,
        }

        #endregion

        #region Script Life Cycle

        /// <summary>
        /// Builds the table once, before any instance is used. It covers all nine TextAnchor values
        /// and maps the Middle anchors to TextMeshPro's Midline options.
        /// </summary>
        static CommonMsgPopUIHandler()
        {
            CommonMsgPopUIHandler._alignmentConverter = new Dictionary<TextAnchor, TextAlignmentOptions>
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
        }

        #endregion
    }
}
