// Stand-in for Spine.AnimationState: the animations set on each track. Update (called by the skeleton
// component each frame with the game time) advances them; `Complete` fires when an entry reaches the end of
// its animation, and again at the end of each loop for a looping entry.
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public event TrackEntryDelegate Complete;

		readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetEntry(new TrackEntry(trackIndex, new Animation(animationName, Animation.FixedDuration), loop));
		}

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
		{
			return SetEntry(new TrackEntry(trackIndex, new Animation("<empty>", mixDuration), false));
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex < m_Tracks.Count) m_Tracks[trackIndex] = null;
		}

		public void ClearTracks()
		{
			m_Tracks.Clear();
		}

		TrackEntry SetEntry(TrackEntry entry)
		{
			while (m_Tracks.Count <= entry.TrackIndex) m_Tracks.Add(null);
			m_Tracks[entry.TrackIndex] = entry;
			return entry;
		}

		public void Update(float delta)
		{
			for (int i = 0; i < m_Tracks.Count; i++)
			{
				TrackEntry entry = m_Tracks[i];
				if (entry == null || entry.m_Done) continue;
				entry.TrackTime += delta * entry.TimeScale;
				// a handler may set another animation on this track: then this entry is finished with
				while (m_Tracks[i] == entry && !entry.m_Done && entry.TrackTime >= entry.m_NextComplete)
				{
					if (entry.Loop && entry.Animation.Duration > 0) entry.m_NextComplete += entry.Animation.Duration;
					else entry.m_Done = true;
					TrackEntryDelegate handlers = Complete;
					if (handlers != null) handlers(entry);
					if (i >= m_Tracks.Count) return;
				}
			}
		}
	}
}
