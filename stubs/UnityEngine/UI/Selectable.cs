// Stand-in for UnityEngine.UI.Selectable with SpriteState and AnimationTriggers: the base of the UI parts a player can
// press; keeps whether it is interactable and the sprites / animation triggers of its looks.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
		public Sprite pressedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}

	[Serializable]
	public class AnimationTriggers
	{
		public string normalTrigger { get; set; } = "Normal";
		public string highlightedTrigger { get; set; } = "Highlighted";
		public string pressedTrigger { get; set; } = "Pressed";
		public string disabledTrigger { get; set; } = "Disabled";
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] SpriteState m_SpriteState;
		[SerializeField] AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
		Graphic m_TargetGraphic;
		bool m_IsPointerDown;		// held down by a pointer now

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
		public AnimationTriggers animationTriggers { get { return m_AnimationTriggers; } set { m_AnimationTriggers = value; } }

		// The Image that shows it: the one set, else the Image on its own object (as the editor sets it up).
		public Image image
		{
			get
			{
				if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Image>();
				return m_TargetGraphic as Image;
			}
			set { m_TargetGraphic = value; }
		}

		// Whether a press reaches it now: interactable, enabled and on an active object.
		public virtual bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }

		// Held down by a pointer now.
		protected bool IsPressed() { return m_IsPointerDown && IsInteractable(); }

		/// <summary>
		/// Any mouse button sets the press here, unlike Unity, which takes a press only from the
		/// left button.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (IsInteractable()) m_IsPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			m_IsPointerDown = false;
		}
	}
}
