/*
 * Shows a snapping list of paint swatches for one product and tracks which paint is selected.
 * Callers store each product's paint ids with SetData, then RefreshUI reuses, spawns or returns
 * pooled CarStorePaintUI rows to match that list. curPaintUIList and curPaintUIActionList are kept
 * index-aligned so each row's click delegate can later be removed. The selection changes on a
 * click, on the snap view's index event while SwitchEmpty has it subscribed, or in the coroutine
 * that resets to the first page one frame after a refresh; the last two raise
 * OnSelectingPaintChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    public class CarStorePaintListUI : MonoBehaviour
    {
        #region field
        [SerializeField]
        GameObject container;

        [SerializeField]
        ScrollViewSnap paintScrollViewSnap;
        [SerializeField]
        Transform paintRoot;
        [SerializeField]
        GamePool paintPool;

        [SerializeField]
        Image paintLeftDirect;
        [SerializeField]
        Image paintRightDirect;

        /// <summary>
        /// Paint ids per product id; SetData overwrites an existing entry for the same product.
        /// </summary>
        Dictionary<string, string[]> curData = new Dictionary<string, string[]>();
        List<CarStorePaintUI> curPaintUIList = new List<CarStorePaintUI>();
        /// <summary>
        /// Click delegates, at the same index as their row; the stored instance is needed because
        /// RemoveListener only removes that exact delegate.
        /// </summary>
        List<UnityAction> curPaintUIActionList = new List<UnityAction>();
        /// <summary>
        /// Product last drawn; RefreshUI returns early when asked for it again, and ClearUI resets
        /// it so the next call redraws.
        /// </summary>
        string curProductID = string.Empty;
        #endregion
        #region publicFun
        public string SelectingPaint { get; private set; }
        public event Action<string> OnSelectingPaintChanged;
        /// <summary>
        /// Hiding also turns off both arrow images; showing leaves them for onScrollViewChangeIndex
        /// to set.
        /// </summary>
        public void SwitchEmpty(bool open)
        {
            if (open)
            {
                container.SetActive(true);
                paintScrollViewSnap.OnChangeIndex += onScrollViewChangeIndex;
            }
            else
            {
                container.SetActive(false);
                paintScrollViewSnap.OnChangeIndex -= onScrollViewChangeIndex;
                paintLeftDirect.enabled = false;
                paintRightDirect.enabled = false;
            }
        }
        public bool CheckData(string productID)
        {
            return curData.ContainsKey(productID);
        }
        public void SetData(string productID, string[] paints)
        {
            curData[productID] = paints;
        }
        /// <summary>
        /// Example: going from a product with 4 paints to one with 2 reuses rows 0 and 1,
        /// re-registering their listener and icon, then returns rows 3 and 2 to the pool. An
        /// unknown product hides the container but still records curProductID.
        /// </summary>
        public void RefreshUI(string productID)
        {
            if (curProductID == productID)
            {
                return;
            }
            curProductID = productID;

            if (curData.ContainsKey(productID))
            {
                string[] paints = curData[productID];
                for (int i = 0; i < paints.Length; i++)
                {
                    // Copied per iteration so the lambda captures this row's index rather than the
                    // shared loop variable's final value.
                    int index = i;
                    if (curPaintUIList.Count > i)
                    {
                        // A reused row keeps its stored delegate; it is removed here and re-added
                        // below so it stays registered exactly once.
                        curPaintUIList[i].Button.onClick.RemoveListener(curPaintUIActionList[i]);
                    }
                    else
                    {
                        CarStorePaintUI paintUI = (paintPool.Spawn(paintRoot)).GetComponent<CarStorePaintUI>();
                        curPaintUIList.Add(paintUI);
                        curPaintUIActionList.Add(() =>
                        {
                            SelectingPaint = curPaintUIList[index].PaintID;
                            paintScrollViewSnap.LerpToPage(index);
                        });
                    }
                    curPaintUIList[i].RefreshUI(paints[i]);
                    curPaintUIList[i].Button.onClick.AddListener(curPaintUIActionList[i]);
                }
                // Rows beyond this product's paints (left from a product with more) go back to the
                // pool, hidden at once so the snap below does not count one the pool destroys.
                for (int i = curPaintUIList.Count - 1; i >= paints.Length; i--)
                {
                    curPaintUIList[i].Button.onClick.RemoveListener(curPaintUIActionList[i]);
                    curPaintUIList[i].gameObject.SetActive(false);
                    paintPool.Despawn(curPaintUIList[i].gameObject);
                    curPaintUIList.RemoveAt(i);
                    curPaintUIActionList.RemoveAt(i);
                }
                paintScrollViewSnap.Init();
                paintScrollViewSnap.Refresh(true);
                // The page reset and selection report run a frame later in the coroutine.
                StartCoroutine(repsitionScrollVew());
            }
            else
            {
                container.SetActive(false);
            }
        }
        /// <summary>
        /// Unlike RefreshUI, which returns rows one by one, this drops both lists, despawns
        /// everything from the pool at once and unhooks the index handler.
        /// </summary>
        public void ClearUI()
        {
            curProductID = string.Empty;
            for (int i = 0; i < curPaintUIList.Count; i++)
            {
                curPaintUIList[i].Button.onClick.RemoveListener(curPaintUIActionList[i]);
            }
            curPaintUIList.Clear();
            curPaintUIActionList.Clear();
            paintPool.DespawnAll();
            container.SetActive(false);
            paintScrollViewSnap.OnChangeIndex -= onScrollViewChangeIndex;
        }
        #endregion
        #region privateFun
        /// <summary>
        /// Arrow visibility follows the page: with 3 paints, index 0 shows only the right arrow,
        /// index 2 only the left, and index 1 both. The selected paint is then read from the row at
        /// that index and announced.
        /// </summary>
        void onScrollViewChangeIndex(int index)
        {
            if (index == 0)
            {
                paintLeftDirect.enabled = false;
                paintRightDirect.enabled = true;
            }
            else
            {
                if (index == curPaintUIList.Count - 1)
                {
                    paintLeftDirect.enabled = true;
                    paintRightDirect.enabled = false;
                }
                else
                {
                    paintLeftDirect.enabled = true;
                    paintRightDirect.enabled = true;
                }
            }
            SelectingPaint = curPaintUIList[index].PaintID;
            if (OnSelectingPaintChanged != null) { OnSelectingPaintChanged(SelectingPaint); }
        }
        /// <summary>
        /// Waiting one frame lets the new rows take effect before SetPage(0); the paint at
        /// currentPage is then stored as the selection and announced.
        /// </summary>
        IEnumerator repsitionScrollVew()
        {
            yield return null;
            paintScrollViewSnap.SetPage(0);
            SelectingPaint = curPaintUIList[paintScrollViewSnap.currentPage].PaintID;
            if (OnSelectingPaintChanged != null) { OnSelectingPaintChanged(SelectingPaint); }
        }
        #endregion
    }
}
