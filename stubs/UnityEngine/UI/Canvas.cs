// Stand-in for UnityEngine.Canvas and UnityEngine.UI.CanvasScaler: the root of a UI tree and the component that scales it
// to the screen; they only mark the UI roots here, as nothing is drawn.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : EventSystems.UIBehaviour
	{
	}
}
