/*
 * Central pop-up service. Callers ask for a message either by type or by a long list of button,
 * text and input options. A request is either shown at once as a sub message on the common pop-up
 * or put in showPopUIDataQueue, which is shown one entry at a time. curShowingPopUIData marks the
 * queued request on screen, and Update hides it when its duration runs out. Each pop-up's
 * OnAfterHide clears that marker and, a frame later, shows the next request. SwitchLocker pauses
 * dequeuing and ForceHideAll empties everything.
 */
using UnityEngine;
using UnityEngine.Events;
using ValriZo;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.UI;
using VeldaNo;

namespace VeldaNo
{
    public class PopMsgUIHandler : ValriZo.ISingletonMono<PopMsgUIHandler>
    {
        /// <summary>
        /// Only ReceiveMailGoods and Common ever reach the queue. Show(PopType, ...) turns the
        /// first three types into Common requests through the full Show.
        /// </summary>
        public enum PopType
        {
            NoBtnMsg,
            ConfirmMsg,
            MsgWithYesOrNo,
            ReceiveMailGoods,
            Common
        }

        /// <summary>
        /// One queued request, holding every setting needed to show it later when it reaches the
        /// front of the queue.
        /// </summary>
        private class ShowPopUIData
        {
            public PopType Type;

            public string Title;
            public string Content;
            public TextAnchor Alignment;
            public Color ContentTextColor;
            public string BtnL_text;
            public BtnBGColor BtnL_bg;
            public UnityAction OnClick_BtnL;
            public bool CloseIfClickBtnL;
            public string BtnL_Sound;
            public string BtnR_text;
            public BtnBGColor BtnR_bg;
            public UnityAction OnClick_BtnR;
            public bool CloseIfClickBtnR;
            public bool HasClose;
            public UnityAction OnClick_Close;
            /// <summary>
            /// Seconds before Update hides the request. 0 means it stays until it is closed some
            /// other way.
            /// </summary>
            public float Duration;
            public bool CloseIfClickBlack;
            public string BtnR_Sound;
            public Action OnAfterHide;
            public CommonMsgPopUIHandler.InputText Input;
            public InputField.ContentType InputType;
            public int CharacterLimit;
            public string InputDefaultText;
            public string Placeholder;
            public UnityAction<string> OnInputResult;
            public string ContentUnderInput;
            public TextAnchor AlignmentUnderInput;
            public Color ContentUnderInputTextColor;
            /// <summary>
            /// Short form used for requests that take the default branch of Show(PopType, ...).
            /// onNo goes to the left button and onYes to the right, and every other field keeps its
            /// default value.
            /// </summary>
            public ShowPopUIData(PopType type, string content, UnityAction onYes, UnityAction onNo, float duration)
            {
                Type = type;
                Content = content;
                OnClick_BtnL = onNo;
                OnClick_BtnR = onYes;
                Duration = duration;
            }

            /// <summary>
            /// Long form built by the full Show; its Type is always Common.
            /// </summary>
            public ShowPopUIData(
                 string title,
                 string content,
                 TextAnchor alignment,
                 Color contentTextColor,
                 string btnL_text,
                 BtnBGColor btnL_bg,
                 UnityAction onClick_BtnL,
                 bool closeIfClickBtnL,
                 string btnL_Sound,
                 string btnR_text,
                 BtnBGColor btnR_bg,
                 UnityAction onClick_BtnR,
                 bool closeIfClickBtnR,
                 string btnR_Sound,
                 bool hasClose,
                 UnityAction onClick_Close,
                 float autoHideSec,
                 bool closeIfClickBlack,
                 Action onAfterHide,
                 CommonMsgPopUIHandler.InputText input,
                 InputField.ContentType inputType,
                 int characterLimit,
                 string inputDefaultText,
                 string placeholder,
                 UnityAction<string> onInputResult,
                 string contentUnderInput,
                 TextAnchor alignmentUnderInput,
                 Color contentUnderInputTextColor)
            {
                Type = PopType.Common;
                Title = title;
                Content = content;
                Alignment = alignment;
                ContentTextColor = contentTextColor;
                BtnL_text = btnL_text;
                BtnL_bg = btnL_bg;
                OnClick_BtnL = onClick_BtnL;
                CloseIfClickBtnL = closeIfClickBtnL;
                BtnL_Sound = btnL_Sound;
                BtnR_text = btnR_text;
                BtnR_bg = btnR_bg;
                OnClick_BtnR = onClick_BtnR;
                CloseIfClickBtnR = closeIfClickBtnR;
                BtnR_Sound = btnR_Sound;
                HasClose = hasClose;
                OnClick_Close = onClick_Close;
                Duration = autoHideSec;
                CloseIfClickBlack = closeIfClickBlack;
                OnAfterHide = onAfterHide;
                Input = input;
                InputType = inputType;
                CharacterLimit = characterLimit;
                InputDefaultText = inputDefaultText;
                Placeholder = placeholder;
                OnInputResult = onInputResult;
                ContentUnderInput = contentUnderInput;
                AlignmentUnderInput = alignmentUnderInput;
                ContentUnderInputTextColor = contentUnderInputTextColor;
            }
        }

        /// <summary>
        /// Scrolling pop-up that shows ReceiveMailGoods requests.
        /// </summary>
        [SerializeField]
        private ScrollMsgPopUIHandler receiveMailGoodsPopUI;
        /// <summary>
        /// Pop-up that shows every queued Common request and every sub message.
        /// </summary>
        [SerializeField]
        private CommonMsgPopUIHandler commonMsgPopUI;
         
        /// <summary>
        /// Queued request now on screen, or null when there is none. checkQueueToShowPopUI only
        /// dequeues while this is null, which keeps queued pop-ups strictly one at a time.
        /// </summary>
        private ShowPopUIData curShowingPopUIData;

        private Queue<ShowPopUIData> showPopUIDataQueue = new Queue<ShowPopUIData>();
        /// <summary>
        /// Realtime moment after which Update hides the current request.
        /// </summary>
        private float autoCloseTime = 0f;

        /// <summary>
        /// While true, checkQueueToShowPopUI leaves requests in the queue.
        /// </summary>
        private bool isLock = false;
        /// <summary>
        /// Both pop-ups report their hides to OnAfterHide, and that is what moves the queue on to
        /// the next request.
        /// </summary>
        protected override void init()
        {
            receiveMailGoodsPopUI.Init();
            receiveMailGoodsPopUI.OnAfterHide += OnAfterHide;

            commonMsgPopUI.OnAfterHide += OnAfterHide;
            commonMsgPopUI.CreateSubMsg();
        }

        private void Update()
        {
            // Only a current request with a non-zero duration is timed.
            if (curShowingPopUIData == null || curShowingPopUIData.Duration == 0)
                return;

            // realtimeSinceStartup is not scaled by Time.timeScale, so the countdown keeps running
            // when game time is slowed or paused. Example: shown at 12.0 with Duration 3 gives a
            // deadline of 15.0, and the first frame at or after 15.0 gets past this check.
            if (Time.realtimeSinceStartup < autoCloseTime)
                return;

            // Only the pop-up is hidden here; curShowingPopUIData is cleared later by OnAfterHide.
            switch (curShowingPopUIData.Type)
            {
                case PopType.ReceiveMailGoods:
                    receiveMailGoodsPopUI.Hide();
                    break;
                case PopType.Common:
                    commonMsgPopUI.Hide();
                    break;
            }
        }

        /// <summary>
        /// The three simple types are mapped to fixed settings for the full Show, each with
        /// autoUseSubMsg set. Such a message therefore appears at once as a sub message, and
        /// autoHideSec only applies when the common pop-up is hiding and the request is queued
        /// instead. content must not be null, because Replace is called on it.
        /// </summary>
        public void Show(PopType type, string content, UnityAction onYes = null, UnityAction onNo = null, float autoHideSec = 0f)
        {
            // Turns each two-character backslash-n sequence into a real line break.
            content = content.Replace("\\n", "\n");
            switch (type)
            {
                // Neither button gets text, and closeIfClickBlack is set here, unlike in the other
                // two types.
                case PopType.NoBtnMsg:
                    Show(content: content,
                              title: null,
                              alignment: TextAnchor.MiddleCenter,
                              contentTextColor: Color.white,
                              btnL_text: null,
                              btnL_bg: BtnBGColor.Red,
                              onClick_BtnL: null,
                              closeIfClickBtnL: true,
                              btnL_Sound: "app_check",
                              btnR_text: null,
                              btnR_bg: BtnBGColor.Green,
                              onClick_BtnR: null,
                              closeIfClickBtnR: true,
                              btnR_Sound: "app_check",
                              hasClose: false,
                              onClick_Close: null,
                              autoHideSec: autoHideSec,
                              closeIfClickBlack: true,
                              onAfterHide: null,
                              input: CommonMsgPopUIHandler.InputText.None,
                              inputType: InputField.ContentType.Standard,
                              characterLimit: 10,
                              inputDefaultText: string.Empty,
                              placeholder: null,
                              onInputResult: null,
                              contentUnderInput: null,
                              alignmentUnderInput: TextAnchor.MiddleCenter,
                              contentUnderInputTextColor: Color.white,
                              autoUseSubMsg: true);
                    break;

                // Only the right button gets text (the confirm label) and runs onYes; onNo is not
                // used.
                case PopType.ConfirmMsg:
                    Show(content: content,
                              title: null,
                              alignment: TextAnchor.MiddleCenter,
                              contentTextColor: Color.white,
                              btnL_text: null,
                              btnL_bg: BtnBGColor.Red,
                              onClick_BtnL: null,
                              closeIfClickBtnL: true,
                              btnL_Sound: "app_check",
                              btnR_text: ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                              btnR_bg: BtnBGColor.Green,
                              onClick_BtnR: onYes,
                              closeIfClickBtnR: true,
                              btnR_Sound: "app_check",
                              hasClose: false,
                              onClick_Close: null,
                              autoHideSec: autoHideSec,
                              closeIfClickBlack: false,
                              onAfterHide: null,
                              input: CommonMsgPopUIHandler.InputText.None,
                              inputType: InputField.ContentType.Standard,
                              characterLimit: 10,
                              inputDefaultText: string.Empty,
                              placeholder: null,
                              onInputResult: null,
                              contentUnderInput: null,
                              alignmentUnderInput: TextAnchor.MiddleCenter,
                              contentUnderInputTextColor: Color.white,
                              autoUseSubMsg: true);
                    break;

                // The left cancel button runs onNo and the right confirm button runs onYes.
                case PopType.MsgWithYesOrNo:
                    Show(content: content,
                              title: null,
                              alignment: TextAnchor.MiddleCenter,
                              contentTextColor: Color.white,
                              btnL_text: ISingleton<UIConfigMgr>.Inst.GetText_Cancel,
                              btnL_bg: BtnBGColor.Red,
                              onClick_BtnL: onNo,
                              closeIfClickBtnL: true,
                              btnL_Sound: "app_check",
                              btnR_text: ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                              btnR_bg: BtnBGColor.Green,
                              onClick_BtnR: onYes,
                              closeIfClickBtnR: true,
                              btnR_Sound: "app_check",
                              hasClose: false,
                              onClick_Close: null,
                              autoHideSec: autoHideSec,
                              closeIfClickBlack: false,
                              onAfterHide: null,
                              input: CommonMsgPopUIHandler.InputText.None,
                              inputType: InputField.ContentType.Standard,
                              characterLimit: 10,
                              inputDefaultText: string.Empty,
                              placeholder: null,
                              onInputResult: null,
                              contentUnderInput: null,
                              alignmentUnderInput: TextAnchor.MiddleCenter,
                              contentUnderInputTextColor: Color.white,
                              autoUseSubMsg: true);
                    break;

                // ReceiveMailGoods and Common use the short request form and always go through the
                // queue.
                default:
                    showPopUIDataQueue.Enqueue(new ShowPopUIData(type, content, onYes, onNo, autoHideSec));
                    checkQueueToShowPopUI();
                    break;
            }
        }

        /// <summary>
        /// Once the alias parameters are folded into the main ones, the request goes either
        /// straight to ShowSubMsg or into the queue.
        /// </summary>
        public void Show(string content,
            string title = null,
            TextAnchor alignment = TextAnchor.MiddleCenter,
            Color? contentTextColor = null,
            string btnL_text = null,
            BtnBGColor btnL_bg = BtnBGColor.Red,
            UnityAction onClick_BtnL = null,
            bool closeIfClickBtnL = true,
            string btnL_Sound = "app_check",
            string btnR_text = null,
            BtnBGColor btnR_bg = BtnBGColor.Green,
            UnityAction onClick_BtnR = null,
            bool closeIfClickBtnR = true,
            string btnR_Sound = "app_check",
            bool hasClose = false,
            UnityAction onClick_Close = null,
            float autoHideSec = 0f,
            bool closeIfClickBlack = false,
            Action onAfterHide = null,
            CommonMsgPopUIHandler.InputText input = CommonMsgPopUIHandler.InputText.None,
            InputField.ContentType inputType = InputField.ContentType.Standard,
            int characterLimit = 10,
            string inputDefaultText = "",
            string placeholder = null,
            UnityAction<string> onInputResult = null,
            string contentUnderInput = null,
            TextAnchor alignmentUnderInput = TextAnchor.MiddleCenter,
            Color? contentUnderInputTextColor = null,
            bool autoUseSubMsg = false,
            string btnCancelTxt = null, string giveUpText = null, string canceltext = null, string btn1Txt = null, string btn1Text = null,
            BtnBGColor? cancelType = null, BtnBGColor? btnCancelBGColor = null, BtnBGColor? giveUpBtnType = null, BtnBGColor? canceBtncolor = null, BtnBGColor? b1Color = null, BtnBGColor? btn1Color = null,
            UnityAction cancelAction = null, UnityAction btn1Action = null,
            bool? cancelPlayAudio = null, string cancelAudioName = null, bool? hideOnClickBtn1BG = null,
            string btnAcceptTxt = null, string okText = null, string btnoktext = null, string btn2Txt = null, string btn2Text = null, bool? btnok = null,
            BtnBGColor? btnBGColor = null, BtnBGColor? btnConfirmBGColor = null, BtnBGColor? OkBtnType = null, BtnBGColor? btnokcolor = null, BtnBGColor? b2Color = null, BtnBGColor? btn2Color = null,
            UnityAction acceptAction = null, UnityAction onConfirm = null, UnityAction btnRightClickAction = null, UnityAction OkCallback = null, UnityAction onOkClick = null, UnityAction btn2Action = null, UnityAction btn2Event = null,
            bool? acceptPlayAudio = null, string acceptAudioName = null, bool? hideOnClickBtn2BG = null,
            bool? closeBtn = null, UnityAction closeBtnCB = null, UnityAction onCloseBtnClick = null, UnityAction onCloseBtnClick_1 = null, Action hideCurrentCB = null,
            bool? showName = null, string subMsg = null, int? inputCharLimit = null, UnityAction<string> inputCB = null, bool? autoClose = null, bool? isTopmost = null,
            bool useNative = false, bool isDimBG = false, string iconName = null)
        {
            // Other callers' names for the parameters above; useNative, isDimBG and iconName have
            // nothing on this popup to act on. A button whose colour or action is named here is
            // shown, with the default text when none is given.
            BtnBGColor? namedL_bg = cancelType ?? btnCancelBGColor ?? giveUpBtnType ?? canceBtncolor ?? b1Color ?? btn1Color;
            // cancelAction wins over btn1Action.
            UnityAction namedL_action = cancelAction ?? btn1Action;
            // The named text parameters come first, then btnL_text. Example: a call that sets only
            // cancelAction gets the Cancel label, while a call that names nothing for the left
            // side keeps null text.
            btnL_text = btnCancelTxt ?? giveUpText ?? canceltext ?? btn1Txt ?? btn1Text ?? btnL_text ?? (namedL_bg != null || namedL_action != null ? ISingleton<UIConfigMgr>.Inst.GetText_Cancel : null);
            btnL_bg = namedL_bg ?? btnL_bg;
            onClick_BtnL = namedL_action ?? onClick_BtnL;
            // cancelPlayAudio false gives an empty sound name. When it is null or true,
            // cancelAudioName is used if given, otherwise btnL_Sound.
            btnL_Sound = cancelPlayAudio == false ? string.Empty : cancelAudioName ?? btnL_Sound;
            // hideOnClickBtn1BG, when given, replaces closeIfClickBtnL.
            closeIfClickBtnL = hideOnClickBtn1BG ?? closeIfClickBtnL;
            BtnBGColor? namedR_bg = btnConfirmBGColor ?? OkBtnType ?? btnokcolor ?? b2Color ?? btn2Color;
            UnityAction namedR_action = acceptAction ?? onConfirm ?? btnRightClickAction ?? OkCallback ?? onOkClick ?? btn2Action ?? btn2Event;
            // btnok false forces the right text to null, whatever other text is named.
            btnR_text = btnok == false ? null : btnAcceptTxt ?? okText ?? btnoktext ?? btn2Txt ?? btn2Text ?? btnR_text ?? (namedR_bg != null || namedR_action != null ? ISingleton<UIConfigMgr>.Inst.GetText_Confirm : null);
            // btnBGColor outranks all the other right-colour names.
            btnR_bg = btnBGColor ?? namedR_bg ?? btnR_bg;
            onClick_BtnR = namedR_action ?? onClick_BtnR;
            btnR_Sound = acceptPlayAudio == false ? string.Empty : acceptAudioName ?? btnR_Sound;
            // A caller that names btn2Event closes the popup itself (on the reply) unless it says
            // hideOnClickBtn2BG, so the popup and a message shown over it stay until then.
            closeIfClickBtnR = hideOnClickBtn2BG ?? (btn2Event == null && closeIfClickBtnR);
            // When closeBtn is given, it alone decides. Otherwise either of the two named
            // close-click callbacks turns the close button on. closeBtnCB is added to the
            // callbacks below but does not by itself turn the button on.
            hasClose = closeBtn ?? (hasClose || onCloseBtnClick != null || onCloseBtnClick_1 != null);
            // += combines delegates, so every given close callback runs in this order, and null
            // ones add nothing.
            onClick_Close += closeBtnCB;
            onClick_Close += onCloseBtnClick;
            onClick_Close += onCloseBtnClick_1;
            onAfterHide += hideCurrentCB;
            // showName false drops the title.
            if (showName == false)
                title = null;
            contentUnderInput = subMsg ?? contentUnderInput;
            characterLimit = inputCharLimit ?? characterLimit;
            onInputResult = inputCB ?? onInputResult;
            // autoClose false cancels any auto hide.
            if (autoClose == false)
                autoHideSec = 0f;
            // isTopmost, when given, decides whether the sub-message route is taken.
            autoUseSubMsg = isTopmost ?? autoUseSubMsg;

            // A sub message is not tracked by curShowingPopUIData and gets no autoHideSec, so
            // neither Update nor HideCurrent acts on it.
            if (autoUseSubMsg && !commonMsgPopUI.IsHiding) //IsHiding=不能有正在做303退場的流程 (不允許遮蔽)
            {
                ShowSubMsg(content, title, alignment, contentTextColor, btnL_text, btnL_bg, onClick_BtnL, closeIfClickBtnL, btnL_Sound, btnR_text, btnR_bg, onClick_BtnR,
                          closeIfClickBtnR, btnR_Sound, hasClose, onClick_Close, closeIfClickBlack, onAfterHide, input, inputType, characterLimit, inputDefaultText, placeholder,
                          onInputResult, contentUnderInput, alignmentUnderInput, contentUnderInputTextColor);
                return;
            }

            // Null colours become white, because the queued request stores plain Colors and
            // calling .Value on a null Color? would throw.
            if (contentTextColor == null)
                contentTextColor = Color.white;
            if (contentUnderInputTextColor == null)
                contentUnderInputTextColor = Color.white;

            // Enqueue, then try to show. With nothing current and no lock it appears now;
            // otherwise it waits its turn.
            showPopUIDataQueue.Enqueue(new ShowPopUIData(title, content, alignment, contentTextColor.Value, btnL_text, btnL_bg, onClick_BtnL, closeIfClickBtnL, btnL_Sound, btnR_text, btnR_bg, onClick_BtnR,
                closeIfClickBtnR, btnR_Sound, hasClose, onClick_Close, autoHideSec, closeIfClickBlack, onAfterHide, input, inputType, characterLimit, inputDefaultText, placeholder,
                onInputResult, contentUnderInput, alignmentUnderInput, contentUnderInputTextColor.Value));
            checkQueueToShowPopUI();
        }

        /// <summary>(CommonMsgPopUI)子彈窗</summary>
        public bool ShowSubMsg(string content,
              string title = null,
    TextAnchor alignment = TextAnchor.MiddleCenter,
              Color? contentTextColor = null,
              string btnL_text = null,
              BtnBGColor btnL_bg = BtnBGColor.Blue,
              UnityAction onClick_BtnL = null,
              bool closeIfClickBtnL = true,
              string btnL_Sound = "app_check",
              string btnR_text = null,
              BtnBGColor btnR_bg = BtnBGColor.Green,
              UnityAction onClick_BtnR = null,
              bool closeIfClickBtnR = true,
              string btnR_Sound = "app_check",
              bool hasClose = false,
              UnityAction onClick_Close = null,
              bool closeIfClickBlack = false,
              Action onAfterHide = null,
              CommonMsgPopUIHandler.InputText input = CommonMsgPopUIHandler.InputText.None,
              InputField.ContentType inputType = InputField.ContentType.Standard,
              int characterLimit = 10,
              string inputDefaultText = "",
              string placeholder = null,
              UnityAction<string> onInputResult = null,
              string contentUnderInput = null,
              TextAnchor alignmentUnderInput = TextAnchor.MiddleCenter,
              Color? contentUnderInputTextColor = null,
              BtnBGColor? btnCancelBGColor = null, BtnBGColor? btnConfirmBGColor = null, UnityAction onClickBtnConfirm = null,
              bool? hideOnClickBtn1BG = null, bool? hideOnClickBtn2BG = null, UnityAction onCloseBtnClick = null, UnityAction onCloseBtnClick_1 = null,
              bool autoClose = false, bool isTopmost = false, string iconName = null)
        {
            // Other callers' names for the parameters above, as in Show; a sub message has no
            // duration (autoClose), is always on top (isTopmost) and has no icon (iconName).
            btnL_text = btnL_text ?? (btnCancelBGColor != null ? ISingleton<UIConfigMgr>.Inst.GetText_Cancel : null);
            btnL_bg = btnCancelBGColor ?? btnL_bg;
            // Example: a call that names only onClickBtnConfirm gets the Confirm label on the
            // right button.
            btnR_text = btnR_text ?? (btnConfirmBGColor != null || onClickBtnConfirm != null ? ISingleton<UIConfigMgr>.Inst.GetText_Confirm : null);
            btnR_bg = btnConfirmBGColor ?? btnR_bg;
            onClick_BtnR = onClickBtnConfirm ?? onClick_BtnR;
            closeIfClickBtnL = hideOnClickBtn1BG ?? closeIfClickBtnL;
            closeIfClickBtnR = hideOnClickBtn2BG ?? closeIfClickBtnR;
            // Either named close-click callback turns the close button on.
            hasClose = hasClose || onCloseBtnClick != null || onCloseBtnClick_1 != null;
            onClick_Close += onCloseBtnClick;
            onClick_Close += onCloseBtnClick_1;
            if (contentTextColor == null)
                contentTextColor = Color.white;
            if (contentUnderInputTextColor == null)
                contentUnderInputTextColor = Color.white;

            return commonMsgPopUI.ShowSubMsg(title, content, alignment, contentTextColor.Value, btnL_text, btnL_bg, onClick_BtnL, closeIfClickBtnL, btnL_Sound, btnR_text,
                btnR_bg, onClick_BtnR, closeIfClickBtnR, btnR_Sound, hasClose, onClick_Close, closeIfClickBlack, onAfterHide, input, inputType, characterLimit,
                inputDefaultText, placeholder, onInputResult, contentUnderInput, alignmentUnderInput, contentUnderInputTextColor.Value);
        }

        public void Show_UnknowErrorThenRestart()
        {
            // A confirm-only message whose confirm button restarts the game through
            // GameManager.ReStart, with no auto hide.
            Show(PopType.ConfirmMsg, (ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(1.ToString())), () => { ISingletonMonoDynamic<GameManager>.Inst.ReStart(); }, null, 0f);
        }

        /// <summary>
        /// Two-button message with a title from the team config: Yes runs GoToStore, and No only
        /// closes. With autoUseSubMsg set, it appears as a sub message unless the common pop-up is
        /// hiding.
        /// </summary>
        public void Show_NotEnoughDiamond()
        {
            var content = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "create_10");
            var title = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "create_9");
            var btnL = ISingleton<UIConfigMgr>.Inst.GetText_No;
            var btnR = ISingleton<UIConfigMgr>.Inst.GetText_Yes;

            Show(content,
                       title: title,
                       alignment: TextAnchor.MiddleCenter,
                       contentTextColor: Color.white,
                       btnL_text: btnL,
                       btnL_bg: BtnBGColor.Red,
                       onClick_BtnL: null,
                       closeIfClickBtnL: true,
                       btnL_Sound: "app_check",
                       btnR_text: btnR,
                       btnR_bg: BtnBGColor.Green,
                       onClick_BtnR: GoToStore,
                       closeIfClickBtnR: true,
                       btnR_Sound: "app_check",
                       hasClose: false,
                       onClick_Close: null,
                       autoHideSec: 0f,
                       closeIfClickBlack: false,
                       onAfterHide: null,
                       input: CommonMsgPopUIHandler.InputText.None,
                       inputType: InputField.ContentType.Standard,
                       characterLimit: 10,
                       inputDefaultText: string.Empty,
                       placeholder: null,
                       onInputResult: null,
                       contentUnderInput: null,
                       alignmentUnderInput: TextAnchor.MiddleCenter,
                       contentUnderInputTextColor: Color.white,
                       autoUseSubMsg: true);
        }

        /// <summary>
        /// IsShowing and IsHiding report on the common pop-up only, not on the mail-goods pop-up.
        /// </summary>
        public bool IsShowing()
        {
            return commonMsgPopUI.IsShowing;
        }

        public bool IsHiding()
        {
            return commonMsgPopUI.IsHiding;
        }

        /// <summary>
        /// Hides the queued request now on screen by its type, and does nothing when there is none.
        /// The queue then advances through OnAfterHide.
        /// </summary>
        public void HideCurrent()
        {
            if (curShowingPopUIData == null)
                return;
            switch (curShowingPopUIData.Type)
            {
                case PopType.ReceiveMailGoods:
                    receiveMailGoodsPopUI.Hide();
                    break;

                case PopType.Common:
                    commonMsgPopUI.Hide();
                    break;
            }
        }

        /// <summary>
        /// Unlocking does not show anything by itself. Queued requests are next looked at on a Show
        /// or after a hide.
        /// </summary>
        public void SwitchLocker(bool isLock)
        {
            this.isLock = isLock;
        }

        /// <summary>
        /// Clearing the current request and the queue here means that the OnAfterHide calls these
        /// hides trigger find nothing left to show.
        /// </summary>
        public void ForceHideAll()
        {
            receiveMailGoodsPopUI.Hide();
            commonMsgPopUI.Hide();

            curShowingPopUIData = null;
            autoCloseTime = 0f;

            showPopUIDataQueue.Clear();
        }

        /// <summary>
        /// Dequeues at most one request, only when unlocked and when nothing is current.
        /// </summary>
        private void checkQueueToShowPopUI()
        {
            if (isLock)
                return;
                
            if (curShowingPopUIData == null && showPopUIDataQueue.Count > 0)
            {
                curShowingPopUIData = showPopUIDataQueue.Dequeue();
                // The deadline counts from the moment of showing, not from when the request was
                // queued. With Duration 0 the deadline is now, but Update skips zero durations.
                autoCloseTime = Time.realtimeSinceStartup + curShowingPopUIData.Duration;
                switch (curShowingPopUIData.Type)
                {
                    case PopType.ReceiveMailGoods:
                        // The confirm button runs the right-button action (onYes from the short
                        // form) and then hides the pop-up. The lambda reads curShowingPopUIData at
                        // click time.
                        receiveMailGoodsPopUI.Show(curShowingPopUIData.Content, () => { if (curShowingPopUIData.OnClick_BtnR != null) { curShowingPopUIData.OnClick_BtnR(); } receiveMailGoodsPopUI.Hide(); });
                        break;

                    case PopType.Common:
                        commonMsgPopUI.Show(curShowingPopUIData.Title,
                                          curShowingPopUIData.Content,
                                          curShowingPopUIData.Alignment,
                                          curShowingPopUIData.ContentTextColor,
                                          curShowingPopUIData.BtnL_text,
                                          curShowingPopUIData.BtnL_bg,
                                          curShowingPopUIData.OnClick_BtnL,
                                          curShowingPopUIData.CloseIfClickBtnL,
                                          curShowingPopUIData.BtnL_Sound,
                                          curShowingPopUIData.BtnR_text,
                                          curShowingPopUIData.BtnR_bg,
                                          curShowingPopUIData.OnClick_BtnR,
                                          curShowingPopUIData.CloseIfClickBtnR,
                                          curShowingPopUIData.BtnR_Sound,
                                          curShowingPopUIData.HasClose,
                                          curShowingPopUIData.OnClick_Close,
                                          curShowingPopUIData.CloseIfClickBlack,
                                          curShowingPopUIData.OnAfterHide,
                                          curShowingPopUIData.Input,
                                          curShowingPopUIData.InputType,
                                          curShowingPopUIData.CharacterLimit,
                                          curShowingPopUIData.InputDefaultText,
                                          curShowingPopUIData.Placeholder,
                                          curShowingPopUIData.OnInputResult,
                                          curShowingPopUIData.ContentUnderInput,
                                          curShowingPopUIData.AlignmentUnderInput,
                                          curShowingPopUIData.ContentUnderInputTextColor);
                        break;
                }
            }
        }

        /// <summary>
        /// Shared by both pop-ups. It clears the current request, then shows the next one from a
        /// coroutine.
        /// </summary>
        private void OnAfterHide()
        {
            curShowingPopUIData = null;
            StartCoroutine(DelayShowNext());
        }

        private IEnumerator DelayShowNext()
        {
            // Waits one frame, so the next pop-up is shown after the current hide callback has
            // returned.
            yield return null;
            checkQueueToShowPopUI();
        }

        /// <summary>
        /// Opens the diamond store UI when DataMgr reports it is open. Otherwise it shows a
        /// no-button message from the local message config.
        /// </summary>
        private void GoToStore()
        {
            if (ISingleton<DataMgr>.Inst.IsDiamondStoreOpen)
            {
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.DiamondStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
            }
            else
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(37.ToString()), null, null, 0f);
            }
        }

        /// <summary>
        /// Hides the current queued pop-up before running the store logic.
        /// </summary>
        private void GoToStoreForSubMsg()
        {
            HideCurrent();
            GoToStore();
        }
    }
}
