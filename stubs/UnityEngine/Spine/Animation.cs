// Stand-in for Spine.Animation: a named animation. There is no skeleton data here, so every animation lasts
// the same fixed span of game time (the empty animation lasts its mix span).
namespace Spine
{
	public class Animation
	{
		public const float FixedDuration = 1f;

		/// <summary>
		/// A null name is accepted here, while Spine's Animation constructor throws
		/// ArgumentNullException.
		/// </summary>
		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; private set; }
		public float Duration { get; private set; }
	}
}
