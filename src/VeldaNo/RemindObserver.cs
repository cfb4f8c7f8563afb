/*
 * Registers its GameObject with RemindMgr under the chosen Pos when it starts and unregisters it
 * on destroy.
 */
using UnityEngine;

namespace VeldaNo
{
    public class RemindObserver : MonoBehaviour
    {
        public RemindPos Pos;

        private void Start()
        {
            RemindMgr.RegisterObserver(Pos, gameObject);
        }

        private void OnDestroy()
        {
            RemindMgr.UnregisterObserver(gameObject);
        }
    }
}
