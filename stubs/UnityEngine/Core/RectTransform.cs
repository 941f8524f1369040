// Stand-in for UnityEngine.RectTransform: the Transform of UI objects, placed by anchors, pivot, anchored position and size
// inside the rect of its parent.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_anchoredPosition;
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_anchoredPosition; } set { m_anchoredPosition = value; } }
		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_localPosition.z); }
			set { m_anchoredPosition = new Vector2(value.x, value.y); m_localPosition.z = value.z; }
		}
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

		public Vector2 offsetMin
		{
			get { return m_anchoredPosition - m_sizeDelta * m_pivot; }
			set {
				Vector2 d = value - offsetMin;
				m_sizeDelta -= d;
				m_anchoredPosition += d * (Vector2.one - m_pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return m_anchoredPosition + m_sizeDelta * (Vector2.one - m_pivot); }
			set {
				Vector2 d = value - offsetMax;
				m_sizeDelta += d;
				m_anchoredPosition += d * m_pivot;
			}
		}

		// the size of the parent's rect (none when the parent is not a RectTransform)
		Vector2 ParentSize()
		{
			RectTransform p = m_parent as RectTransform;
			return p != null ? p.rect.size : Vector2.zero;
		}

		public Rect rect
		{
			get {
				Vector2 size = ParentSize() * (m_anchorMax - m_anchorMin) + m_sizeDelta;
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}

		// the point in the parent's space that the anchored position is measured from
		Vector2 AnchorReference()
		{
			RectTransform p = m_parent as RectTransform;
			if (p == null) return Vector2.zero;
			Rect pr = p.rect;
			float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
			float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
			return new Vector2(pr.xMin + pr.width * ax, pr.yMin + pr.height * ay);
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 a = AnchorReference() + m_anchoredPosition;
			return new Vector3(a.x, a.y, m_localPosition.z);
		}

		internal override void SetLocalPosition(Vector3 v)
		{
			m_anchoredPosition = new Vector2(v.x, v.y) - AnchorReference();
			m_localPosition = new Vector3(0f, 0f, v.z);
		}

		internal override void CopyLocal(Transform other)
		{
			RectTransform o = other as RectTransform;
			if (o == null) { base.CopyLocal(other); return; }
			m_localPosition = o.m_localPosition;
			m_localRotation = o.m_localRotation;
			m_localScale = o.m_localScale;
			m_anchorMin = o.m_anchorMin;
			m_anchorMax = o.m_anchorMax;
			m_anchoredPosition = o.m_anchoredPosition;
			m_sizeDelta = o.m_sizeDelta;
			m_pivot = o.m_pivot;
		}

		/// <summary>
		/// An array that is null or holds fewer than four elements throws in this stub, unlike
		/// Unity, which logs an error and returns without writing any corner; GetWorldCorners hands
		/// its array to this method first, so it throws on such an array too.
		/// </summary>
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 sd = m_sizeDelta;
			sd[i] = size - ParentSize()[i] * (m_anchorMax[i] - m_anchorMin[i]);
			m_sizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int i = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 v = m_anchorMin; v[i] = anchor; m_anchorMin = v;
			v = m_anchorMax; v[i] = anchor; m_anchorMax = v;
			v = m_sizeDelta; v[i] = size; m_sizeDelta = v;
			v = m_anchoredPosition; v[i] = end ? -inset - size * (1f - m_pivot[i]) : inset + size * m_pivot[i]; m_anchoredPosition = v;
		}
	}
}
