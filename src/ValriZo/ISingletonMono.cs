/*
 * Scene-component singleton: the first instance to Awake becomes Inst and runs init, and later
 * ones destroy their whole GameObject.
 */
using UnityEngine;

namespace ValriZo
{
	public abstract class ISingletonMono<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T Inst {
			get {
				if (instance == null) {
					Debug.LogError ("該物件尚未建立，無法獲得實體");
					return null;
				} else
					return instance;
			}
		}

		private static T instance;

		protected ISingletonMono ()
		{
		}

		void Awake ()
		{
			if (instance == null) {
				// Stores this component as the instance.
				instance = this as T;
				init ();
			} else {
				Destroy (gameObject);
			}
		}

		void OnDestroy ()
		{
			onDestroy ();
			// onDestroy runs for every destroyed copy, duplicates included; only the registered
			// instance clears the static field.
			if (instance == this)
				instance = null;
		}

		protected virtual void init(){
		}

		protected virtual void onDestroy(){
		}
	}
}
