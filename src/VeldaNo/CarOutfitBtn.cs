/*
 * Outfit slot button that extends the name display with two overlays, one shown while dragging and
 * one that marks the slot as locked, plus a CanvasGroup for its own transparency. RefreshUI passes
 * the same name to itself and to both overlays. Index and the OnDragBegin and OnDragEnd events
 * carry the slot number to the list handler that subscribes to them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VeldaNo
{
    public class CarOutfitBtn : CarOutfitUIInfo
        , IDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField]
        CanvasGroup alphaHandler;
        [SerializeField]
        CarOutfitUIInfo dragingInfoUI;
        [SerializeField]
        CarOutfitUIInfo lockInfoUI;

        bool isPointerDown;
        bool longPressTriggered;
        float pressedStartTime;

        public int Index;

        public event System.Action<int> OnDragBegin;
        public event System.Action<int> OnDragEnd;

        /// <summary>
        /// Reads the label currently shown, so it follows the last RefreshUI.
        /// </summary>
        public string Name { get { return nameText.text; } }

        /// <summary>
        /// Starts fully opaque with the dragging overlay hidden.
        /// </summary>
        void Start()
        {
            setAlpha(1f);
            switchDragingObj(false);
        }

        void Update()
        {

        }

        #region IPointerDownHandler

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
        }

        #endregion

        #region IPointerExitHandler

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
        }

        #endregion

        #region IPointerUpHandler

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
        }

        #endregion

        #region IDragHandler

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
        }

        #endregion

        public override void RefreshUI(string name)
        {
            base.RefreshUI(name);
            dragingInfoUI.RefreshUI(name);
            lockInfoUI.RefreshUI(name);
        }

        /// <summary>
        /// Passing true shows the lock overlay, and false hides it.
        /// </summary>
        public void SwitchLock(bool isLock)
        {
            lockInfoUI.Toggle(isLock);
        }

        void setAlpha(float alpha)
        {
            alphaHandler.alpha = alpha;
        }

        void switchDragingObj(bool open)
        {
            dragingInfoUI.Toggle(open);
        }
    }
}
