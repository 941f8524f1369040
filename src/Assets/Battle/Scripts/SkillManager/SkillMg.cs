/*
 * Picks an auto-acting unit's command in a fixed order: berserk forces a normal attack, then a
 * full special gauge gives the special skill, then a finished charge gives the skill, else a
 * normal attack; target is not read.
 */
namespace Battle.Script.Skills {
	using Battle.Script.Units;

	/// <summary>
	/// オートで行動するユニットのコマンド選択
	/// </summary>
	public class SkillMg {
		/** コマンド (ActiveUnitModel.SelectCmd の値) */
		public enum SKILL_INDEX {
			ATTACK = 1,		// 通常攻撃
			SKILL_1 = 2,	// スキル
			SKILL__SP = 4,	// 必殺技
		}

		/** 使えるコマンドのうち一番強いものを返す。ボタンが使えるかどうかの判定 (ActiveUnitPresenter) と同じ条件 */
		public static SKILL_INDEX GetCommand(UnitCore unit, UnitCore target) {
			UnitParameter para = unit.UnitParameter.Value;

			// 暴走中は通常攻撃のみ
			if ( SkillActivateManager.Instance().CheckAbnormalState(unit, ABNORMAL_STATE.BESERK) )
				return SKILL_INDEX.ATTACK;

			// 必殺ゲージが溜まっていれば必殺技
			if ( 0 != para.fluct.skill_id_sp && 100 == unit.SpecialChargeValue.Value )
				return SKILL_INDEX.SKILL__SP;

			// チャージが終わっていればスキル
			if ( 0 != para.fluct.skill_id0 && 0 == unit.ActiveChargeTurn )
				return SKILL_INDEX.SKILL_1;

			// Also reached when the unit has neither skill, since an id of 0 means none.
			return SKILL_INDEX.ATTACK;
		}
	}
}
