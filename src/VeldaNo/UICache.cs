/*
 * Gets component T from a page through ArkUIMgr.GetUIEntity on first read, loading the page if
 * needed, and keeps it. Because Unity's == treats a destroyed object as null, the next read after
 * destruction fetches the component again.
 */
using UnityEngine;

namespace VeldaNo
{
    public class UICache<T> where T : MonoBehaviour
    {
        private T entity;
        private UI uiName;

        public UICache(UI uiName)
        {
            this.uiName = uiName;
        }

        public T Entity
        {
            get
            {
                if (entity == null)
                {
                    entity = getEntity();
                }
                return entity;
            }
        }

        private T getEntity()
        {
            GameObject UI = ArkUIMgr.Inst.GetUIEntity(uiName);
            if (UI != null)
            {
                return UI.GetComponent<T>();
            }
            else
            {
                return null;
            }
        }
    }
}
