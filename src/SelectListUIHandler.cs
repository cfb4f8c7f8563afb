/*
 * Runs a selectable list window. Callers pass a title, the entries, the preselected index and
 * optional callbacks through Setup, and the rows are built only when the window starts showing.
 * While the window animates in or out, a blocking canvas is enabled and Select ignores clicks.
 * Picking a row records its index and hides the window. The recorded index then goes to the
 * before-hide and after-hide callbacks, and the SelectList UI is hidden through ArkUIMgr if it is
 * still showing.
 */
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using VeldaNo;
using UnityEngine;
using UnityEngine.UI;

public class SelectListUIHandler : MonoBehaviour
{
    [SerializeField]
    private WindowHandler _window;

    [SerializeField]
    private PageTitleUI _pageTitleUI;

    [SerializeField]
    private GamePool _pool_ListObj;

    [SerializeField]
    private GamePool _pool_CategoryObj;

    [SerializeField]
    private ScrollRect _scrollRect_ListContent;

    [SerializeField]
    private Canvas _canvas_Block;

    [SerializeField]
    private ScrollBarDynamicDisplayer _scrollBarDynamicDisplayer;

    [SerializeField]
    private ValriZo.SoundPlayer _soundPlayer;

    private ListContentData[] _contentlist;

    private System.Action<int> _onHideBefore;
    private System.Action<int> _onAfterHide;
    private int _selectedIdx = -1;

    private void Start()
    {
        _window.OnShowBefore += OnShowBefore;
        _window.OnAfterShow += OnAfterShow;
        _window.OnHideBefore += OnHideBefore;
        _window.OnAfterHide += OnAfterHide;
    }

    private void OnDestroy()
    {
        if (_window != null)
        {
            _window.OnShowBefore -= OnShowBefore;
            _window.OnHideBefore -= OnHideBefore;
            _window.OnAfterHide -= OnAfterHide;
            _window = null;
        }

        _scrollRect_ListContent = null;
        _window = null;
        _pool_ListObj = null;
        _pool_CategoryObj = null;
        _onHideBefore = null;
        _onAfterHide = null;
    }

    /// <summary>
    /// Wraps plain strings into entries with no locked message and no category, using each array
    /// position as Idx, so the callbacks report the position in contentList.
    /// </summary>
    public void Setup(UIConfigType titleType, string titleID, string[] contentList, int selectedIdx, System.Action<int> onHideBefore = null, System.Action<int> onAfterHide = null)
    {
        var finalList = new ListContentData[contentList.Length];
        for (var i = 0; i < finalList.Length; ++i)
        {
            finalList[i] = new ListContentData(i, contentList[i], null, null);
        }

        Setup(titleType, titleID, finalList, selectedIdx, onHideBefore,onAfterHide);
    }

    /// <summary>
    /// Only stores the data; nothing is spawned until the window's show-before event starts
    /// DelaySetup, so Setup must run before the window is shown for the entries to appear.
    /// </summary>
    public void Setup(UIConfigType titleType, string titleID, ListContentData[] contentlist, int selectedIdx, System.Action<int> onHideBefore = null, System.Action<int> onAfterHide = null)
    {
        _pageTitleUI.SetTitleText(titleType, titleID);
        _contentlist = contentlist;
        _selectedIdx = selectedIdx;
        _onHideBefore = onHideBefore;
        _onAfterHide = onAfterHide;
    }

    /// <summary>
    /// Waits one frame, then clears both pools and groups entries by Category in order of first
    /// appearance, keeping each group's entry order.
    /// </summary>
    private IEnumerator DelaySetup()
    {
        yield return null;

        _pool_ListObj.DespawnAll();
        _pool_CategoryObj.DespawnAll();

        var categoryList = new List<string>();
        var categoryMap = new Dictionary<string, List<ListContentData>>();

        for (var i = 0; i < _contentlist.Length; i++)
        {
            var item = _contentlist[i];
            List<ListContentData> list = null;
            if (!categoryMap.TryGetValue(item.Category, out list))
            {
                list = new List<ListContentData>();
                categoryMap.Add(item.Category, list);
                categoryList.Add(item.Category);
            }

            list.Add(item);
        }

        // With no entries, or only uncategorised ones, a flat list without headers is built.
        // Otherwise each non-empty category gets a header. For example, categories "", "A", ""
        // give entries 0 and 2 with no header, then header A, then entry 1.
        if (categoryList.Count == 0 || categoryList.Count ==1 && categoryList[0] == string.Empty)
        {
            for (var i = 0; i < _contentlist.Length; i++)
            {
                // A row is marked selected when its Idx equals _selectedIdx, so the default of -1
                // marks none when Idx values are non-negative.
                _pool_ListObj.Spawn(_pool_ListObj.Prefab.transform.parent).GetComponent<SelectListUIObj>()
                    .Setup(this, _contentlist[i], _contentlist[i].Idx == _selectedIdx);
            }
        }
        else
        {
            for (var i = 0; i < categoryList.Count; i++)
            {
                List<ListContentData> list = null;
                if (!categoryMap.TryGetValue(categoryList[i], out list))
                    continue;

                if (categoryList[i] != string.Empty)
                    _pool_CategoryObj.Spawn(_pool_CategoryObj.Prefab.transform.parent).GetComponent<Text>().text = categoryList[i];

                for (var j = 0; j < list.Count; j++)
                {
                    _pool_ListObj.Spawn(_pool_ListObj.Prefab.transform.parent).GetComponent<SelectListUIObj>()
                        .Setup(this, list[j], list[j].Idx == _selectedIdx);
                }
            }
        }
    }

    public void OnClick_BackBtn()
    {
        _window.Hide(false);
    }

    public void Select(int idx)
    {
        // Clicks are dropped while the block canvas is on, which is from show-before to after-show
        // and from hide-before to after-hide.
        if (_canvas_Block.enabled)
        {
            return;
        }

        _selectedIdx = idx;
        OnClick_BackBtn();
        _soundPlayer.Play();
    }

    private void OnShowBefore()
    {
        _scrollBarDynamicDisplayer.enabled = false;
        // Scrolls back to the top and blocks input until OnAfterShow while the rows are rebuilt
        // one frame later.
        _scrollRect_ListContent.verticalNormalizedPosition = 1;
        _canvas_Block.enabled = true;
        StartCoroutine(DelaySetup());
    }

    private void OnAfterShow()
    {
        _scrollBarDynamicDisplayer.enabled = true;
        _canvas_Block.enabled = false;
    }

    private void OnHideBefore()
    {
        if (_onHideBefore != null)
        {
            // Callbacks receive the last selected index, or the preselected one if the window is
            // closed with the back button.
            _onHideBefore(_selectedIdx);
        }

        _canvas_Block.enabled = true;
    }

    private void OnAfterHide()
    {
        if (_onAfterHide != null)
        {
            _onAfterHide(_selectedIdx);
        }

        if (ISingletonMono<ArkUIMgr>.Inst.IsShowing(VeldaNo.UI.SelectList))
        {
            ISingletonMono<ArkUIMgr>.Inst.Hide(VeldaNo.UI.SelectList);
        }



        _canvas_Block.enabled = false;
    }

    public class ListContentData
    {
        public int Idx;
        public string Text;
        public string LockedMsg;
        public string Category = string.Empty;
        public ListContentData(int idx, string text, string lockedMsg = null, string category = null)
        {
            Idx = idx;
            Text = text;
            LockedMsg = lockedMsg;
            // A null category becomes the empty string, which DelaySetup treats as uncategorised;
            // a null key would throw in the category dictionary.
            Category = category;

            if (Category == null)
                Category = string.Empty;
        }
    }
}
