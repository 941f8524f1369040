/*
 * Scene singleton that keeps three flags: skill used, special skill used, and someone dead. The
 * On/Who methods set them and the properties read them. Nothing shown here ever sets a flag back
 * to false.
 */
using UnityEngine;
namespace Battle.Script.GameManager
{
	public class PerformanceTarget : MonoBehaviour
	{
		//singleton
		static PerformanceTarget s_Instance = null;

		public static PerformanceTarget Instance()
		{
			return s_Instance;
		}

		bool m_Used_Skill;

		bool m_Used_SpecialSkill;

		bool m_IsWhoDead;

		void OnDestroy()
		{
			// Clears the static reference only if this is the registered instance, so a duplicate
			// that gets destroyed does not erase the live one.
			if (s_Instance == this) s_Instance = null;
		}

		public bool Use_Skill
		{
			get
			{
				return m_Used_Skill;
			}
		}

		public void OnUseSkill()
		{
			m_Used_Skill = true;
		}

		public bool Use_SpecialSkill
		{
			get
			{
				return m_Used_SpecialSkill;
			}
		}

		public void OnUseSpecialSkill()
		{
			m_Used_SpecialSkill = true;
		}

		public bool IsWhoDead
		{
			get
			{
				return m_IsWhoDead;
			}
		}

		public void WhoDead()
		{
			m_IsWhoDead = true;
		}

		void Awake()
		{
			if (s_Instance == null)
			{
				s_Instance = this;
			}
			else
			{
				// A duplicate destroys only this component, not its GameObject.
				Destroy(this);
			}
		}
	}
}
