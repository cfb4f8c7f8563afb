/*
 * Default outfit slot that previews a dragged outfit's name: on pointer enter it raises
 * OnPointerEnter so the list handler can call PreviewUI, a drop commits the previewed name through
 * RefreshUI, and pointer exit restores the last committed name. curName holds the committed name
 * and prviewName the last preview; previewing writes the label without touching curName.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VeldaNo
{
    public class DefaultCarOutfitInfoUI : CarOutfitUIInfo
        , IPointerEnterHandler, IDropHandler, IPointerExitHandler
    {
        public event System.Action OnPointerEnter;

        private string prviewName;
        private string curName;
        private Vector2 curPointerPos;

        #region IPointerEnterHandler

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (gameObject.activeSelf)
            {
                curPointerPos = eventData.pointerCurrentRaycast.screenPosition;
                if (OnPointerEnter != null)
                {
                    OnPointerEnter();
                }
            }
        }

        #endregion

        #region IDropHandler

        void IDropHandler.OnDrop(PointerEventData eventData)
        {
            if (gameObject.activeSelf)
            {
                // Commits the last previewed name even if that preview came from an earlier hover,
                // because prviewName is not cleared after use.
                RefreshUI(prviewName);
            }
        }

        #endregion

        #region IPointerExitHandler

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (gameObject.activeSelf)
            {
                recoverUI();
            }
        }

        #endregion

        public override void RefreshUI(string name)
        {
            curName = name;
            base.RefreshUI(name);
        }

        public void PreviewUI(string name)
        {
            prviewName = name;
            base.RefreshUI(name);
        }

        /// <summary>
        /// Restores the label to curName, the name last committed through RefreshUI.
        /// </summary>
        void recoverUI()
        {
            base.RefreshUI(curName);
        }
    }
}
