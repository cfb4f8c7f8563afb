/*
 * Pages a ScrollRect whose content children are fixed-size elements rather than viewport-sized
 * pages. The step is the first child's size plus ElementSpacing, and pages are laid out from
 * firstPagePosition. The snapping, fast-swipe and dot logic matches the viewport pager, and the
 * page index is exposed through currentPage and OnChangeIndex. Refresh can count only active
 * children and can reset to page 0. Start runs Init, then positions, then selections, and dots are
 * matched against pageCount. Update lerps the content toward lerpTo until it snaps.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace ValriZo {
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Mask))]
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollViewSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
        public float FastSwipeThresholdTime = 0.3f;
        public int FastSwipeThresholdDistance = 100;
        public float DecelerationRate = 10;

        public int StartPage;
        /// <summary>
        /// Gap added to the first child's width or height to give the distance between page
        /// centres.
        /// </summary>
        public float ElementSpacing;

        /// <summary>
        /// anchoredPosition given to child 0. Each later child is offset by i page steps: rightward
        /// when horizontal, downward when vertical.
        /// </summary>
        [SerializeField] Vector2 firstPagePosition;
        [SerializeField] Transform pageSelectionContainer;
        [SerializeField] Sprite unSelectedPageSelectionSp;
        [SerializeField] Sprite selectedPageSelectionSp;
        [SerializeField] bool allowPageSelectionCanClick;
        /// <summary>
        /// Optional. When left unassigned, Init uses the ScrollRect on this GameObject.
        /// </summary>
        [SerializeField] ScrollRect scrollRect;

        RectTransform scrollRectTransform;
        RectTransform container;
        float fastSwipeThresholdMaxLimit;
        bool isHorizontal;
        int pageCount;

        /// <summary>
        /// Updated by SetPage and LerpToPage with the clamped index. During a lerp it already holds
        /// the target page.
        /// </summary>
        public int currentPage { get; private set; }

        bool isLerp;
        Vector2 lerpTo;
        float onBeginDragTimeStamp;
        Vector2 onBeginDragPosition;
        List<Vector2> pagePositions = new List<Vector2>();
        bool showPageSelection;
        int previousPageSelectionIndex;
        List<Image> pageSelectionImages;
        /// <summary>
        /// Raised with the clamped index by every SetPage and LerpToPage call that finds at least
        /// one page, including repeats of the same index.
        /// </summary>
        public event Action<int> OnChangeIndex;

        // 是否开始拖拽
        public bool IsDragging { get; private set; }

        public ScrollRect ScrollRect {
            get { return scrollRect; }
        }

        void Start() {
            Init();
            refreshPagePositions(false);
            refreshPageSelections(false);
        }

        void Update() {
            if (isLerp) {
                // The same per-frame fraction approach as the viewport pager: rate 10 at 60 fps
                // moves about a sixth of the gap each frame.
                float decelerate = Mathf.Min(DecelerationRate * Time.deltaTime, 1f);
                container.anchoredPosition = Vector2.Lerp(container.anchoredPosition,
                    lerpTo, decelerate);
                // Snaps exactly once within half a unit, then zeroes the velocity so ScrollRect
                // inertia does not carry the content past the page.
                if (Vector2.SqrMagnitude(container.anchoredPosition - lerpTo) < 0.25f) {
                    container.anchoredPosition = lerpTo;
                    isLerp = false;
                    ScrollRect.velocity = Vector2.zero;
                }

                if (showPageSelection)
                    setPageSelection(getNearestPage());
            }
        }

        public void Init() {
            // Guarded so that only the first call resolves the ScrollRect, its RectTransform and
            // the content.
            if (scrollRectTransform == null) {
                isLerp = false;
                if (scrollRect == null) {
                    scrollRect = GetComponent<ScrollRect>();
                }

                scrollRectTransform = ScrollRect.GetComponent<RectTransform>();
                container = ScrollRect.content;
                // Vertical only when the ScrollRect is vertical-only. With both axes off, the
                // pager is horizontal.
                isHorizontal = ScrollRect.horizontal || !ScrollRect.vertical;
            }
        }

        /// <summary>
        /// hideUnActive makes pageCount count only active children. resetNormalizedPos then moves
        /// to page 0, which raises OnChangeIndex a second time after the StartPage move inside
        /// refreshPagePositions.
        /// </summary>
        public void Refresh(bool hideUnActive = false, bool resetNormalizedPos = false) {
            refreshPagePositions(hideUnActive);
            refreshPageSelections(hideUnActive);
            if (resetNormalizedPos)
                SetPage(0);
        }

        public void SetPage(int pageIndex) {
            if (pageCount <= 0)
                return;
            // Example: with 4 pages, SetPage(9) shows page 3. Unlike LerpToPage, this jumps at
            // once and also updates the dots.
            pageIndex = Mathf.Clamp(pageIndex, 0, pageCount - 1);
            container.anchoredPosition = pagePositions[pageIndex];
            currentPage = pageIndex;
            if (showPageSelection)
                setPageSelection(pageIndex);
            if (OnChangeIndex != null)
                OnChangeIndex(currentPage);
        }

        public void LerpToPage(int pageIndex) {
            if (pageCount <= 0)
                return;
            pageIndex = Mathf.Clamp(pageIndex, 0, pageCount - 1);
            // Only the target is set here. Update does the movement, and OnBeginDrag cancels it.
            lerpTo = pagePositions[pageIndex];
            isLerp = true;
            currentPage = pageIndex;
            if (OnChangeIndex != null)
                OnChangeIndex(currentPage);
        }

        public void GoToNextPage() {
            LerpToPage(currentPage + 1);
        }

        public void GoToPreviousPage() {
            LerpToPage(currentPage - 1);
        }

        int getNearestPage() {
            //currentPosition stores the position of the container
            //when finger is released from the screen
            Vector2 currentPosition = container.anchoredPosition;
            // Falls back to currentPage when pagePositions is empty. Strict < keeps the lower
            // index on equal distances.
            int targetPage = currentPage;
            //distance stores the distance between snapped position of
            //a given page and current Position
            float distance = float.MaxValue;
            for (int i = 0; i < pagePositions.Count; i++) {
                float comparedDistance = Vector2.SqrMagnitude(currentPosition -
                                                              pagePositions[i]);
                if (comparedDistance < distance) {
                    distance = comparedDistance;
                    targetPage = i;
                }
            }

            return targetPage;
        }

        #region IBeginDragHandler, IEndDragHandler, IDragHandler implementation

        public void OnBeginDrag(PointerEventData eventData) {
            // Stops any snap in progress. IsDragging is cleared so the first OnDrag records the
            // gesture's start time and position.
            isLerp = false;
            IsDragging = false;
        }

        public void OnEndDrag(PointerEventData eventData) {
            float delta;
            // delta is start minus current on both axes. The sign test below reads it per axis,
            // because the next page lies at smaller x but larger y.
            if (isHorizontal)
                delta = onBeginDragPosition.x - container.anchoredPosition.x;
            else
                delta = onBeginDragPosition.y - container.anchoredPosition.y;
            float deltaABS = Mathf.Abs(delta);
            // Example with a 320-unit step: a 150-unit drag within 0.3 unscaled seconds moves one
            // page from currentPage. A 400-unit drag exceeds the step and snaps to the nearest
            // page instead.
            if (Time.unscaledTime - onBeginDragTimeStamp <
                FastSwipeThresholdTime &&
                deltaABS > FastSwipeThresholdDistance &&
                deltaABS < fastSwipeThresholdMaxLimit) {
                // Horizontally, dragging content toward negative x moves to the next page;
                // vertically, dragging content toward positive y does.
                if (isHorizontal ? delta > 0 : delta < 0)
                    GoToNextPage();
                else
                    GoToPreviousPage();
            } else {
                LerpToPage(getNearestPage());
            }

            IsDragging = false;
        }

        public void OnDrag(PointerEventData eventData) {
            // The gesture's start is taken at the first OnDrag, not in OnBeginDrag. Later drag
            // frames only move the selected dot.
            if (!IsDragging) {
                IsDragging = true;
                onBeginDragTimeStamp = Time.unscaledTime;
                onBeginDragPosition = container.anchoredPosition;
            } else {
                if (showPageSelection)
                    setPageSelection(getNearestPage());
            }
        }

        #endregion

        /// <summary>
        /// The later loop places children by index 0 to pageCount - 1. When hideUnActive is set,
        /// pageCount is the number of active children among all children.
        /// </summary>
        void refreshPagePositions(bool hideUnActive) {
            if (hideUnActive) {
                pageCount = 0;
                for (int i = 0; i < container.childCount; i++) {
                    if (container.GetChild(i).gameObject.activeSelf)
                        pageCount++;
                }
            } else {
                pageCount = container.childCount;
            }

            // With no pages, nothing is laid out or moved, and pagePositions keeps its previous
            // contents.
            if (pageCount > 0) {
                float width = 0, height = 0;
                float offsetX = 0, offsetY = 0;
                float containerWidth = 0, containerHeight = 0;
                if (isHorizontal) {
                    // Only child 0's sizeDelta is read, so every page is spaced as if it had that
                    // size. Example: width 300 and spacing 20 give a step of 320.
                    width = container.GetChild(0).GetComponent<RectTransform>().sizeDelta
                                .x +
                            ElementSpacing;
                    offsetX = width * 0.5f;
                    containerWidth = width * pageCount;


                    // A fast swipe must travel less than one step.
                    fastSwipeThresholdMaxLimit = width;
                } else {
                    height = container.GetChild(0).GetComponent<RectTransform>()
                                 .sizeDelta.y +
                             ElementSpacing;
                    offsetY = height * 0.5f;
                    containerHeight = height * pageCount;

                    fastSwipeThresholdMaxLimit = height;
                }

                // set size of container
                Vector2 newSize = new Vector2(containerWidth, containerHeight);
                container.sizeDelta = newSize;
                Vector2 newPosition = new Vector2(containerWidth * 0.5f,
                    containerHeight * 0.5f);
                // Centres the content before SetPage moves it to StartPage.
                container.anchoredPosition = newPosition;

                // initialize page positions
                pagePositions.Clear();
                for (int i = 0; i < pageCount; i++) {
                    RectTransform child = container.GetChild(i)
                        .GetComponent<RectTransform>();
                    Vector2 newChildPosition;
                    if (isHorizontal) {
                        // Example: firstPagePosition (160, 0) with a step of 320 puts the children
                        // at x = 160, 480 and 800. pagePositions then become -160, -480 and -800.
                        newChildPosition = firstPagePosition +
                                           new Vector2(i * width, 0f);
                    } else {
                        newChildPosition = firstPagePosition +
                                           new Vector2(0, -(i * height));
                    }

                    child.anchoredPosition = newChildPosition;
                    // The negated child offset is the content anchoredPosition that brings that
                    // child to the content origin.
                    pagePositions.Add(-newChildPosition);
                }

                // Raises OnChangeIndex. When called from Start, the dots are not touched yet,
                // because showPageSelection is still false until refreshPageSelections runs.
                SetPage(StartPage);
            }
        }

        void refreshPageSelections(bool hideUnActive) {
            // Dots are shown only when the container and both sprites are assigned, judged by
            // Unity's object truthiness.
            showPageSelection = pageSelectionContainer && unSelectedPageSelectionSp &&
                                selectedPageSelectionSp;
            if (showPageSelection) {
                previousPageSelectionIndex = -1;
                pageSelectionImages = new List<Image>();
                // On a count mismatch the display stays enabled with an empty image list.
                // setPageSelection's bounds checks then make selection calls track the index
                // without changing any image.
                if (pageSelectionContainer.childCount != pageCount) {
                    Debug.LogWarning("Page selection 數量與 Page 數量不一致。");
                } else {
                    for (int i = 0; i < pageSelectionContainer.childCount; i++) {
                        // A per-iteration copy, so each button's click lambda lerps to its own
                        // index.
                        int index = i;
                        Image image =
                            pageSelectionContainer.GetChild(index).GetComponent<Image>();
                        if (image == null) {
                            Debug.LogWarningFormat("PageSeletion[{0}]的Image遺失!", index);
                        }

                        pageSelectionImages.Add(image);
                        if (allowPageSelectionCanClick) {
                            var button = image.GetComponent<Button>();
                            if (button != null) {
                                button.onClick.AddListener(() => { LerpToPage(index); });
                            } else {
                                Debug.LogWarningFormat(
                                    "PageSelection[{0}]尚未添加Component 'Button'", index);
                            }
                        }
                    }
                }

                // StartPage is passed unclamped here. An out-of-range value is absorbed by the
                // range checks in setPageSelection.
                setPageSelection(StartPage);
            }
        }

        /// <summary>
        /// Unselects the previously recorded dot and selects the new one, each only if its index
        /// fits pageSelectionImages. The new index is recorded even when out of range.
        /// </summary>
        void setPageSelection(int pageIndex) {
            if (previousPageSelectionIndex == pageIndex)
                return;
            if (previousPageSelectionIndex >= 0 &&
                previousPageSelectionIndex < pageSelectionImages.Count) {
                pageSelectionImages[previousPageSelectionIndex].sprite =
                    unSelectedPageSelectionSp;
                pageSelectionImages[previousPageSelectionIndex].SetNativeSize();
            }

            if (pageIndex >= 0 && pageIndex < pageSelectionImages.Count) {
                pageSelectionImages[pageIndex].sprite = selectedPageSelectionSp;
                pageSelectionImages[pageIndex].SetNativeSize();
            }

            previousPageSelectionIndex = pageIndex;
        }
    }
}
