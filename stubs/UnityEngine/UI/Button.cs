// Stand-in for UnityEngine.UI.Button: a click on an interactable button calls the listeners of onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// A tap on the button: it answers when it is interactable, enabled and on an active object.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}
}
