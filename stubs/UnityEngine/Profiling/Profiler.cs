// Stand-in for UnityEngine.Profiling.Profiler (imported by MenuMVP): named samples timed with a stopwatch; there is no
// profiler window, so the time of each sample name is summed for whoever asks (GetSampleSeconds).
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		static readonly Stack<KeyValuePair<string, long>> s_open = new Stack<KeyValuePair<string, long>>();
		static readonly Dictionary<string, long> s_ticks = new Dictionary<string, long>();

		public static void BeginSample(string name) { s_open.Push(new KeyValuePair<string, long>(name, Stopwatch.GetTimestamp())); }

		public static void EndSample()
		{
			if (s_open.Count == 0) return;
			var sample = s_open.Pop();
			long ticks;
			s_ticks.TryGetValue(sample.Key, out ticks);
			s_ticks[sample.Key] = ticks + Stopwatch.GetTimestamp() - sample.Value;
		}

		// seconds spent in the samples of that name so far
		public static double GetSampleSeconds(string name)
		{
			long ticks;
			return s_ticks.TryGetValue(name, out ticks) ? (double)ticks / Stopwatch.Frequency : 0.0;
		}
	}
}
