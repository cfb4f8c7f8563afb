/*
 * A Button that relays each selection, submit, move and pointer event it receives to a serialized
 * list of other buttons. Each override first runs the base behaviour and then makes the same call
 * on every related button, in list order. As a result, those buttons change visual state and fire
 * their own handlers together with this one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_CustomBtn : Button
{
    /// <summary>
    /// Every override loops over this array without a null check, so the array and each of its
    /// elements must reference a button.
    /// </summary>
    [SerializeField] private Button[] _relativeButtons;

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        foreach(var b in _relativeButtons)
        {
            // Related buttons receive this button's eventData object, so their click handlers run
            // with the same pointer data.
            b.OnPointerClick(eventData);
        }
    }
    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
        foreach(var b in _relativeButtons)
        {
            b.OnSubmit(eventData);
        }
    }
    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        foreach(var b in _relativeButtons)
        {
            b.OnDeselect(eventData);
        }
    }
    public override void OnMove(AxisEventData eventData)
    {
        base.OnMove(eventData);
        foreach(var b in _relativeButtons)
        {
            b.OnMove(eventData);
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        foreach(var b in _relativeButtons)
        {
            b.OnPointerDown(eventData);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        foreach(var b in _relativeButtons)
        {
            b.OnPointerEnter(eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        foreach(var b in _relativeButtons)
        {
            b.OnPointerExit(eventData);
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        foreach(var b in _relativeButtons)
        {
            b.OnPointerUp(eventData);
        }
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        foreach(var b in _relativeButtons)
        {
            b.OnSelect(eventData);
        }
    }

    public override void Select()
    {
        base.Select();
        foreach(var b in _relativeButtons)
        {
            // Each Select sets the event system's selected object, so after this loop the last
            // related button, not this one, is the current selection.
            b.Select();
        }
    }

}
