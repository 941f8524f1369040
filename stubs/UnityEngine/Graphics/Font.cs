// Stand-in for UnityEngine.Font: a named font asset; text is not laid out here.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
