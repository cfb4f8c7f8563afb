/*
 * Keeps the vertical scroll bar's handle from shrinking below Scrollbarsize by clamping it after
 * both the base LateUpdate and Rebuild, each of which recomputes that size.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRect_fix : ScrollRect {
	public float Scrollbarsize = 0.05f;
	protected override void LateUpdate() {
		base.LateUpdate();
		if (verticalScrollbar && verticalScrollbar.size < Scrollbarsize)
			verticalScrollbar.size = Scrollbarsize;
	}
	public override void Rebuild(CanvasUpdate executing) {
		base.Rebuild(executing);
		if (verticalScrollbar && verticalScrollbar.size < Scrollbarsize)
			verticalScrollbar.size = Scrollbarsize;
	}
}
