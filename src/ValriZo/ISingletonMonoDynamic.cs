/*
 * Gives each subclass a static Inst that is found lazily with FindObjectOfType and then cached. An
 * object that wakes while a different instance is already cached destroys its own GameObject.
 */
using UnityEngine;

namespace ValriZo
{
    // UI元件,要加singleton的話請繼承這個class
    public abstract class ISingletonMonoDynamic<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// The subclass hook runs before the cache is cleared for this object.
        /// </summary>
        private void OnDestroy()
        {
            onDestroy();
            if (instance == this)
            {
                instance = null;
            }
        }

        protected virtual void onDestroy()
        {
            instance = null;
        }
    }
}
