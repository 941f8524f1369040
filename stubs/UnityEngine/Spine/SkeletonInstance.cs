// Part of the Spine-Unity stand-in: the skeleton and animation state that SkeletonAnimation and
// SkeletonGraphic each hold, made on first use.
namespace Spine.Unity
{
	internal sealed class SkeletonInstance
	{
		public readonly AnimationState State = new AnimationState();
		public readonly Skeleton Skeleton = new Skeleton();
		bool m_Valid;

		// overwrite: start again from the setup pose with no animation
		public void Initialize(bool overwrite, string initialSkinName)
		{
			if (m_Valid && !overwrite) return;
			m_Valid = true;
			State.ClearTracks();
			Skeleton.SetSkin(string.IsNullOrEmpty(initialSkinName) ? "default" : initialSkinName);
			Skeleton.SetToSetupPose();
		}
	}
}
