/*
 * An input field that forwards its drag events to a ScrollRect, so dragging over it scrolls the
 * container. Selection from the event system is ignored, and the field only enters editing on a
 * click while no drag is flagged.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFieldWithScrollRect : InputField
{
    public ScrollRect TargetScrollRect;

    private bool _isDraging = false;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Clears a flag that could stay set if the object was disabled mid-drag, before OnEndDrag
        // arrived.
        _isDraging = false;
    }

    // To get the result before onSelect event of input field, with no calling base.OnSelect
    public override void OnSelect(BaseEventData e)
    {
    }

    public override void OnBeginDrag(PointerEventData e)
    {
        _isDraging = true;
        if (TargetScrollRect != null)
        {
            TargetScrollRect.OnBeginDrag(e);
        }
    }

    public override void OnDrag(PointerEventData e)
    {
        if (TargetScrollRect != null)
        {
            TargetScrollRect.OnDrag(e);
        }
    }

    public override void OnEndDrag(PointerEventData e)
    {
        _isDraging = false;
        if (TargetScrollRect != null)
        {
            TargetScrollRect.OnEndDrag(e);
        }
    }

    public override void OnPointerClick(PointerEventData e)
    {
        // A click while the drag flag is set does not select, so releasing after a scroll does not
        // open the field for editing.
        if (!_isDraging)
        {
            base.OnSelect(e);
        }
    }
}
