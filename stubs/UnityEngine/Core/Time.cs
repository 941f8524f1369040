// Stand-in for UnityEngine.Time: every frame of the player loop advances the clocks by a fixed step, so that runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		// the unscaled length of one frame
		public const float FrameStep = 1f / 60f;

		static float s_timeScale = 1f;
		// summed in double, so that the clocks do not drift
		static double s_time, s_unscaledTime;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get { return (float)s_unscaledTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			s_time = s_unscaledTime = 0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			s_timeScale = 1f;
		}

		// one frame's step (PlayerLoop.RunFrame)
		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameStep;
			deltaTime = FrameStep * s_timeScale;
			s_unscaledTime += FrameStep;
			s_time += deltaTime;
		}
	}
}
