// Stand-in for UnityEngine.AudioSource: keeps its settings and plays a clip in time only: the play position follows the
// unscaled game clock, and a clip that is not looped has finished once its length has passed. No sound is made.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;

		bool m_Playing;
		bool m_Paused;
		float m_StartPosition;		// play position when it (re)started
		float m_StartClock;			// unscaled time when it (re)started

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float panStereo { get; set; }

		// The play position in seconds.
		public float time
		{
			get
			{
				if (!m_Playing || m_Paused || m_Clip == null) return m_StartPosition;
				float position = m_StartPosition + (Time.unscaledTime - m_StartClock);
				if (loop) return m_Clip.length > 0f ? position % m_Clip.length : 0f;
				return position < m_Clip.length ? position : m_Clip.length;
			}
			set
			{
				m_StartPosition = value;
				m_StartClock = Time.unscaledTime;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || m_Clip == null || !isActiveAndEnabled) return false;
				return loop || m_StartPosition + (Time.unscaledTime - m_StartClock) < m_Clip.length;
			}
		}

		// Plays the clip from the position set in `time` (the start, after Stop).
		public void Play()
		{
			if (m_Clip == null || !isActiveAndEnabled) return;
			if (m_Playing && !m_Paused) m_StartPosition = 0f;
			m_Playing = true;
			m_Paused = false;
			m_StartClock = Time.unscaledTime;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_StartPosition = 0f;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_StartPosition = time;
			m_Paused = true;
		}

		public void UnPause()
		{
			if (!m_Playing || !m_Paused) return;
			m_Paused = false;
			m_StartClock = Time.unscaledTime;
		}
	}
}
