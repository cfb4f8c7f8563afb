/*
 * Abstract MonoBehaviour base declaring show and hide entry hooks for store UIs.
 */
using UnityEngine;

namespace VeldaNo
{
    public abstract class IBaseStoreUI : MonoBehaviour
    {
        public abstract void onShowEnter();

        public abstract void OnHideEnter();
    }
}
