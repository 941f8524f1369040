/*
 * Runs a unit's passive skill when it triggers. It shows the skill's name and icon on the
 * activator, gathers the affected units, then applies a buff, a recovery or a special-gauge gain.
 * Target units come from UnitDataManager and are narrowed by the skill's terrain and weapon
 * conditions. Start publishes one instance and OnDestroy clears it.
 */
namespace Battle.Script.Skills {
	using SimpleJSON;
	using System.Collections.Generic;
	using UnityEngine;
	using Battle.Script.Units;
	using Battle.Script.Maps;
	using Battle.Script.SkillEffects;
	using Battle.Script.Process;

    public class PassiveSkillManager : MonoBehaviour {
		[SerializeField] private MapDataProvider _Provider;
		[SerializeField] private BattleProsProvider _BattlePros;

		private static PassiveSkillManager s_Instance;
		public static PassiveSkillManager Instance() { return s_Instance; }

		private const byte SKILL_ABLITY = 100;
		/** この値以上の効果が対象の場合、スキルとして判定される。*/

		public Sprite[] PassiveSkillSprite;

		void OnDestroy() { if ( s_Instance == this ) s_Instance = null; }

		/// <summary>
		/// overrideAbility forces which ability branch runs and also bypasses the timing check, so
		/// ALWAYS and NON_ACTIVE skills only get past the check here when an override is given.
		/// </summary>
		public void PassiveActivate( UnitCore my, ushort skill_id, UnitCore target, ABILITY? overrideAbility = null ){
			SkillActivateManager skill_effets = SkillActivateManager.Instance();

			PassiveSkillData aData = GlobalData.GetPassiveSkillData (skill_id);

			if( overrideAbility == null )
			{
				if ( ATTACK_TIMING.NON_ACTIVE == aData.attack_timing || ATTACK_TIMING.ALWAYS == aData.attack_timing )
					return;
			}

			string skill_name = aData.skill_name;
			// The name and icon are shown before the null-target check, so a skill with no target
			// still displays them.
			my.StatusLabel.ShowPassiveSkill (skill_name, GetPassiveSkillIcon(skill_id) );


			//自分自身が対象のスキルの場合
			if (null == target) 
				return;
		
			List<UnitCore> effectTargetList = GetEffectArray (my, aData, target);
            ABILITY ability = (overrideAbility != null) ? overrideAbility.Value : aData.ability;

            if (ABILITY.BUFF == ability || ABILITY.DE_BUFF == ability)
			{
				if ( BUFF_STATUS.RECOVERY == aData.buff_status ){			//回復
					// Recovery passes the whole target list, with buff_currect, to RecoveryAway in
					// one call.
					_BattlePros.Skill.RecoveryAway (effectTargetList, aData.buff_currect );
				}else{
					for (int k = 0; k < effectTargetList.Count; ++k) {
						skill_effets.Effects.ActivateEffect(my, effectTargetList [k], aData );
					}
				}

			}else if ( ABILITY.SPECIAL_VALUE_UP == ability ){

				for ( int i = 0; i < effectTargetList.Count; i++ ){
					// Each target's gauge is raised through the PASSIVE path of
					// ChargeSpecialGauge, which still does nothing for a unit without a special
					// skill.
					ActiveSkillManager.Instance().ChargeSpecialGauge( effectTargetList[i], SKILL_GAUGE_UP_STATE.PASSIVE, aData.ability_value );
				}

			}
		}

		/** パッシブ効果対象者群の立場*/
		public List<UnitCore> GetEffectArray(UnitCore side, PassiveSkillData data, UnitCore targetUnit) {

			return GetEffectArray(side, data, targetUnit, data.target_act);
		}

		/** パッシブ効果対象者群の立場個別指定版 */
		public List<UnitCore> GetEffectArray(UnitCore side, PassiveSkillData data, UnitCore targetUnit, TARGET_ACTIVATION target_act) {
			// Passes false where ActiveSkillManager passes its resuscitation check.
			List<UnitCore> unitList = UnitDataManager.Instance().GetTargetList(side, targetUnit, data.side, target_act , false);

			//条件付且の場合、追加でリストを絞る。
			if ( TERRAIN.NONE != data.target_terrain ) { 
				// The loops run backward so that RemoveAt does not shift items not yet checked.
				for (int i=unitList.Count-1; 0 <=i; i--) {
					if (unitList[i].UnitParameter.Value.fix.terrain != data.target_terrain) unitList.RemoveAt(i);
				}
			}
			//条件付且の場合、追加でリストを絞る。
			if ( WEAPON_KIND.NONE != data.target_weapon ) { 
				for (int i=unitList.Count-1; 0 <=i; i--) {
					bool bRemove = true;
					// A unit stays if its kind matches exactly, or if target_weapon is a group
					// value that covers it. ALL_SKY keeps SENTOKI and BAKUGEKIKI, ALL_LAND keeps
					// SENSYA and TAIKUSENSYA, and ALL_OCEAN keeps SENKAN, KUBO, SENSUIKAN,
					// KUTHIKUKAN and HOKYUKAN.
					if (unitList[i].UnitParameter.Value.fix.kind == data.target_weapon) bRemove = false;
					else
						//空　の場合
					if ( ( WEAPON_KIND.SENTOKI == unitList[i].UnitParameter.Value.fix.kind
					      || WEAPON_KIND.BAKUGEKIKI == unitList[i].UnitParameter.Value.fix.kind)
					      && WEAPON_KIND.ALL_SKY == data.target_weapon ) {
						bRemove=false;
					}
					else if ( ( 
						WEAPON_KIND.SENSYA == unitList[i].UnitParameter.Value.fix.kind
						|| WEAPON_KIND.TAIKUSENSYA == unitList[i].UnitParameter.Value.fix.kind)
						&& WEAPON_KIND.ALL_LAND == data.target_weapon ) {
						bRemove=false;
					}
					else if ( ( 
						WEAPON_KIND.SENKAN == unitList[i].UnitParameter.Value.fix.kind
						|| WEAPON_KIND.KUBO == unitList[i].UnitParameter.Value.fix.kind
						|| WEAPON_KIND.SENSUIKAN == unitList[i].UnitParameter.Value.fix.kind
						|| WEAPON_KIND.KUTHIKUKAN == unitList[i].UnitParameter.Value.fix.kind
						|| WEAPON_KIND.HOKYUKAN == unitList[i].UnitParameter.Value.fix.kind)
						&& WEAPON_KIND.ALL_OCEAN == data.target_weapon ) {
						bRemove=false;
					}
					if (bRemove) unitList.RemoveAt(i);
				}
			}
			return unitList;
		}

		void Start () {
			if ( null == s_Instance ) {
				s_Instance = this;
			} else {
				Destroy(this);
			}
		}

		/// <summary>
		/// Maps a skill id to one of four icon slots in PassiveSkillSprite; ids not listed return
		/// null.
		/// </summary>
		private Sprite GetPassiveSkillIcon( ushort skill_id ){
			switch ( skill_id ){
				case 1:				
				case 6: 				
				case 7: 				
				case 8: 				
				case 9: 				
				case 10: 				
				case 11: 				
				case 12: 				
				case 13: 				
				case 14: 				
				case 15: 				
				case 16: 		
					
				case 19: 				
				case 20: 				
				case 21: 				
				case 22: 				
				case 23: 				
				case 24: 				
				case 25: 		
					
				case 27: 
					return PassiveSkillSprite[0];
				case 18: 
				case 26: 
					return PassiveSkillSprite[1];
				case 2: 
				case 17: 
				case 28: 
					return PassiveSkillSprite[2];
				case 3:
				case 4:
				case 5:
					return PassiveSkillSprite[3];
			}
			return null;
		}
	}
}
