// Stand-in for UnityEngine.AnimationClip and RuntimeAnimatorController: clips have a name and a length in seconds; the
// animation data itself is not loaded.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		// the length given to clips whose file is not here
		internal const float DefaultLength = 1f;

		public float length { get; internal set; } = DefaultLength;
	}

	public class RuntimeAnimatorController : Object
	{
		// A placeholder controller holds one clip, as the smallest controller does.
		readonly AnimationClip[] m_Clips = new AnimationClip[] { new AnimationClip() };

		public AnimationClip[] animationClips { get { return (AnimationClip[])m_Clips.Clone(); } }
	}
}
