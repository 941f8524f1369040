/*
 * Exposes the battle's single OpenEffects store through pass-through methods that query and remove
 * buffs, debuffs and abnormal states for each unit. Effects is created in Start, and only for the
 * instance that becomes s_Instance. A duplicate component is destroyed without ever getting one,
 * and callers must wait until Start has run.
 */
namespace Battle.Script.Skills {
	using UnityEngine;
	using Battle.Script.SkillEffects;
	using Battle.Script.Units;

	public class SkillActivateManager : MonoBehaviour {

        public OpenEffects Effects { get; private set; }

        private static SkillActivateManager s_Instance;
		public static SkillActivateManager Instance() { return s_Instance; }

		/// <summary>
		/// Passive effects are always cleared; active ones are cleared only when passiveOnly is
		/// false.
		/// </summary>
		public void ClearBuffs(bool passiveOnly) {
            Effects.PassiveClear();
            if (!passiveOnly) Effects.ActiveClear();
        }

        public bool CheckAbnormal ( UnitCore receiver )
        {
            // IsAbnormal without a state asks about any abnormal state, while CheckAbnormalState
            // asks about one state.
            return Effects.IsAbnormal(receiver);
        }

        public bool CheckAbnormalState(UnitCore receiver, ABNORMAL_STATE state)
        {
            return Effects.IsAbnormal(receiver, state);
        }

        public int CatchAbnormalCorrect(UnitCore receiver, ABNORMAL_STATE state)
        {
            return Effects.GetTotalCurrent(receiver, state);
        }

		public int CatchAbnormalTurn(UnitCore receiver, ABNORMAL_STATE state)
		{
            return Effects.GetTurn(receiver, state);
        }

        /// <summary>
        /// 状態異常を発生させた元
        /// </summary>
		public UnitCore CatchAbnormalActivateNumber(UnitCore receiver, ABNORMAL_STATE state)
		{
            return Effects.GetActivator(receiver, state);
        }

        /// <summary>
        /// 効果毎にターンを減算
        /// </summary>
        public void TurnUpdate(UnitCore receiver)
        {
            Effects.TurnUpdate(receiver);
        }

        /// <summary>
        /// 実行中の効果から、増減値を合算して返す
        /// </summary>
        public float GetTotalCurrent(UnitCore receiver, BUFF_STATUS status)
        {
            // Sums by buff status; the overload below sums by ability instead.
            return Effects.GetTotalCurrent(receiver, status);
        }

        /// <summary>
        /// 実行中の効果から、増減値を合算して返す
        /// </summary>
        public float GetTotalCurrent(UnitCore receiver, ABILITY ability)
        {
            return Effects.GetTotalCurrent(receiver, ability);
        }

        /// <summary>
        /// シールド効果を保持しているか
        /// </summary>
        public bool IsShielded(UnitCore receiver)
        {
            return Effects.IsShielded(receiver);
        }

        /// <summary>
        /// Sums ability values through GetTotalValue with its last argument false.
        /// ActiveSkillManager uses the result to shorten or lengthen the active charge turn.
        /// </summary>
        public int GetBuffAbilityValue(UnitCore receiver, ABILITY ability)
        {
            return Effects.GetTotalValue(receiver, ability, false);
        }

        /// <summary>
        /// 指定された能力の効果が一つでもあるか調べる
        /// </summary>
        public bool IsAbilityTriggered(UnitCore receiver, ABILITY ability)
        {
            return Effects.IsAbilityTriggered(receiver, ability);
        }

        /// <summary>
        /// 指定された能力をもつパッシブスキルの、スキルIDを返す。
        /// </summary>
        public ushort GetBuffSkillId(UnitCore receiver, ABILITY ability)
        {
            return Effects.GetSkillId(receiver, ability);
        }

        public void DeadProcess(UnitCore deadUnitCore)
        {
            // Calls PassiveEnable with false for the dead unit's passive effects.
            Effects.PassiveEnable(deadUnitCore, false);
        }

        public void UsedMuteki(UnitCore receiver)
        {
            // Removes the receiver's active effects of BUFF_STATUS.SHIELD.
            Effects.ActiveRemove(receiver, BUFF_STATUS.SHIELD);
        }

		void Start () {
			if ( null == s_Instance ) {
                // Effects takes this component as its owner, so it exists only on the surviving
                // instance.
                Effects = new OpenEffects(this);
                s_Instance = this;
			} else {
				Destroy(this);
			}
		}

		void OnDestroy() { if (s_Instance == this) s_Instance = null; }
	}
}
