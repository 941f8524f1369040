// Stand-in for UnityEngine.Analytics.AnalyticsResult: what Analytics.CustomEvent answers.
namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}
}
