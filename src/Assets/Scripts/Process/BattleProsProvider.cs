/*
 * Holds Inspector-assigned references to the attack, skill and skill-attack process components and
 * exposes each one through a read-only property.
 */
using UnityEngine;
using Battle.Script.Process;

namespace Battle.Script.Process
{
	/// <summary>
	/// バトルproccess管理.
	/// </summary>
	public class BattleProsProvider : MonoBehaviour
	{
		[SerializeField]
		private ProsAttack _Attack;

		[SerializeField]
		private ProsSkill _Skill;

		[SerializeField]
		private ProsSkillAtk _SkillAttack;

		public ProsAttack Attack
		{
			get { return _Attack; }
		}

		public ProsSkill Skill
		{
			get { return _Skill; }
		}

		public ProsSkillAtk SkillAttack
		{
			get { return _SkillAttack; }
		}

	}
}
