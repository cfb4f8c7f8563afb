/*
 * Extends ScrollRect so that a drag starting mostly along an axis this scroll rect does not scroll
 * is passed to ancestor components instead. OnBeginDrag makes the choice once per gesture and
 * stores it in routeToParent. OnDrag and OnEndDrag follow that choice, and OnEndDrag clears it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ValriZo {
    public class ScrollRectEx : ScrollRect {
        /// <summary>
        /// Holds the routing choice for the current gesture only, between OnBeginDrag and
        /// OnEndDrag.
        /// </summary>
        bool routeToParent = false;
        
        public override void OnInitializePotentialDrag
            (PointerEventData eventData) {
            // Ancestors and the base class both receive this call, whichever way the later drag is
            // routed.
            doForParents<IInitializePotentialDragHandler>(
                (parent) => {
                    parent.OnInitializePotentialDrag(eventData);
                }
            );
            base.OnInitializePotentialDrag(eventData);
        }

        public override void OnDrag(PointerEventData eventData) {
            if (routeToParent)
                doForParents<IDragHandler>((parent) => { parent.OnDrag(eventData); });
            else
                base.OnDrag(eventData);
        }

        public override void OnBeginDrag(PointerEventData eventData) {
            // Compares the first movement of the gesture. Example: horizontal is off and the delta
            // is (6, 2); |x| > |y|, so the gesture is routed to the ancestors. Equal magnitudes
            // are never routed.
            if (!horizontal && Math.Abs(eventData.delta.x) >
                Math.Abs(eventData.delta.y))
                routeToParent = true;
            else if (!vertical && Math.Abs(eventData.delta.x) <
                     Math.Abs(eventData.delta.y))
                routeToParent = true;
            else
                routeToParent = false;

            if (routeToParent)
                doForParents<IBeginDragHandler>(
                    (parent) => { parent.OnBeginDrag(eventData); });
            else
                base.OnBeginDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData) {
            if (routeToParent)
                doForParents<IEndDragHandler>(
                    (parent) => { parent.OnEndDrag(eventData); });
            else
                base.OnEndDrag(eventData);
            // Cleared after the end event is forwarded, so the next gesture starts unrouted.
            routeToParent = false;
        }

        /// <summary>
        /// Walks every ancestor up to the root and calls the action on each component implementing
        /// T. More than one ancestor can therefore receive the same event.
        /// </summary>
        void doForParents<T>(Action<T> action) where T : IEventSystemHandler {
            for (Transform parent = transform.parent;
                 parent != null; parent = parent.parent) {
                foreach (Component component in parent.GetComponents<Component>()) {
                    if (component is T)
                        action((T) (IEventSystemHandler) component);
                }
            }
        }
    }
}
