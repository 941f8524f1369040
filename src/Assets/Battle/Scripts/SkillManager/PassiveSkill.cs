/*
 * Holds a unit number and the PassiveSkillData set by Init. Only the data is exposed, through
 * Data.
 */
using SimpleJSON;
using UnityEngine;
using Battle.Script.Process;
using Battle.Script.Units;
namespace Battle.Script.Skills {
	public class PassiveSkill {

		private int m_MyNumber;
		private PassiveSkillData m_Data;

		public PassiveSkillData Data { get { return m_Data; } }

		public void Init(int myNumber, PassiveSkillData data) {
			m_MyNumber = myNumber;
			m_Data = data;
		}
	}
}
