using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Battle.Script.Skills;
using Battle.Script.Units;

namespace Battle.Script.UIs.StatusBar
{
	public class UnitStatusLabel : MonoBehaviour
	{
		private const float PASSIVE_SKILL_LABEL_DISPLAY_TIME = 3;

        [Header("General")]
        [SerializeField] private Image m_healthBar;
		[SerializeField] private Image m_skillBar;
		[SerializeField] private Text m_levelLabel;

		[Header("Status Icons")]
		[SerializeField] private GameObject m_statusIconTemplate;
		[SerializeField] private Transform m_statusIconContainer;

		[Header("Passive Skill Labels")]
		[SerializeField] private Image[] m_passiveSkillLabelIcon;
		[SerializeField] private Text[] m_passiveSkillLabelText;

		private int m_myNumber = 0;

		private Dictionary<StatusKey, List<Image>> m_activeStatusIcons;
		private System.Collections.IEnumerator[] m_passiveSkillSlots;

		private struct StatusKey
		{
			public BUFF_STATUS BuffStatus;
			public ABNORMAL_STATE AbnormalStatus;
			public bool IsBuff;

			public StatusKey(BUFF_STATUS status, bool isBuff)
			{
				BuffStatus = status;
				AbnormalStatus = ABNORMAL_STATE.NONE;
				IsBuff = isBuff;
			}

			public StatusKey(ABNORMAL_STATE status)
			{
				BuffStatus = BUFF_STATUS.NONE;
				AbnormalStatus = status;
				IsBuff = false;
			}

			public override string ToString()
			{
				return $"Buff Status: {BuffStatus}, Abnormal Status: {AbnormalStatus}, IsBuff: {IsBuff}";
			}
		}

		private bool IsValid(BUFF_STATUS status, bool isBuff)
		{
			if (m_activeStatusIcons == null)
			{
				m_activeStatusIcons = new Dictionary<StatusKey, List<Image>>();
			}

			return status != BUFF_STATUS.NONE && status != BUFF_STATUS.SHIELD && status != BUFF_STATUS.CANNOT_BE_DEBUFFED && status != BUFF_STATUS.RECOVERY;
		}

		private bool IsValid(ABNORMAL_STATE status)
		{
			if (m_activeStatusIcons == null)
			{
				m_activeStatusIcons = new Dictionary<StatusKey, List<Image>>();
			}

			return status != ABNORMAL_STATE.NONE;
		}

		private void RegisterStatusIcon(StatusKey key, Image icon)
		{
			if (m_activeStatusIcons.ContainsKey(key))
			{
				if (m_activeStatusIcons[key] == null)
				{
					m_activeStatusIcons[key] = new List<Image>();
				}
			}
			else
			{
				m_activeStatusIcons.Add(key, new List<Image>());
			}

			m_activeStatusIcons[key].Add(icon);
		}

		private void UnregisterStatusIcon(StatusKey key)
		{
			if (!m_activeStatusIcons.ContainsKey(key))
			{
				return;
			}

			if (m_activeStatusIcons[key] == null || m_activeStatusIcons[key].Count == 0)
			{
				return;
			}

			var icon = m_activeStatusIcons[key][0];
			m_activeStatusIcons[key].RemoveAt(0);

			if (icon == null)
			{
#if UNITY_EDITOR
				throw new System.NullReferenceException($"Attempting to deactivate a null {nameof(Image)} of BUFF_STATUS {key.BuffStatus} and ABNORMAL_STATE {key.AbnormalStatus}", new System.ArgumentNullException("Registered BUFF_STATUS icon is null"));
#elif PRODUCTION
				BattleLog.Error($"Attempting to deactivate a null {nameof(Image)} of BUFF_STATUS {key.BuffStatus} and ABNORMAL_STATE {key.AbnormalStatus}", new System.ArgumentNullException("Registered BUFF_STATUS icon is null"));
				return;
#endif
			}


			// Return the unity object back to the pool.
			StatusIconPool.ReturnIcon(icon);
		}

		private void ActivateStatusIcon(BUFF_STATUS status, bool isBuff)
		{
			if (!IsValid(status, isBuff))
			{
				return;
			}

			var icon = StatusIconPool.GetIcon();
			icon.transform.SetParent(m_statusIconContainer);
			icon.sprite = StatusIconImages.GetBuffIcon(status, isBuff);

			var key = new StatusKey(status, isBuff);
			RegisterStatusIcon(key, icon);
		}

		private void ActivateStatusIcon(ABNORMAL_STATE status)
		{
			if (!IsValid(status))
			{
				return;
			}

			var icon = StatusIconPool.GetIcon();
			icon.transform.SetParent(m_statusIconContainer);
			icon.sprite = StatusIconImages.GetStatusIcon(status);

			RegisterStatusIcon(new StatusKey(status), icon);
		}

		private void DeactivateStatusIcon(BUFF_STATUS status, bool isBuff)
		{
			if (!IsValid(status, isBuff))
			{
				return;
			}

			UnregisterStatusIcon(new StatusKey(status, isBuff));
		}

		private void DeactivateStatusIcon(ABNORMAL_STATE status)
		{
			if (!IsValid(status))
			{
				return;
			}

			UnregisterStatusIcon(new StatusKey(status));
		}

		private void ClearAllIcons()
		{

			if (m_activeStatusIcons == null || m_activeStatusIcons.Count == 0)
			{
				return;
			}

			foreach (KeyValuePair<StatusKey, List<Image>> status in m_activeStatusIcons)
			{
				if (status.Value == null || status.Value.Count == 0)
				{
					continue;
				}

				if (status.Key.BuffStatus != BUFF_STATUS.NONE)
				{
					while (status.Value.Count > 0)
					{
						DeactivateStatusIcon(status.Key.BuffStatus, status.Key.IsBuff);
					}
				}
				else
				{
					while (status.Value.Count > 0)
					{
						DeactivateStatusIcon(status.Key.AbnormalStatus);
					}
				}
			}
		}

		public void Init(int myNumber, int level)
		{
			StatusIconPool.Init(m_statusIconTemplate);

			m_myNumber = myNumber;
			m_levelLabel.text = level.ToString();

			m_passiveSkillSlots = new System.Collections.IEnumerator[m_passiveSkillLabelText.Length];

			SkillActivateManager.Instance().Effects.OnActiveEvent += OnActiveEvent;
		}

		private void OnDisable()
		{
			for(int i = 0; i < m_passiveSkillLabelText.Length; ++i)
			{
				if (m_passiveSkillSlots[i] != null)
				{
					m_passiveSkillLabelText[i].text = string.Empty;
					m_passiveSkillLabelIcon[i].sprite = null;
					m_passiveSkillLabelText[i].gameObject.SetActive(false);
					m_passiveSkillSlots[i] = null;
				}
			}
		}

		private void OnDestroy()
		{
			SkillActivateManager.Instance().Effects.OnActiveEvent -= OnActiveEvent;
		}

		private void OnActiveEvent(SkillEffects.ActiveEventArgs e)
		{
			if (!gameObject.activeSelf || e.Effect.Receiver.MyNumber != m_myNumber)
			{
				return;
			}

			ClearAllIcons();

			for (int i = 0; i < e.Effects.Active.Count; ++i)
			{
				var activeEffect = e.Effects.Active[i];

				if (activeEffect.Receiver.MyNumber != m_myNumber)
				{
					// This status effect is active for another unit.
					continue;
				}

				if (activeEffect.IsAbnormal)
				{
					ActivateStatusIcon(activeEffect.AbnormalState);
				}
				else
				{
					ActivateStatusIcon(activeEffect.BuffStatus, activeEffect.IsBuff);
				}
			}
		}

		public void SetHealthBar(float percentage)
		{
			m_healthBar.fillAmount = Mathf.Clamp01(percentage);
		}

		public void SetSkillBar(float percentage)
		{
			m_skillBar.fillAmount = Mathf.Clamp01(percentage);
		}

		public void ShowPassiveSkill(string skillName, Sprite skillIcon)
		{
			byte emptySlot = 0;

			while(m_passiveSkillSlots[emptySlot] != null)
			{
				if (++emptySlot == m_passiveSkillSlots.Length)
				{
					return;
				}
			}

			m_passiveSkillSlots[emptySlot] = DisplayPassiveSkill(emptySlot, skillName, skillIcon);
			StartCoroutine(m_passiveSkillSlots[emptySlot]);
		}

		System.Collections.IEnumerator DisplayPassiveSkill(byte slot, string skillName, Sprite skillIcon)
		{
			m_passiveSkillLabelText[slot].text = skillName;
			m_passiveSkillLabelIcon[slot].sprite = skillIcon;

			m_passiveSkillLabelText[slot].gameObject.SetActive(true);
			yield return new WaitForSeconds(PASSIVE_SKILL_LABEL_DISPLAY_TIME);

			if (m_passiveSkillSlots[slot] != null)
			{
				m_passiveSkillLabelText[slot].text = string.Empty;
				m_passiveSkillLabelIcon[slot].sprite = null;
				m_passiveSkillLabelText[slot].gameObject.SetActive(false);
				m_passiveSkillSlots[slot] = null;
			}
		}

		private static class StatusIconPool
		{
			private const float ICON_SCALE = 0.75f;
			private static GameObject s_iconTemplate;
			private static Queue<Image> s_availableIcons;

			public static void Init(GameObject template)
			{
				if (s_iconTemplate == null)
				{
					s_iconTemplate = template;
				}
			}

			public static Image GetIcon()
			{
				if (s_availableIcons == null)
				{
					s_availableIcons = new Queue<Image>();
				}

				while (s_availableIcons.Count > 0)
				{
					var icon = s_availableIcons.Dequeue();

					if (icon == null)
					{
						// This should not happen unless any monobehaviour component gets destroyed prematurely.
						continue;
					}
					icon.gameObject.SetActive(true);
					return icon;
				}

				// No more icon available by now so create a new icon.
				var newIcon = Instantiate(s_iconTemplate).GetComponent<Image>();
				newIcon.transform.localScale = Vector3.one * ICON_SCALE;
				return newIcon;
			}

			public static void ReturnIcon(Image statusIcon)
			{
				if (s_availableIcons == null)
				{
					s_availableIcons = new Queue<Image>();
				}

				if (statusIcon == null)
				{
					return;
				}

				statusIcon.gameObject.SetActive(false);
				statusIcon.sprite = null;
				s_availableIcons.Enqueue(statusIcon);
			}
		}
	}
}
