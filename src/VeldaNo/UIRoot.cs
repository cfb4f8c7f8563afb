/*
 * Gives ArkUIMgr this transform and camera in Start, as the parent and camera for pages it loads.
 */
using UnityEngine;

namespace VeldaNo
{
    public class UIRoot : MonoBehaviour
    {
        public Camera UICamera;

        private void Start()
        {
            ArkUIMgr.Inst.SetUIRoot(this, UICamera);
        }
    }
}
