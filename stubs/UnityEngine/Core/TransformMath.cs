// Stand-in for UnityEngine.Transform: position, rotation and scale, local and world, composed along the parent chain.
using System;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public partial class Transform
	{
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		// RectTransform derives its local position from its anchored position
		internal virtual Vector3 GetLocalPosition() { return m_localPosition; }
		internal virtual void SetLocalPosition(Vector3 v) { m_localPosition = v; }

		public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		/// <summary>
		/// Multiplies the local scales up the parent chain axis by axis, so a non-uniform parent
		/// scale under a rotated child gives no skew here. Unity derives lossyScale from the world
		/// matrix, which does take that rotation into account.
		/// </summary>
		public Vector3 lossyScale { get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// local point of this transform -> world
		public Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; t != null; t = t.m_parent) p = t.m_localRotation * Vector3.Scale(t.m_localScale, p) + t.GetLocalPosition();
			return p;
		}

		// world point -> local point of this transform
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_localRotation) * (p - GetLocalPosition());
			return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
		}

		// ---- keeping the world placement across SetParent ----

		internal sealed class KeepWorld { public Vector3 position; public Quaternion rotation; public Vector3 scale; }

		KeepWorld SaveWorld() { return new KeepWorld { position = position, rotation = rotation, scale = lossyScale }; }

		void RestoreWorld(KeepWorld k)
		{
			position = k.position;
			rotation = k.rotation;
			Vector3 ps = m_parent != null ? m_parent.lossyScale : Vector3.one;
			m_localScale = new Vector3(Div(k.scale.x, ps.x), Div(k.scale.y, ps.y), Div(k.scale.z, ps.z));
		}

		// the local placement of another transform (Instantiate, and a Transform turned RectTransform)
		internal virtual void CopyLocal(Transform other)
		{
			m_localPosition = other.GetLocalPosition();
			m_localRotation = other.m_localRotation;
			m_localScale = other.m_localScale;
		}
	}
}
