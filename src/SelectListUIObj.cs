/*
 * Draws one row of a selectable list: Setup fills the label and puts the row either in an active
 * toggle state or in a locked state. The toggle and locked-click events then act on the data given
 * to Setup. Selecting a row passes its index to the SelectListUIHandler given to Setup, and
 * clicking a locked row shows its message in a popup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// only UI
/// </summary>
public class SelectListUIObj : MonoBehaviour
{
    private static readonly Color _textColor_Locked = Color.gray;

    [SerializeField]
    private Text _text;
    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private GameObject _lockedRoot;
    [SerializeField]
    private ValriZo.ArkColorTween _textColorTween;

    private SelectListUIHandler _selectListUIHandler;
    private SelectListUIHandler.ListContentData _data;

    //-------------------------------------------------------------------------------
    // private UI event
    private void OnDestroy()
    {
        _selectListUIHandler = null;
        _data = null;
    }
    //-------------------------------------------------------------------------------
    // set

    public void Setup(int idx, string text, bool isOn)
    {
        Setup(null, new SelectListUIHandler.ListContentData(idx, text), isOn);
    }

    public void Setup(SelectListUIHandler selectListUIHandler, SelectListUIHandler.ListContentData data, bool isOn)
    {
        _selectListUIHandler = selectListUIHandler;
        _data = data;

        _text.text = _data.Text;
        // A row counts as locked whenever LockedMsg is not null, so an empty message still locks
        // the row, yet OnClick_Locked then shows nothing for it.
        if (data.LockedMsg == null)
        {
            if (isOn)
            {
                // For an unlocked row the text colour comes from the tween: its "to" state when
                // selected, its "from" state when not.
                _textColorTween.ResetViewToTo();
            }
            else
            {
                _textColorTween.ResetViewToFrom();
            }
            _toggle.interactable = true;
            _toggle.isOn = isOn;
            _lockedRoot.SetActive(false);
        }
        else
        {
            // Locked rows set a gray colour directly and leave the toggle's isOn as it was.
            _text.color = _textColor_Locked;
            _toggle.interactable = false;
            _lockedRoot.SetActive(true);
        }
    }
    //-------------------------------------------------------------------------------
    // UI event

    public void OnToggle(bool isOn)
    {
        // Only the switch to on is passed on; turning a toggle off sends nothing.
        if (isOn) _selectListUIHandler.Select(_data.Idx);
    }

    public void OnClick_Locked()
    {
        if (!string.IsNullOrEmpty(_data.LockedMsg))
        {
            ValriZo.ISingletonMono<VeldaNo.PopMsgUIHandler>.Inst.Show(_data.LockedMsg);
        }
    }
    //-------------------------------------------------------------------------------
}
