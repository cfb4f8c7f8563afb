using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ValriZo;

namespace VeldaNo
{
	public class SwitchUI : MonoBehaviour
	{
		[SerializeField]
		private ArkTweenPlayer _anim;

		public Toggle.ToggleEvent OnValueChanged;

		public bool IsOn { get; private set; }



		/// <summary>
		/// 設置為開啟狀態
		/// </summary>
		public void On()
		{
			Play(true);
		}

		/// <summary>
		/// 設置為關閉狀態
		/// </summary>
		public void Off()
		{
			Play(false);
		}
		
		/// <summary>
		/// 設置為相反的狀態
		/// </summary>
		public void Toggle()
		{
			// 將會花一個 Tween 的時間播放
			Play(!IsOn);
		}
		
		/// <summary>
		/// 設置為指定的狀態
		/// </summary>
		/// <param name="isOn"></param>
		public void Toggle(bool isOn)
		{
			Play(isOn);
		}

		/// <summary>
		/// 直接設置開關狀態
		/// </summary>
		/// <param name="isOn"></param>
		public void Reset(bool isOn)
		{
			// Snaps the view to the end state with no tween and without raising OnValueChanged.
			IsOn = isOn;

			// 反射形到正確的表現
			if (IsOn)
			{
				_anim.ResetViewToTo();
			}
			else
			{
				_anim.ResetViewToFrom();
			}
		}



		/// <summary>
		/// 直接設置成開啟狀態
		/// </summary>
		public void ResetToOn()
		{
			Reset(true);
		}

		/// <summary>
		/// 直接設置成關閉狀態
		/// </summary>
		public void ResetToOff()
		{
			Reset(false);
		}



		private void OnDestroy()
		{
			// RemoveAllListeners drops only listeners added at runtime; ones set in the inspector
			// remain.
			if(OnValueChanged != null)
				OnValueChanged.RemoveAllListeners();
		}

		/// <summary>
		/// OnValueChanged fires on every call, even when the state does not change.
		/// </summary>
		private void Play(bool isOn)
		{
			IsOn = isOn;

			_anim.Play(IsOn);

			if (OnValueChanged != null)
				OnValueChanged.Invoke(IsOn);
		}
	}
}
