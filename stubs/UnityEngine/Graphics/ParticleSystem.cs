// Stand-in for UnityEngine.ParticleSystem: no particles are made; a system plays from when it is first seen on an active
// object (as "play on awake" does, again each time its object is enabled again), and is alive for its duration plus the
// lifetime of the last particles, in game time.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// the settings of a placeholder system (the effect files are not read)
		const float k_Duration = 1f;
		const float k_StartLifetime = 1f;

		float m_StartTime;
		bool m_Started;

		// its object was disabled: it plays again from its next enable
		internal void ResetState() { m_Started = false; }

		// True while the system or any of its particles is still playing.
		public bool IsAlive()
		{
			if (!m_Started)
			{
				if (gameObject == null || !gameObject.activeInHierarchy) return false;
				m_Started = true;
				m_StartTime = Time.time;
			}
			return Time.time - m_StartTime < k_Duration + k_StartLifetime;
		}
	}
}
