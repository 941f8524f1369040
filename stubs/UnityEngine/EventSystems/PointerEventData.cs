// Stand-in for UnityEngine.EventSystems.BaseEventData / PointerEventData: what a pointer (touch or mouse) event carries to its handlers.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		// the pointer's movement since the last event, in screen pixels
		public Vector2 delta { get; set; }
	}
}
