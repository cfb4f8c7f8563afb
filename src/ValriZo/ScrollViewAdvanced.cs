/*
 * Turns a ScrollRect into a pager in which each child of the content is one viewport-sized page,
 * and the content snaps to page positions. Start runs Init, then refreshPagePositions, then
 * refreshPageSelections. The selection step must come after the positions step because it compares
 * dot counts against pageCount. Drags are timed from the first OnDrag; OnEndDrag then either steps
 * one page on a fast swipe or snaps to the nearest page. Update animates toward lerpTo and keeps
 * an optional row of dot images in sync with the nearest page.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace ValriZo {
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Mask))]
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollViewAdvanced : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
        /// <summary>
        /// A swipe counts as fast only if it ends within this many unscaled seconds of the first
        /// OnDrag.
        /// </summary>
        public float FastSwipeThresholdTime = 0.3f;
        /// <summary>
        /// Minimum travel, in content units, for a fast swipe. The upper bound is
        /// fastSwipeThresholdMaxLimit.
        /// </summary>
        public int FastSwipeThresholdDistance = 100;
        /// <summary>
        /// Multiplied by Time.deltaTime to give the per-frame lerp fraction, which is capped at 1.
        /// </summary>
        public float DecelerationRate = 10;
        public int StartPage;
        [SerializeField] Transform pageSelectionContainer;
        [SerializeField] Sprite unSelectedPageSelectionSp;
        [SerializeField] Sprite selectedPageSelectionSp;
        [SerializeField] bool allowPageSelectionCanClick;

        ScrollRect scrollRect;
        RectTransform scrollRectTransform;
        RectTransform container;
        /// <summary>
        /// One page length, set in refreshPagePositions. A fast swipe must move less than this;
        /// longer drags snap to the nearest page instead.
        /// </summary>
        float fastSwipeThresholdMaxLimit;
        bool isHorizontal;
        int pageCount;
        int currentPage;
        bool isLerp;
        /// <summary>
        /// Content anchoredPosition the snap animation moves toward. It is always an entry of
        /// pagePositions.
        /// </summary>
        Vector2 lerpTo;
        bool isDragging;
        float onBeginDragTimeStamp;
        Vector2 onBeginDragPosition;
        /// <summary>
        /// For each page, the content anchoredPosition that centres that page: the negation of the
        /// child's own anchoredPosition.
        /// </summary>
        List<Vector2> pagePositions = new List<Vector2>();
        bool showPageSelection;
        /// <summary>
        /// Index of the dot currently showing the selected sprite. -1 means no dot is selected yet.
        /// </summary>
        int previousPageSelectionIndex;
        List<Image> pageSelectionImages;

        void Start() {
            Init();
            refreshPagePositions();
            refreshPageSelections();
        }

        void Update() {
            if (isLerp) {
                // Moves a fixed fraction of the remaining gap each frame. Example: rate 10 at 60
                // fps gives about 0.167, so roughly a sixth of the distance is covered per frame.
                float decelerate = Mathf.Min(DecelerationRate * Time.deltaTime, 1f);
                container.anchoredPosition = Vector2.Lerp(container.anchoredPosition,
                    lerpTo, decelerate);
                // A squared distance under 0.25 means within half a unit. Snapping exactly ends
                // the otherwise endless approach.
                if (Vector2.SqrMagnitude(container.anchoredPosition - lerpTo) < 0.25f) {
                    container.anchoredPosition = lerpTo;
                    isLerp = false;
                    // Clears leftover ScrollRect inertia so it does not push the content off the
                    // page after snapping.
                    scrollRect.velocity = Vector2.zero;
                }

                if (showPageSelection)
                    setPageSelection(getNearestPage());
            }
        }

        /// <summary>
        /// Runs only once, because it is guarded by scrollRectTransform being unset. Start and
        /// outside callers can both call it.
        /// </summary>
        public void Init() {
            if (scrollRectTransform == null) {
                isLerp = false;
                scrollRect = GetComponent<ScrollRect>();
                scrollRectTransform = scrollRect.GetComponent<RectTransform>();
                container = scrollRect.content;
                // Vertical paging is chosen only when vertical is on and horizontal is off. If
                // both axes are off, the pager is horizontal.
                isHorizontal = scrollRect.horizontal || !scrollRect.vertical;
            }
        }

        /// <summary>
        /// Call this after changing the number of content children or the viewport size. It resets
        /// the content to StartPage.
        /// </summary>
        public void Refresh() {
            refreshPagePositions();
            refreshPageSelections();
        }

        public void SetPage(int pageIndex) {
            // With zero pages the upper bound is -1 and there is no page to show.
            if (pageCount == 0)
                return;
            // Example: with 3 pages, SetPage(5) shows page 2 and SetPage(-1) shows page 0. The
            // dots are not updated here.
            pageIndex = Mathf.Clamp(pageIndex, 0, pageCount - 1);
            container.anchoredPosition = pagePositions[pageIndex];
            currentPage = pageIndex;
        }

        public void LerpToPage(int pageIndex) {
            if (pageCount == 0)
                return;
            pageIndex = Mathf.Clamp(pageIndex, 0, pageCount - 1);
            lerpTo = pagePositions[pageIndex];
            isLerp = true;
            // currentPage changes at once, before the animation arrives, so repeated GoToNextPage
            // calls step from the target page.
            currentPage = pageIndex;
        }

        public void GoToNextPage() {
            LerpToPage(currentPage + 1);
        }

        public void GoToPreviousPage() {
            LerpToPage(currentPage - 1);
        }

        /// <summary>
        /// Linear search over pagePositions. Strict &lt; keeps the lower index on ties, and
        /// currentPage is returned when there are no pages.
        /// </summary>
        int getNearestPage() {
            Vector2 currentPosition = container.anchoredPosition;
            int targetPage = currentPage;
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
            // Stops any running snap so the user's drag is not fought. isDragging is cleared so
            // the next OnDrag records the start point.
            isLerp = false;
            isDragging = false;
        }

        public void OnEndDrag(PointerEventData eventData) {
            // Both deltas are positive when the content moved toward the next page's stored
            // position: x decreases per page horizontally, and y increases per page vertically.
            float delta;
            if (isHorizontal)
                delta = onBeginDragPosition.x - container.anchoredPosition.x;
            else
                delta = container.anchoredPosition.y - onBeginDragPosition.y;
            float deltaABS = Mathf.Abs(delta);
            // Example with 400-wide pages: a 150-unit drag in 0.2 s steps one page from
            // currentPage. A 450-unit drag, or any drag slower than the threshold, snaps to the
            // nearest page.
            if (Time.unscaledTime - onBeginDragTimeStamp < FastSwipeThresholdTime &&
                deltaABS > FastSwipeThresholdDistance &&
                deltaABS < fastSwipeThresholdMaxLimit) {
                // A positive delta means the content moved toward the next page's position, so the
                // next page follows.
                if (delta > 0)
                    GoToNextPage();
                else
                    GoToPreviousPage();
            } else {
                LerpToPage(getNearestPage());
            }

            isDragging = false;
        }

        public void OnDrag(PointerEventData eventData) {
            // The first OnDrag of a gesture marks the start time and position used by OnEndDrag.
            // Later calls only refresh the dots.
            if (!isDragging) {
                isDragging = true;
                onBeginDragTimeStamp = Time.unscaledTime;
                onBeginDragPosition = container.anchoredPosition;
            } else {
                if (showPageSelection)
                    setPageSelection(getNearestPage());
            }
        }

        #endregion

        /// <summary>
        /// Horizontal example: viewport width 400 and 3 children. The content is 1200 wide; the
        /// children sit at x = -400, 0 and 400; pagePositions are 400, 0 and -400. Vertical layout
        /// mirrors this on y, with later pages placed lower.
        /// </summary>
        void refreshPagePositions() {
            pageCount = container.childCount;
            float width = 0, height = 0;
            float offsetX = 0, offsetY = 0;
            float containerWidth = 0, containerHeight = 0;
            if (isHorizontal) {
                width = scrollRectTransform.rect.width;
                offsetX = width * 0.5f;
                containerWidth = width * pageCount;
                // A fast swipe is capped at one page length.
                fastSwipeThresholdMaxLimit = width;
            } else {
                height = scrollRectTransform.rect.height;
                offsetY = height * 0.5f;
                containerHeight = height * pageCount;
                fastSwipeThresholdMaxLimit = height;
            }

            // set size of container
            Vector2 newSize = new Vector2(containerWidth, containerHeight);
            container.sizeDelta = newSize;
            Vector2 newPosition = new Vector2(containerWidth * 0.5f,
                containerHeight * 0.5f);
            // Centres the content. With zero pages the content stays here at (0, 0), because
            // SetPage returns early.
            container.anchoredPosition = newPosition;

            // initialize page positions
            pagePositions.Clear();
            for (int i = 0; i < pageCount; i++) {
                RectTransform child = container.GetChild(i).GetComponent<RectTransform>();
                Vector2 newChildPosition;
                if (isHorizontal) {
                    newChildPosition = new Vector2(i * width -
                                                   containerWidth * 0.5f + offsetX, 0f);
                } else {
                    newChildPosition = new Vector2(0f,
                        -(i * height - containerHeight * 0.5f + offsetY));
                }

                child.anchoredPosition = newChildPosition;
                // Negating the child's offset gives the content offset that brings that child to
                // the viewport centre.
                pagePositions.Add(-newChildPosition);
            }

            // The content does not start centred; it is moved to StartPage, clamped.
            SetPage(StartPage);
        }

        void refreshPageSelections() {
            // All three references must be assigned, judged by Unity's object truthiness, or no
            // dots are shown.
            showPageSelection = pageSelectionContainer &&
                                unSelectedPageSelectionSp && selectedPageSelectionSp;
            if (showPageSelection) {
                // Dots are only wired when their count matches the page count; otherwise the
                // selection display is turned off.
                if (pageSelectionContainer.childCount != pageCount) {
                    Debug.LogWarning("Page seletion 數量與 Page 數量不一致。");
                    showPageSelection = false;
                } else {
                    // With -1, the first setPageSelection call only selects and does not try to
                    // unselect any dot.
                    previousPageSelectionIndex = -1;
                    pageSelectionImages = new List<Image>();
                    for (int i = 0; i < pageSelectionContainer.childCount; i++) {
                        // A per-iteration copy, so each button's listener lerps to its own page
                        // rather than to the final loop value.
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
                                Debug.LogWarningFormat("PageSelection[{0}]尚未添加Component 'Button'",
                                    index);
                            }
                        }
                    }
                }

                if (showPageSelection)
                    setPageSelection(StartPage);
            }
        }

        /// <summary>
        /// Repeated calls with the same page return early. Otherwise the old dot returns to the
        /// unselected sprite, the new dot takes the selected sprite, and both are resized to their
        /// sprites.
        /// </summary>
        void setPageSelection(int pageIndex) {
            if (previousPageSelectionIndex == pageIndex)
                return;
            if (previousPageSelectionIndex >= 0) {
                pageSelectionImages[previousPageSelectionIndex].sprite =
                    unSelectedPageSelectionSp;
                pageSelectionImages[previousPageSelectionIndex].SetNativeSize();
            }

            pageSelectionImages[pageIndex].sprite = selectedPageSelectionSp;
            pageSelectionImages[pageIndex].SetNativeSize();
            previousPageSelectionIndex = pageIndex;
        }
    }
}
