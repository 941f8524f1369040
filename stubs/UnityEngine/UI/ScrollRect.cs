// Stand-in for UnityEngine.UI.ScrollRect: a view onto a larger content rect. Dragging moves the content, which glides on
// after the drag and slows down (inertia) until stopped; the normalized position (0 = bottom / left end, 1 = top / right
// end) is worked out from where the content lies in the view.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		// part of the glide speed kept after one second
		const float k_DecelerationRate = 0.135f;

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		bool m_Dragging;
		Vector2 m_Velocity;				// content movement per second while dragged
		Vector2 m_Normalized = Vector2.one;	// the position asked for, kept where the content does not overflow the view

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public float verticalNormalizedPosition
		{
			get { return GetNormalized(1); }
			set { SetNormalized(value, 1); }
		}

		Vector2 normalizedPosition { get { return new Vector2(GetNormalized(0), GetNormalized(1)); } }

		RectTransform viewRect { get { return (RectTransform)transform; } }

		// The content's corners in the view's space: min and max.
		void ContentInView(out Vector2 min, out Vector2 max)
		{
			Vector3[] corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 corner in corners)
			{
				Vector3 p = viewRect.InverseTransformPoint(corner);
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
		}

		float GetNormalized(int axis)
		{
			if (m_Content == null) return m_Normalized[axis];
			Vector2 min, max;
			ContentInView(out min, out max);
			Rect view = viewRect.rect;
			float hidden = (max[axis] - min[axis]) - view.size[axis];
			if (hidden <= 0.001f) return m_Normalized[axis];
			return (view.min[axis] - min[axis]) / hidden;
		}

		void SetNormalized(float value, int axis)
		{
			Vector2 before = normalizedPosition;
			m_Normalized[axis] = value;
			if (m_Content != null)
			{
				Vector2 min, max;
				ContentInView(out min, out max);
				Rect view = viewRect.rect;
				float hidden = (max[axis] - min[axis]) - view.size[axis];
				if (hidden > 0.001f)
				{
					float offset = (view.min[axis] - value * hidden) - min[axis];
					Vector2 pos = m_Content.anchoredPosition;
					pos[axis] += offset;
					m_Content.anchoredPosition = pos;
				}
			}
			if (normalizedPosition != before) m_OnValueChanged.Invoke(normalizedPosition);
		}

		public void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!isActiveAndEnabled) return;
			m_Velocity = Vector2.zero;
			m_Dragging = true;
		}

		// Moves the content with the pointer, along the axes it scrolls on.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || !isActiveAndEnabled || m_Content == null) return;
			Vector2 delta = eventData.delta;
			if (!m_Horizontal) delta.x = 0f;
			if (!m_Vertical) delta.y = 0f;
			m_Content.anchoredPosition += delta;
			if (Time.unscaledDeltaTime > 0f) m_Velocity = delta / Time.unscaledDeltaTime;
			if (delta != Vector2.zero) m_OnValueChanged.Invoke(normalizedPosition);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			m_Dragging = false;
		}

		// After a drag the content glides on, slowing down.
		protected virtual void LateUpdate()
		{
			if (m_Dragging || m_Content == null || m_Velocity == Vector2.zero) return;
			float dt = Time.unscaledDeltaTime;
			m_Velocity *= (float)Math.Pow(k_DecelerationRate, dt);
			if (m_Velocity.magnitude < 1f) m_Velocity = Vector2.zero;
			m_Content.anchoredPosition += m_Velocity * dt;
			m_OnValueChanged.Invoke(normalizedPosition);
		}
	}
}
