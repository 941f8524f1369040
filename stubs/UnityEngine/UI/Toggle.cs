// Stand-in for UnityEngine.UI.Toggle / ToggleGroup: an on/off switch that tells its listeners when it changes; in a group,
// turning one on turns the others off, and unless the group allows it the last one on stays on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
		// the group is joined by code (or the host), not filled in by the scene wiring
		ToggleGroup m_Group;

		public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && isActiveAndEnabled) m_Group.RegisterToggle(this);
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled)
				{
					if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.m_AllowSwitchOff))
					{
						m_IsOn = true;
						m_Group.NotifyToggleOn(this);
					}
				}
				m_OnValueChanged.Invoke(m_IsOn);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null) m_Group.RegisterToggle(this);
		}

		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			base.OnDisable();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] internal bool m_AllowSwitchOff;
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		internal void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		internal void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

		// Turns the others off when one is turned on.
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in m_Toggles.ToArray())
			{
				if (other != toggle) other.isOn = false;
			}
		}

		public bool AnyTogglesOn()
		{
			foreach (Toggle toggle in m_Toggles)
			{
				if (toggle.isOn) return true;
			}
			return false;
		}

		public void SetAllTogglesOff()
		{
			bool allowed = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle toggle in m_Toggles.ToArray())
			{
				toggle.isOn = false;
			}
			m_AllowSwitchOff = allowed;
		}
	}
}
