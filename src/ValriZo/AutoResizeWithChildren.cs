/*
 * Sizes its own RectTransform to fit its direct children, laid out PerLineCount to a line. Resize
 * can also be run from the component's context menu. The cross-axis size is the largest child
 * extent, and the main-axis size is the sum of the extents of the first ceil(count / PerLineCount)
 * children.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ValriZo
{
    public class AutoResizeWithChildren : MonoBehaviour
    {
        public bool IsHorizental;
        public int PerLineCount;

        private List<RectTransform> children = new List<RectTransform>();
        private RectTransform rect;

        [ContextMenu("Resize")]
        public void Resize()
        {
            // A zero or negative count is written back as 1, so the serialized field itself
            // changes.
            if (PerLineCount <= 0)
            {
                PerLineCount = 1;
            }
            // This call also returns the object itself and deeper descendants, which the parent
            // check below drops. It skips inactive children.
            RectTransform[] allChildren = GetComponentsInChildren<RectTransform>();

            children.Clear();
            for (int i = 0; i < allChildren.Length; i++)
            {
                if (allChildren[i].parent == this.transform)
                {
                    children.Add(allChildren[i]);
                }
            }

            float newSizeX = 0;
            float newSizeY = 0;

            // Needs at least one direct child, as Max throws on an empty list. Example: with
            // PerLineCount 2, five children 100 wide give ceil(5/2) = 3, so width 300 from the first three.
            if (IsHorizental)
            {
                newSizeY = children.Max(m => m.sizeDelta.y);
                int maxCol = Mathf.CeilToInt(children.Count / (float)PerLineCount);
                for (int x = 0; x < maxCol; x++)
                {
                    newSizeX += children[x].sizeDelta.x;
                }
            }
            else
            {
                // In the vertical case, PerLineCount 3 with seven children sums the heights of the
                // first three children, and the width is that of the widest child.
                newSizeX = children.Max(m => m.sizeDelta.x);
                int maxRow = Mathf.CeilToInt(children.Count / (float)PerLineCount);
                for (int y = 0; y < maxRow; y++)
                {
                    newSizeY += children[y].sizeDelta.y;
                }
            }

            if (rect == null)
            {
                rect = GetComponent<RectTransform>();
            }
            rect.sizeDelta = new Vector2(newSizeX, newSizeY);
        }
    }
}
