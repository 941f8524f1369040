// Stand-in for UnityEngine.Behaviour: a component that can be enabled; enabling calls OnEnable / OnDisable (PlayerLoop.cs).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && gameObject != null && gameObject.activeInHierarchy; } }
	}
}
