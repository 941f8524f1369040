/*
 * Decides whether an active skill can fire and on whom, applies the status part of one skill
 * effect, and tracks charge turns and the special gauge. Skill definitions come from GlobalData by
 * id, and every targeting decision looks only at the first effect in datacoreAry. Start publishes
 * the single live instance, so Instance() returns null until Start has run. m_DmgGaugeUpperList is
 * shared between ChargeSpecialGauge and InitDmgGaugeUpperList.
 */
namespace Battle.Script.Skills {
	using System.Collections.Generic;
	using UnityEngine;
	using Battle.Script.Units;
	using System;
	using SimpleJSON;
	using Battle.Script.Process;

	public class ActiveSkillManager : MonoBehaviour {
		[SerializeField] private BattleProsProvider _BattlePros;

		private static ActiveSkillManager s_Instance;
		public static ActiveSkillManager Instance() { return s_Instance; }

		/// <summary>
		/// Unit numbers that have already gained gauge from damage since the last
		/// InitDmgGaugeUpperList call.
		/// </summary>
		private readonly List<int> m_DmgGaugeUpperList = new List<int>();

		public void InitDmgGaugeUpperList()
		{
			m_DmgGaugeUpperList.Clear();
		}

		void OnDestroy() { if ( s_Instance == this ) s_Instance = null; }

		/** スキルの発動可否判定 */
		public bool IsActivate(ushort skill_id, UnitCore core) {
			// Skill id 0 means no skill, and an id for which GlobalData returns no data also
			// reports false.
			if ( 0 == skill_id )
				return false;

			ActiveSkillData aSkillData = GlobalData.GetSkillData( skill_id );

			if ( null == aSkillData )
				return false;

			//発動に必要なものは対象となる相手の有無で決める
			//
			if ( ACTIVE_TYPE.ATTACK == aSkillData.datacoreAry[0].active_type ) {
				// An attack skill can fire whenever the selection list for its first effect's side
				// and target activation is non-empty.
				List<UnitCore> list = UnitDataManager.Instance().GetSelectList(core, aSkillData.datacoreAry[0].side, aSkillData.datacoreAry[0].target_act, STATUS_SYS.RESUSCITATION == aSkillData.datacoreAry[0].status_sys ) ;
				return 0 < list.Count;
			} else {

				//仲間がいなければスキル発動できないようにする
				if ( STATUS_SYS.RESUSCITATION == aSkillData.datacoreAry[0].status_sys || 1 < aSkillData.datacoreAry.Length && STATUS_SYS.RESUSCITATION == aSkillData.datacoreAry[1].status_sys )
					return UnitDataManager.Instance().IsDeadAlly( core.Side );

				//回復バフで自分自身のHPが減っていたら有効。
				if ( STATUS_SYS.BUFF == aSkillData.datacoreAry[0].status_sys && BUFF_STATUS.RECOVERY == aSkillData.datacoreAry[0].buff_status) {
					// This point is reached only when neither of the first two effects is a
					// resuscitation; that case depends on IsDeadAlly for the caster's side
					// instead. A recovery buff is usable only if some candidate has HpRatio
					// strictly between 0 and 1, so 0.4 counts while 1.0 and 0.0 do not.
					List<UnitCore> list = UnitDataManager.Instance().GetSelectList( core, aSkillData.datacoreAry[0].side, aSkillData.datacoreAry[0].target_act, STATUS_SYS.RESUSCITATION == aSkillData.datacoreAry[0].status_sys );
					if (null != list && 0 < list.Count) { 
						for (int i=0;i<list.Count;i++) {
							if (1.0f > list[i].HpRatio.Value && 0.0f < list[i].HpRatio.Value) return true;
						}
					}

					return false;
				}

				if (STATUS_SYS.ABNORMAL == aSkillData.datacoreAry[0].status_sys && BUFF_STATUS.RECOVERY == aSkillData.datacoreAry[0].buff_status) {
					// An abnormal-state cure is usable only when CheckAbnormal reports at least
					// one affected candidate. Unlike the other branches, this list comes from
					// GetTargetList.
					List<UnitCore> list = UnitDataManager.Instance().GetTargetList( core, null,  aSkillData.datacoreAry[0].side, aSkillData.datacoreAry[0].target_act, STATUS_SYS.RESUSCITATION == aSkillData.datacoreAry[0].status_sys );
					if (null != list && 0 < list.Count) { 
						for (int i=0;i<list.Count;i++) {
							if ( SkillActivateManager.Instance().CheckAbnormal(list[i]) ) return true;
						}
					}

					return false;
				}
			
			
			}

			return true;
		}

		public UnitCore GetNeedTargetUnit(ushort skill_id, UnitCore core){
			ActiveSkillData aSkillData = GlobalData.GetSkillData( skill_id );
			//回復バフで自分自身のHPが減っていたら有効。
			List<UnitCore> list = UnitDataManager.Instance().GetTargetList( core, null, aSkillData.datacoreAry [0].side, aSkillData.datacoreAry [0].target_act, STATUS_SYS.RESUSCITATION == aSkillData.datacoreAry [0].status_sys);

			// For an abnormal cure or a recovery buff, the first matching unit in list order wins.
			// If none matches, control falls through to the random pick below.
			if (STATUS_SYS.ABNORMAL == aSkillData.datacoreAry [0].status_sys && BUFF_STATUS.RECOVERY == aSkillData.datacoreAry [0].buff_status) {
				if (null != list && 0 < list.Count) { 
					for (int i=0;i<list.Count;i++) {
						if ( SkillActivateManager.Instance().CheckAbnormal(list[i]) ) return list[i];
					}
				}
			}else if (STATUS_SYS.BUFF == aSkillData.datacoreAry [0].status_sys && BUFF_STATUS.RECOVERY == aSkillData.datacoreAry [0].buff_status) {
				if (null != list && 0 < list.Count) { 
					for (int i=0;i<list.Count;i++) {
						if (1.0f > list[i].HpRatio.Value && 0.0f < list[i].HpRatio.Value) return list[i];
					}
				}
			}else if (STATUS_SYS.RESUSCITATION == aSkillData.datacoreAry [0].status_sys) {
				// Resurrection takes the first unit of the caster side's fallen list and skips the
				// random pick.
				return UnitDataManager.Instance ().GetFallOutUnitList ( core.Side )[0];
			}

			if (0 < list.Count) { 
				// Every other case picks a random index into the list, and an empty list yields
				// null.
				int val = RandManager.RandVal(0, list.Count - 1);
				return list [val];
			}
			return null;
		}

		public SIDE SkillTargetSide(ushort skill_id, UnitCore core){
			ActiveSkillData aSkillData = GlobalData.GetSkillData( skill_id );
			return aSkillData.datacoreAry [0].side;
		}

		public UnitCore SkillAttackRandomTarget(ushort skill_id, UnitCore core){

			ActiveSkillData aSkillData = GlobalData.GetSkillData( skill_id );
			List<UnitCore> selectList = UnitDataManager.Instance ().GetSelectList ( core, aSkillData.datacoreAry [0].side, aSkillData.datacoreAry [0].target_act, STATUS_SYS.RESUSCITATION == aSkillData.datacoreAry [0].status_sys );

			int val = RandManager.RandVal(0, selectList.Count - 1);
			return selectList[val];
		}


		/// <summary>
		/// Applies the non-damage part of one effect core to every target. buff_up_corrent is added
		/// to the recovery amount; otherwise it is passed on to ActivateEffect.
		/// </summary>
		public  void ActivateStatusProcess(UnitCore self, ActiveSkillData skill, ActiveSkillDataCore core, List<UnitCore> targetList, byte buff_up_corrent){
			SkillActivateManager skill_effets = SkillActivateManager.Instance();
			if (STATUS_SYS.BUFF == core.status_sys || STATUS_SYS.DEBUFF == core.status_sys) {
				if (BUFF_STATUS.RECOVERY == core.buff_status) {			//回復
					_BattlePros.Skill.RecoveryAway( targetList, core.buff_currect + buff_up_corrent );
				}else{
					for (int k = 0; k < targetList.Count; ++k) {

						skill_effets.Effects.ActivateEffect(self, targetList[k], skill, core, buff_up_corrent);
					}

				}
			} else if (STATUS_SYS.RESUSCITATION == core.status_sys) {		//リザレクション

				for (int k = 0; k < targetList.Count; ++k) 
				{
					//リザレクション復活
					UnitDataManager.Instance ().RegistSoltieUnit ( targetList [k] );
					targetList [k].Resurrection ();

					//起き上がり演出
					StartCoroutine(targetList[k].Anim.ChangeAnim(MOTION_STATE.POSTUREATK, false));
				}

				//バフの解除
				SkillActivateManager.Instance().Effects.PassiveEffectRefresh();

			}else if(STATUS_SYS.ABNORMAL == core.status_sys){		//状態異常
				if (BUFF_STATUS.RECOVERY == core.buff_status) {
					for (int k = 0; k < targetList.Count; ++k) {
						skill_effets.Effects.ActiveRemoveDebuffsAndAbnormal(targetList[k]);
					}
				}else { 
					for (int k = 0; k < targetList.Count; ++k) {
						// Units already in any abnormal state are skipped, so a new abnormal
						// effect never stacks on an existing one.
						if ( !skill_effets.Effects.IsAbnormal(targetList[k]) ) 
							skill_effets.Effects.ActivateEffect(self, targetList[k], skill, core, buff_up_corrent);
					}
				}
			}
		}




		//戦闘開始時にターン計算をする

		/** アクティブスキルのクールタイムのセット（セットするだけで、減らすところは別でやっている） */
		public void ActiveSkillTurnSet(UnitCore core) {
			UnitParameter para = core.UnitParameter.Value;


			// The starting charge is the charge_turn of the unit's skill_id0, minus
			// ACTIVE_TURN_DOWN net of ACTIVE_TURN_UP, floored at 0. For example, 5 turns with down
			// 2 and up 0 gives 3, and down 7 gives 0.
			byte set_turn = GlobalData.GetSkillData(para.fluct.skill_id0).charge_turn;
			int corret = SkillActivateManager.Instance().GetBuffAbilityValue(core, ABILITY.ACTIVE_TURN_DOWN) - SkillActivateManager.Instance().GetBuffAbilityValue(core, ABILITY.ACTIVE_TURN_UP);
			core.ActiveChargeTurn = (byte)Math.Max(0, set_turn - corret);
		}


		public void ChargeTurnUpdate(UnitCore core)
		{
			if ( 0 < core.ActiveChargeTurn )
			{
				core.ActiveChargeTurn--;
			}

		}

		/// <summary>
		/// SP（スキルゲージ）を増やす
		/// </summary>

		public void ChargeSpecialGauge(UnitCore core, SKILL_GAUGE_UP_STATE state, int value = 0)
		{
			UnitParameter para = core.UnitParameter.Value;
			if ( 0 == para.fluct.skill_id_sp )
				return;

			//チュートリアルではスキルゲージを満タンにしておく
			if (0 != GlobalData.GetUserData ().tutorial_step) {
				
				// While tutorial_step is nonzero, every call passes 100, whatever the state.
				core.SetSkillSPGauge( 100 );

			}else if ( SKILL_GAUGE_UP_STATE.TURN_START == state ){
				
				//各部隊ターン開始時
				core.SetSkillSPGauge( 15 );

			}else if ( SKILL_GAUGE_UP_STATE.DAMAGE == state ){
				
				//ダメージを受けたフレーム
				if (!m_DmgGaugeUpperList.Contains(core.MyNumber))
				{
					// A unit gains from damage at most once per unit number, until
					// InitDmgGaugeUpperList clears the list.
					core.SetSkillSPGauge( 10 );
					m_DmgGaugeUpperList.Add(core.MyNumber);
				}
			}else if ( SKILL_GAUGE_UP_STATE.PASSIVE == state ){
				
				//パッシブスキルによる加算
				core.SetSkillSPGauge( value );
			} 

		}

		void Start () {
			if ( null == s_Instance ) {
				s_Instance = this;
			} else {
				Destroy(this);
			}
		}
	}
}
