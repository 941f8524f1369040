// Stand-in for the code-page encodings (Shift-JIS) that Unity's Mono runtime provides: registered when the engine loads.
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	static class Encodings
	{
		[ModuleInitializer]
		internal static void Register()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}
	}
}
