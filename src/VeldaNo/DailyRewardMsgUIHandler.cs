/*
 * Shows daily login rewards in up to three popups in a row, using one singleton window: the normal
 * list, the converted list, and the full list, whose text is shown in red. Show starts a coroutine
 * that waits until the current UI is not the lobby, then 0.1 seconds, then until no waiting
 * indicator is showing. For each non-empty list it sets the text, refills pooled reward rows and
 * shows the window. It then waits for the window's after-hide event before moving to the next
 * list. The window's show hook runs the same deferred layout pass as the common popup, capping the
 * scroll area at 600.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using System.Collections;

namespace VeldaNo
{
    public class DailyRewardMsgUIHandler : ISingletonMono<DailyRewardMsgUIHandler>
    {
        [SerializeField]
        private WindowHandler _window;
        [SerializeField]
        private Text _text;
        [SerializeField]
        private Color _textRed;
        [SerializeField]
        private ContentSizeFitter _contentSizeFitter;
        [SerializeField]
        private GamePool _itemObjPool;
        [SerializeField]
        private ContentSizeFitter _bgSizeFitter;
        [SerializeField]
        private float _contentScrollRectMaxHeight = 600f;
        [SerializeField]
        private ScrollRect _contentScrollRect;
        [SerializeField]
        private ScrollBarDynamicDisplayer _scrollBarDynamicDisplayer;

        protected override void init()
        {
            _window.OnShowBefore += OnShowBefore;
            _window.OnAfterShow += OnAfterShow;
        }

        protected override void onDestroy()
        {
            _window.OnShowBefore -= OnShowBefore;
            _window.OnAfterShow -= OnAfterShow;
            _window = null;
        }

        /// <summary>
        /// Ignored while the window is already showing. Otherwise the work is deferred to
        /// DelayShow.
        /// </summary>
        public void Show(ItemInfo[] itmeList_Normal, ItemInfo[] itemList_Converted, ItemInfo[] itemList_Full)
        {
            if (_window.IsShowing)
            {
                return;
            }

            StartCoroutine(DelayShow(itmeList_Normal, itemList_Converted, itemList_Full));
        }

        IEnumerator DelayShow(ItemInfo[] itmeList_Normal, ItemInfo[] itemList_Converted, ItemInfo[] itemList_Full)
        {
            // 等到目前的UI不是 Lobby 時才出現。
            yield return new WaitUntil(() => { return ISingletonMono<ArkUIMgr>.Inst.CurUIName != UI.Lobby; });
            // 避免同時出現在螢幕。
            yield return new WaitForSeconds(0.1f);
            while (WaitingUIHandler.Inst.IsShowing())
            {
                yield return null;
            }

            // The lambda captures continueFlag, and the window's after-hide event sets it to true,
            // which releases the WaitUntil for the current list. It is subscribed once for all
            // three steps and removed after the last one.
            bool continueFlag = false;
            System.Action onAfterHide = () => { continueFlag = true; };
            _window.OnAfterHide += onAfterHide;

            // Empty lists are skipped. For example, if only the converted list has items, a single
            // popup appears with the daily_3 text.
            if (itmeList_Normal.Length > 0)
            {
                continueFlag = false;
                DoShow(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LoginConfig, "daily_2"), Color.white, itmeList_Normal);
                yield return new WaitUntil(() => { return continueFlag; });
            }
            if (itemList_Converted.Length > 0)
            {
                continueFlag = false;
                DoShow(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LoginConfig, "daily_3"), Color.white, itemList_Converted);
                yield return new WaitUntil(() => { return continueFlag; });
            }
            if (itemList_Full.Length > 0)
            {
                continueFlag = false;
                DoShow(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LoginConfig, "daily_4"), _textRed, itemList_Full);
                yield return new WaitUntil(() => { return continueFlag; });
            }

            _window.OnAfterHide -= onAfterHide;
            _window.Hide(true);
        }

        void DoShow(string text, Color textColor, ItemInfo[] itmeList)
        {
            _text.text = text;
            _text.color = textColor;
            // The previous step's rows are returned to the pool before new ones are spawned. Each
            // row is placed under the prefab's parent.
            _itemObjPool.DespawnAll();
            foreach (var item in itmeList)
            {
                _itemObjPool.Spawn(_itemObjPool.Prefab.transform.parent).GetComponent<DailyRewardUIObj>().Set(item);
            }
            _window.Show();
        }

        #region UI動畫

        void OnShowBefore()
        {
            _scrollBarDynamicDisplayer.enabled = false;
            StartCoroutine(DelaySetupUITrans());
        }

        void OnAfterShow()
        {
            _scrollBarDynamicDisplayer.enabled = true;
        }

        //
        // UI調整相關。
        //

        IEnumerator DelaySetupUITrans()
        {
            // UI調整需要先整體關了再打開，否則ScrollRect會卡住不能往上(往下是可以的)。
            _contentSizeFitter.enabled = false;
            _bgSizeFitter.enabled = false;
            yield return null;
            _contentSizeFitter.enabled = true;
            _bgSizeFitter.enabled = true;
            yield return null;
            // The size is read once the fitters have had a frame to recompute. For example, a
            // content height of 900 is capped to 600.
            var size = (_contentSizeFitter.transform as RectTransform).sizeDelta;
            if (size.y > _contentScrollRectMaxHeight)
            {
                size.y = _contentScrollRectMaxHeight;
            }
            (_contentScrollRect.transform as RectTransform).sizeDelta = size;
            yield return null;
            // 跑兩個frame的ScrollRect才會真的置頂，原因不明。
            yield return null;
            // A value of 1 scrolls to the top, so each new reward list starts at its first row.
            _contentScrollRect.verticalNormalizedPosition = 1;
        }

        #endregion
    }
}
