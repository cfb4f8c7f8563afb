/*
 * Opens and closes a panel GameObject either immediately or through ArkTweenPlayer tweens, raising
 * before and after events around each change. IsShowing and IsHiding track the state. init runs
 * lazily, from Start or the first Show or Hide, and seeds both flags from the panel's active
 * state. It also builds the completion callbacks that tweened transitions register and then
 * remove. Awake first pushes the current language index into every multi-language component under
 * this object, including inactive ones.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace ValriZo {
    public class WindowHandler : MonoBehaviour {
        [SerializeField] GameObject panel;
        [SerializeField] WindowAnimType showAnimType;
        [SerializeField] WindowAnimType hideAnimType;
        /// <summary>
        /// Played forward by Show when showAnimType is Tween.
        /// </summary>
        [SerializeField] ArkTweenPlayer onShowTween;
        /// <summary>
        /// Under ReverseShowTween this is replaced by onShowTween, either in init or by the
        /// HideAnimType setter after init.
        /// </summary>
        [SerializeField] ArkTweenPlayer onHideTween;

        UnityAction showAction;
        UnityAction hideAction;
        /// <summary>
        /// True while a show or hide tween is running. The opposite transition uses it to stop that
        /// tween first.
        /// </summary>
        bool isPlayingAnim;
        bool isInit;

        public event Action OnShowBefore;
        public event Action OnAfterShow;
        public event Action OnHideBefore;
        public event Action OnAfterHide;
        public bool IsShowing { get; private set; }
        public bool IsHiding { get; private set; }

        public WindowAnimType ShowAnimType {
            get { return showAnimType; }
            set { showAnimType = value; }
        }

        public WindowAnimType HideAnimType {
            get { return hideAnimType; }
            set {
                hideAnimType = value;
                // Before init, the replacement happens inside init instead, so setting the
                // property then needs no work here.
                if (isInit && value == WindowAnimType.ReverseShowTween)
                    onHideTween = onShowTween;
            }
        }

        void Awake() {
            // The true argument includes inactive children, so panels that start hidden also get
            // the current language.
            MultiLangTextUI[] mltArray = GetComponentsInChildren<MultiLangTextUI>(true);
            for (int i = 0; i < mltArray.Length; i++) {
                mltArray[i].RefreshUI(
                    ISingletonMono<LocalizationManager>.Inst.CurrentLangIndex);
            }

            MultiLangImageUI[] mliArray =
                GetComponentsInChildren<MultiLangImageUI>(true);
            for (int i = 0; i < mliArray.Length; i++) {
                mliArray[i].RefreshUI(
                    ISingletonMono<LocalizationManager>.Inst.CurrentLangIndex);
            }

            MultiLangObjectUI[] moArray =
                GetComponentsInChildren<MultiLangObjectUI>(true);
            for (int i = 0; i < moArray.Length; i++) {
                moArray[i].RefreshUI(
                    ISingletonMono<LocalizationManager>.Inst.CurrentLangIndex);
            }
        }

        void Start() {
            if (!isInit)
                init();
        }

        void OnDestroy() {
            // Drops all subscribers so this destroyed object does not keep them referenced.
            OnShowBefore = null;
            OnAfterShow = null;
            OnHideBefore = null;
            OnAfterHide = null;
        }

        /// <summary>
        /// 打開視窗，根據 ShowAnimType 決定要顯示的兩種動畫
        /// </summary>
        public void Show() {
            if (!isInit)
                init();
            // The parent canvas is enabled even when the guard below returns early, because it is
            // already showing. GetComponentInParent also checks the panel itself.
            Canvas parentCanvas = panel.GetComponentInParent<Canvas>();
            if (parentCanvas != null)
                parentCanvas.enabled = true;
            // Proceeds only when the panel is inactive and not already showing, or when a hide is
            // in progress. In the second case the hide tween is stopped and its callback removed
            // below, so the panel is never turned off afterwards.
            if (!IsHiding && (panel.activeSelf || IsShowing))
                return;

            IsShowing = true;
            if (isPlayingAnim && onHideTween != null) {
                onHideTween.Stop();
                onHideTween.RemoveOnFinished(hideAction);
                isPlayingAnim = false;
            }
            if (OnShowBefore != null)
                OnShowBefore();

            switch (showAnimType) {
                case WindowAnimType.None: //無動畫(直接打開視窗)
                    togglePanel(true);
                    if (OnAfterShow != null)
                        OnAfterShow();
                    break;
                case WindowAnimType.Tween: //用補間動畫
                    isPlayingAnim = true;
                    // ResetViewToFrom is called before the panel is activated. OnAfterShow is
                    // raised later by showAction, when the tween finishes.
                    onShowTween.ResetViewToFrom();
                    togglePanel(true);
                    onShowTween.SetOnFinished(showAction);
                    onShowTween.Play(true);
                    break;
            }
        }

        /// <summary>
        /// Takes the same path as Show but always opens without a tween. OnAfterShow is raised
        /// before it returns.
        /// </summary>
        public void ForceShow() {
            if (!isInit)
                init();
            Canvas parentCanvas = panel.GetComponentInParent<Canvas>();
            if (parentCanvas != null)
                parentCanvas.enabled = true;

            if (!IsHiding && (panel.activeSelf || IsShowing))
                return;

            IsShowing = true;
            if (isPlayingAnim && onHideTween != null) {
                onHideTween.Stop();
                onHideTween.RemoveOnFinished(hideAction);
                isPlayingAnim = false;
            }
            if (OnShowBefore != null)
                OnShowBefore();

            togglePanel(true);
            if (OnAfterShow != null)
                OnAfterShow();
        }

        /// <summary>
        /// 關掉視窗，根據 HideAnimType 決定要顯示的兩種動畫
        /// </summary>
        public void Hide(bool parentHide = true, bool immediate = false) {
            if (!isInit)
                init();
            // With parentHide false, the canvas stays enabled and only the panel goes through
            // hiding.
            if (parentHide) {
                Canvas parentCanvas = panel.GetComponentInParent<Canvas>();
                if (parentCanvas != null)
                    parentCanvas.enabled = false;
            }

            // Skips when already inactive or already hiding. A panel mid-way through its show
            // tween is active, so it can still be hidden.
            if (!panel.activeSelf || IsHiding)
                return;

            IsHiding = true;
            if (isPlayingAnim)
                onShowTween.Stop();
            if (OnHideBefore != null)
                OnHideBefore();

            // immediate forces the no-tween branch whatever hideAnimType is.
            switch (immediate ? WindowAnimType.None : hideAnimType) {
                case WindowAnimType.None: //無動畫(直接關掉視窗)
                    togglePanel(false);
                    if (OnAfterHide != null)
                        OnAfterHide();
                    break;
                case WindowAnimType.Tween: //用補間動畫
                    isPlayingAnim = true;
                    onHideTween.SetOnFinished(hideAction);
                    onHideTween.Play(true);
                    break;
                case WindowAnimType.ReverseShowTween: //與打開視窗相反方向的動畫
                    isPlayingAnim = true;
                    onHideTween.SetOnFinished(hideAction);
                    // Here onHideTween is the show tween, because of the replacement done in init
                    // or in the HideAnimType setter. It is played with false instead of true.
                    onHideTween.Play(false);
                    break;
            }
        }

        /// <summary>
        /// Takes the same path as Hide with parentHide and immediate both true: the canvas is
        /// disabled and the panel is turned off at once.
        /// </summary>
        public void ForceHide() {
            if (!isInit)
                init();
            Canvas parentCanvas = panel.GetComponentInParent<Canvas>();
            if (parentCanvas != null)
                parentCanvas.enabled = false;

            if (!panel.activeSelf || IsHiding)
                return;

            IsHiding = true;
            if (isPlayingAnim)
                onShowTween.Stop();
            if (OnHideBefore != null)
                OnHideBefore();

            togglePanel(false);
            if (OnAfterHide != null)
                OnAfterHide();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void init() {
            isInit = true;
            // The two flags start as complements of the panel's active state, the same rule
            // togglePanel keeps afterwards.
            IsShowing = panel.activeSelf;
            IsHiding = !panel.activeSelf;

            // Each callback is built once and reused. Each one removes itself from its tween on
            // completion, so repeated transitions do not stack listeners.
            if (showAction == null) {
                showAction = () => {
                    if (OnAfterShow != null)
                        OnAfterShow();
                    isPlayingAnim = false;
                    onShowTween.RemoveOnFinished(showAction);
                };
            }

            if (hideAction == null) {
                if (hideAnimType == WindowAnimType.ReverseShowTween)
                    onHideTween = onShowTween;
                hideAction = () => {
                    // The panel is deactivated only when the hide tween finishes, so the tween
                    // plays on a visible panel.
                    togglePanel(false);
                    if (OnAfterHide != null)
                        OnAfterHide();
                    isPlayingAnim = false;
                    onHideTween.RemoveOnFinished(hideAction);
                };
            }
        }

        /// <summary>
        /// The single place that activates or deactivates the panel, keeping IsShowing and IsHiding
        /// as exact opposites of the new state.
        /// </summary>
        void togglePanel(bool open) {
            panel.SetActive(open);
            IsShowing = open;
            IsHiding = !open;
        }
    }
}
