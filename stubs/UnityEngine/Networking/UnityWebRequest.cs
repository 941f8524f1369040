// Stand-in for the namespace UnityEngine.Networking, which the game imports (TitleMain, ServerData) though its web requests
// all go through WWW. It holds the URL escaping helpers of UnityWebRequest, the smallest part of it.
using System.Net;

namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
		// spaces become '+', other reserved characters %XX, as in a form
		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : WebUtility.UrlDecode(s); }
	}
}
