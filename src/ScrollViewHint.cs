/*
 * Shows left and right arrow icons on a horizontal scroll view to tell whether more content lies
 * off either side. UpdateHint runs at the end of the frame after each enable and again on every
 * scroll change. It compares the width of this object's first child against the scroll view and
 * reads the normalized horizontal position. Scroll rects that are not horizontal never change the
 * icons.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollViewHint : MonoBehaviour
{
    [SerializeField]
    private ScrollRect itemScrollRect;
    [SerializeField]
    private Image leftDirectIcon;
    [SerializeField]
    private Image rightDirectIcon;

    private RectTransform RootRectTransform;
    private RectTransform ThisRectTransform;

    private UnityAction<Vector2> onScrolling;

    private void Start()
    {
        onScrolling = delta => { UpdateHint(); };
        itemScrollRect.onValueChanged.AddListener(onScrolling);
    }

    void GetRectTrans()
    {
        RootRectTransform = itemScrollRect.gameObject.GetComponent<RectTransform>();
        ThisRectTransform = gameObject.transform.GetChild(0).GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        StartCoroutine(CR_DelayRefresh());
    }

    /// <summary>
    /// Waiting to the end of the frame lets layout settle before the sizes are compared. OnEnable
    /// can also run before Start, so the scroll listener may not exist yet.
    /// </summary>
    IEnumerator CR_DelayRefresh()
    {
        yield return new WaitForEndOfFrame();
        UpdateHint();
    }

    void UpdateHint()
    {
        if (itemScrollRect.horizontal)
        {
            if (ThisRectTransform == null || RootRectTransform == null)
            {
                GetRectTrans();
            }

            if (ThisRectTransform.sizeDelta.x <= RootRectTransform.sizeDelta.x)
            {
                leftDirectIcon.enabled = false;
                rightDirectIcon.enabled = false;
            }
            else
            {
                // Positions within 0.02 of either end count as reached: 0.99 shows only the left
                // icon, 0.01 only the right, and 0.5 both.
                if (itemScrollRect.horizontalNormalizedPosition >= 0.98f)
                {
                    leftDirectIcon.enabled = true;
                    rightDirectIcon.enabled = false;
                }
                else if (itemScrollRect.horizontalNormalizedPosition <= 0.02f)
                {
                    leftDirectIcon.enabled = false;
                    rightDirectIcon.enabled = true;
                }
                else
                {
                    leftDirectIcon.enabled = true;
                    rightDirectIcon.enabled = true;
                }
            }
        }
    }
}
