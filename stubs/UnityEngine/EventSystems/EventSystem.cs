// Stand-in for UnityEngine.EventSystems.EventSystem: the scene's input hub; `current` is the one last enabled.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		// distance in pixels a pointer must move before a press becomes a drag
		[SerializeField] int m_DragThreshold = 10;
		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			current = this;
		}

		protected override void OnDisable()
		{
			if (current == this) current = null;
			base.OnDisable();
		}
	}
}
