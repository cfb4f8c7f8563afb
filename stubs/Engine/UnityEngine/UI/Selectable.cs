// Stand-in for the Unity UI package's selectables (UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup), following
// Unity's event rules: a Button invokes onClick on a pointer click only when it is active and interactable; a Toggle's
// isOn fires onValueChanged only on change; a ToggleGroup keeps one toggle on unless allowSwitchOff.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		bool m_Interactable = true;

		public Graphic targetGraphic { get; set; }

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		// Interactable when the flag is set and no CanvasGroup above (up to one that ignores its parents) forbids it.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled)
						continue;
					if (!g.interactable)
						return false;
					if (g.ignoreParentGroups)
						stop = true;
				}
				if (stop)
					break;
			}
			return true;
		}

		protected override void Awake()
		{
			if (targetGraphic == null)
				targetGraphic = GetComponent<Graphic>();
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
				return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnMove(AxisEventData eventData) { }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
				return;
			// Unity also requires a navigation mode other than None before selecting; this stub
			// has no navigation setting.
			if (IsInteractable() && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		/// <summary>
		/// These do nothing; Unity runs the selectable's colour, sprite or animation transition on
		/// each.
		/// </summary>
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		void Press()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
				return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();

		ToggleGroup m_Group;
		bool m_IsOn;

		public ToggleGroup group
		{
			get { return m_Group; }
			set { m_Group = value; SetToggleGroup(m_Group, true); }
		}

		public bool isOn { get { return m_IsOn; } set { Set(value); } }

		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
				newGroup.RegisterToggle(this);
			if (newGroup != null && isOn && IsActive())
				newGroup.NotifyToggleOn(this);
		}

		void Set(bool value, bool sendCallback = true)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			// Unity also requires the group itself to be active and enabled here; this stub checks
			// only the toggle.
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}

		void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
				return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	/// <summary>
	/// Unity's ToggleGroup also forces a valid state when it starts or is enabled, turning the
	/// first toggle on when none is and switch-off is not allowed; this stub has no such step, so
	/// the one-on rule holds only once a toggle changes.
	/// </summary>
	[DisallowMultipleComponent]
	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		void ValidateToggleIsInGroup(Toggle toggle)
		{
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", new object[] { toggle, this }));
		}

		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			ValidateToggleIsInGroup(toggle);
			// Other toggles in the group are switched off, each firing its own event.
			for (int i = 0; i < m_Toggles.Count; i++)
			{
				if (m_Toggles[i] == toggle)
					continue;
				if (sendCallback)
					m_Toggles[i].isOn = false;
				else
					m_Toggles[i].SetIsOnWithoutNotify(false);
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			if (m_Toggles.Contains(toggle))
				m_Toggles.Remove(toggle);
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		public bool AnyTogglesOn() { return m_Toggles.Find(x => x.isOn) != null; }

		public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.FindAll(x => x.isOn); }

		public void SetAllTogglesOff(bool sendCallback = true)
		{
			bool oldAllowSwitchOff = allowSwitchOff;
			allowSwitchOff = true;
			for (int i = 0; i < m_Toggles.Count; i++)
			{
				if (sendCallback)
					m_Toggles[i].isOn = false;
				else
					m_Toggles[i].SetIsOnWithoutNotify(false);
			}
			allowSwitchOff = oldAllowSwitchOff;
		}
	}
}
