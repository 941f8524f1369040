// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components; its life-cycle methods are virtual so that UI classes and the project's subclasses can extend them.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
	}
}
