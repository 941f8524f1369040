// Stand-in for Spine.TrackEntry: one animation playing on one track of an AnimationState.
namespace Spine
{
	public class TrackEntry
	{
		internal float m_NextComplete;
		internal bool m_Done;

		internal TrackEntry(int trackIndex, Animation animation, bool loop)
		{
			TrackIndex = trackIndex;
			Animation = animation;
			Loop = loop;
			TimeScale = 1f;
			m_NextComplete = animation.Duration;
		}

		public int TrackIndex { get; private set; }
		public Animation Animation { get; private set; }
		public bool Loop { get; set; }
		public float TimeScale { get; set; }
		/// <summary>
		/// Code outside this assembly cannot set TrackTime here, unlike Spine's TrackEntry, where
		/// the setter is public.
		/// </summary>
		public float TrackTime { get; internal set; }

		public override string ToString() { return Animation.Name; }
	}
}
