// Stand-in for the Unity UI package's UnityEngine.UI.ScrollRect, Scrollbar and Slider: positions and values are stored;
// ScrollRect reports a changed normalized position through onValueChanged in LateUpdate, as Unity does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		Vector2 m_PrevNormalizedPosition = new Vector2(0f, 1f);
		ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		bool m_Dragging;

		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Scrollbar verticalScrollbar { get; set; }
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			// Only stores the value; Unity's setter moves content to match, and its getters read
			// the position back from the content and viewport bounds.
			set { m_NormalizedPosition.x = value; }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { m_NormalizedPosition.y = value; }
		}

		protected virtual void LateUpdate()
		{
			if (m_NormalizedPosition != m_PrevNormalizedPosition)
			{
				m_PrevNormalizedPosition = m_NormalizedPosition;
				m_OnValueChanged.Invoke(m_NormalizedPosition);
			}
		}

		public virtual void Rebuild(CanvasUpdate executing) { }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }

		/// <summary>
		/// Any pointer button starts a drag here; Unity's ScrollRect drag handlers ignore every
		/// button but the left one.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive())
				return;
			m_Dragging = true;
		}

		// A drag moves the content by the pointer delta, measured against the content's size.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || !IsActive() || eventData == null)
				return;
			Vector2 size = content != null ? content.rect.size : Vector2.zero;
			if (horizontal && size.x > 0f)
				horizontalNormalizedPosition -= eventData.delta.x / size.x;
			if (vertical && size.y > 0f)
				verticalNormalizedPosition -= eventData.delta.y / size.y;
		}

		public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

		protected override void OnDisable()
		{
			m_Dragging = false;
			base.OnDisable();
		}
	}

	public class Scrollbar : Selectable
	{
		float m_Size = 0.2f;

		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float m_MinValue;
		float m_MaxValue = 1f;
		float m_Value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public float value { get { return m_Value; } set { Set(value); } }

		// The value is clamped to [minValue, maxValue]; onValueChanged fires when it changes.
		void Set(float input)
		{
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			onValueChanged.Invoke(newValue);
		}
	}
}
