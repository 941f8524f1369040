/*
 * Stages skills in battle as coroutines: the caster's magic animation, sounds, per-target effects,
 * buff and debuff balls that fly to targets, and a full-screen special-skill cut-in.
 * SpecialSkillPreFlow plays the cut-in on separate cameras, then hides the menu and every unit
 * that is neither the caster nor a target. SpecialSkillEndFlow shows them again. Both calls share
 * m_skillTarget, m_AllyList and m_EnemList, which are filled only by the hiding call, so an end
 * flow must follow a pre flow. RecoveryAway heals HP directly, and ProbabilityCalc rolls a
 * percentage-style check.
 */
namespace Battle.Script.Process {
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;
	using Battle.Script.Maps;
	using Battle.Script.Anims;
	using Battle.Script.Units;
	using Battle.Script.Skills;
	using Battle.Script.Effects;
	using Battle.Script.UIs;
	using Battle.Script.Cameras;
	using Battle.Script.UIs.Numbers;
	using Battle.Script.UIs.SkillBuffInfo;
	
	public class ProsSkill : MonoBehaviour {
		#region Menu
		[SerializeField]
		private GameObject _MenuObjects;
		#endregion
		#region Map
		[SerializeField]
		private MapDataProvider _MapProvider;
		#endregion
		/// <summary>
		/// Captured by SpecialSkillNotCharaActive when it hides units, and reused unchanged when it
		/// shows them again. They stay null until a pre flow has run.
		/// </summary>
		private List<UnitCore> m_skillTarget;
		private List<UnitCore> m_AllyList;
		private List<UnitCore> m_EnemList;
		
		/// <summary>
		/// buff_currect is a percentage of each target's MaxHp. For example, 30 with MaxHp 500
		/// gives rate 0.3 and 150 HP, which is healed and shown as a heal number at the target. The
		/// float is cast to ushort, so any fraction is dropped.
		/// </summary>
		public void RecoveryAway(List<UnitCore> targetList, float buff_currect){
			for(int i = 0;i < targetList.Count;i++){
				float rate = 0.01f * buff_currect;
				float tmpHp = rate * targetList[i].MaxHp;
				targetList[i].Recovery((ushort)tmpHp);
				StartCoroutine(NumberSpineManager.Instance().CreatePop(NumberSpineManager.TYPE.HEAL, targetList[i].Pos.Value, (ushort)(tmpHp)));
			}
		}
		
		/// <summary>
		/// num is compared against a roll from RandManager.RandVal(100), so a larger num passes
		/// more often.
		/// </summary>
		public bool ProbabilityCalc(byte num){
			return num > RandManager.RandVal(100) ? true : false;
		}
		
		/// <summary>
		/// Starts the caster's MAGIC animation, then chooses sounds and effects from status_sys and
		/// buff_status. RECOVERY, SHIELD and CANNOT_BE_DEBUFFED buffs place a fixed effect on each
		/// target, while other buffs and all debuffs go through BuffEffectMotion. The coroutine
		/// ends by waiting on POSTUREATK.
		/// </summary>
		public IEnumerator SkillEffectFlow(UnitCore unit, List<UnitCore> targetList, ActiveSkillDataCore core){
			var effect = EffectManager.Instance();
			MOTION_STATE myAnim = MOTION_STATE.MAGIC;
			
			yield return unit.Anim.ChangeAnim(myAnim);
			if(core.status_sys == STATUS_SYS.BUFF){
				if(core.buff_status == BUFF_STATUS.RECOVERY){
					AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.HEAL);
					for(int i = 0;i < targetList.Count;i++){
						effect.SetEffect(EFFECT_TYPE.UNIT_RECOVERY, targetList[i].Pos.Value, string.Empty);
					}
					yield return unit.Anim.ChangeAnimWaitOn(myAnim);
				}else if(core.buff_status == BUFF_STATUS.SHIELD){
					for(int i = 0;i < targetList.Count;i++){
						effect.SetEffect(EFFECT_TYPE.BARRIER_START, targetList[i].Pos.Value, string.Empty);
					}
					yield return unit.Anim.ChangeAnimWaitOn(myAnim);
				}else if(core.buff_status == BUFF_STATUS.CANNOT_BE_DEBUFFED){
					for(int i = 0;i < targetList.Count;i++){
						effect.SetEffect(EFFECT_TYPE.BARRIERDEB_START, targetList[i].Pos.Value, string.Empty);
					}
					yield return unit.Anim.ChangeAnimWaitOn(myAnim);
				}else{
					AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.BUFF);
					yield return unit.Anim.ChangeAnimWaitOn(myAnim);
					yield return BuffEffectMotion(unit, targetList, core);
				}
			}else{
				// Non-buff skills also wait for the magic animation here, before the debuff,
				// resuscitation or abnormal effects below play.
				yield return unit.Anim.ChangeAnimWaitOn(myAnim);
			}
			
			// status_sys holds a single value, so at most one of the BUFF, DEBUFF, RESUSCITATION
			// and ABNORMAL branches runs for a given core.
			if(core.status_sys == STATUS_SYS.DEBUFF){
				AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.DEBUFF);
				yield return BuffEffectMotion(unit, targetList, core);
			}
			if(core.status_sys == STATUS_SYS.RESUSCITATION){
				AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.RESOLUSSON);
				for(int i = 0;i < targetList.Count;i++){
					effect.SetEffect(EFFECT_TYPE.RESUSCITATION, targetList[i].Pos.Value, string.Empty);
				}
				yield return new WaitForSeconds(2.0f);
			}
			if(core.status_sys == STATUS_SYS.ABNORMAL){
				// An ABNORMAL core whose buff_status is RECOVERY shows the heal effect instead of
				// the abnormal-state effect.
				if(core.buff_status == BUFF_STATUS.RECOVERY){
					AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.HEAL);
					for(int i = 0;i < targetList.Count;i++){
						effect.SetEffect(EFFECT_TYPE.UNIT_RECOVERY, targetList[i].Pos.Value, string.Empty);
					}
				}else{
					AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.ABNORMAL);
					for(int i = 0;i < targetList.Count;i++){
						effect.SetAbnormalEffect(core.abnormal_state, targetList[i].Pos.Value);
					}
				}
				yield return new WaitForSeconds(2.0f);
			}
			yield return unit.Anim.ChangeAnimWait(MOTION_STATE.POSTUREATK);
			
		}
		
		/// <summary>
		/// Plays the special voice, waits for the 2D cut-in, then switches to the special camera.
		/// It spawns a copy of the caster's SD model together with a background and a pre-effect,
		/// all on the SpecialPerform layer, and hides the units and the map. After the white-out
		/// and 0.4 s it restores the cameras and destroys everything it spawned.
		/// </summary>
		public IEnumerator SpecialSkillPreFlow(UnitCore ally, UnitCore target, ActiveSkillData skill){
			var data = GlobalData.GetUserData();
			
			int voice_type = (int)AudioManager.VOICE_TYPE.SPECIAL;
			AudioMain.PlayVoice((AudioManager.VOICE_TYPE)voice_type, ally.UnitParameter.Value.fix.card_id);
			
			var spinMng = SpineAnimManager.Instance();
			yield return spinMng.SpecialSkillAnimEndWait(
				ally.UnitParameter.Value.fix.card_id, 
				ally.UnitParameter.Value.fix.rare,
				ally.UnitParameter.Value.fix.equip_pcostume_id,
				skill,
				ally.Side
			);
			
			BattleCamera.Instance().IsActive3DCamera(false);
			BattleCamera.Instance().IsActive2DCamera(false);
			BattleCamera.Instance().IsActiveSpecialCamera(true);
			yield return null;
			{
				var player = (GameObject)Instantiate(ally.Model.SDModel);
				player.SetLayerRecursively("SpecialPerform");
				player.transform.position = Vector3.zero;
				player.transform.rotation = Quaternion.Euler(Utility.GetRot(SIDE.ALLY));
				var anim = player.GetComponent<UnitAnimation>();
				anim.Initialize(player, 1);
				// The units and the map stay hidden for the whole cut-in and are restored only
				// after this block ends.
				UnitDataManager.Instance().UnitDisplayPros(false);
				_MapProvider.PhaseMapClose();
				
				var bg = EffectManager.Instance().GetSpecial_p_Bg(GetSpecialBgNo(skill));
				bg.SetLayerRecursively("SpecialPerform");
				var atkEfct = EffectManager.Instance().GetSpecialPreEffect(ally.UnitParameter.Value.fix.attackEffect);
				atkEfct.SetLayerRecursively("SpecialPerform");
				
				StartCoroutine(anim.ChangeAnim(MOTION_STATE.POSTURE_SPECIAL));
				
				BattleCamera.Instance().SpecialCameraTrg((int)ally.UnitParameter.Value.fix.attackEffect);
				yield return BattleCamera.Instance().WhiteOutWait();
					var obj = (GameObject)Instantiate(BattleCamera.Instance().WhiteOut);
					obj.SetLayerRecursively("SpecialPerform");
					yield return new WaitForSeconds(0.4f);
					
					BattleCamera.Instance().IsActive3DCamera(true);
					BattleCamera.Instance().IsActive2DCamera(true);
					BattleCamera.Instance().IsActiveSpecialCamera(false);
					
					Destroy(bg);
					Destroy(atkEfct);
					Destroy(player);
					Destroy(obj);
				// Unity finishes a Destroy at the end of the frame, so waiting one frame here lets
				// the spawned objects go away before the units are shown again.
				yield return null;
				player = obj = null;
				atkEfct = bg = null;
			}
			
			UnitDataManager.Instance().UnitDisplayPros(true);
			_MapProvider.PhaseMapOpen();
			// Passing false hides the menu and the non-target units, and this is also the call
			// that captures the target and side lists for the later show.
			SpecialSkillNotCharaActive(ally, target, skill, false);
		}
		
		public void SpecialSkillEndFlow(UnitCore ally, UnitCore target, ActiveSkillData skill){
			SpecialSkillNotCharaActive(ally, target, skill, true);
		}
		
		/// <summary>
		/// With Is true this shows the menu and units, and with false it hides them. In both side
		/// lists it skips the caster by MyNumber and toggles only units whose MyNumber is absent
		/// from m_skillTarget. The caster and the targets therefore stay visible throughout.
		/// </summary>
		private void SpecialSkillNotCharaActive(UnitCore ally, UnitCore target, ActiveSkillData skill, bool Is){
			_MenuObjects.SetActive(Is);
			if(!Is){
				m_skillTarget = UnitDataManager.Instance().GetSkillTargetArray(ally, target, skill.datacoreAry);
				m_AllyList = UnitDataManager.Instance().CatchSideUnitList(ally.Side, false);
				m_EnemList = UnitDataManager.Instance().CatchSideUnitList(ally.Side, true);
			}
			
			for(int i = 0;i < m_AllyList.Count;i++){
				if(ally.MyNumber == m_AllyList[i].MyNumber){
					continue;
				}
				bool targetFlg = false;
				for(int s = 0;s < m_skillTarget.Count;s++){
					if(m_AllyList[i].MyNumber == m_skillTarget[s].MyNumber){
						targetFlg = true;
						break;
					}
				}
				if(!targetFlg){
					m_AllyList[i].IsDisplay(Is);
				}
			}
			for(int i = 0;i < m_EnemList.Count;i++){
				if(ally.MyNumber == m_EnemList[i].MyNumber){
					continue;
				}
				bool targetFlg = false;
				for(int s = 0;s < m_skillTarget.Count;s++){
					if(m_EnemList[i].MyNumber == m_skillTarget[s].MyNumber){
						targetFlg = true;
						break;
					}
				}
				if(!targetFlg){
					m_EnemList[i].IsDisplay(Is);
				}
			}
		}
		
		/// <summary>
		/// Chooses the background index from the first data core only. ATTACK gives 1. For STATUS,
		/// BUFF gives 3, RECOVERY gives 4, DEBUFF gives 2, ABNORMAL gives 3 and RESUSCITATION gives
		/// 4. BUFF is tested first, so a BUFF core with RECOVERY gets 3. Any other case, including
		/// a null skill or a null array, gives 1.
		/// </summary>
		private int GetSpecialBgNo(ActiveSkillData skill){
			if(skill != null && skill.datacoreAry != null){
				switch(skill.datacoreAry[0].active_type){
				case ACTIVE_TYPE.ATTACK:
					return 1;
				case ACTIVE_TYPE.STATUS:
					if(skill.datacoreAry[0].status_sys == STATUS_SYS.BUFF){
						return 3;
					}else if(skill.datacoreAry[0].buff_status == BUFF_STATUS.RECOVERY){
						return 4;
					}else if(skill.datacoreAry[0].status_sys == STATUS_SYS.DEBUFF){
						return 2;
					}else if(skill.datacoreAry[0].status_sys == STATUS_SYS.ABNORMAL){
						return 3;
					}else if(skill.datacoreAry[0].status_sys == STATUS_SYS.RESUSCITATION){
						return 4;
					}
					break;
				}
			}
			return 1;
		}
		
		/// <summary>
		/// Flashes a BUFF or DEBUFF effect at the caster and prepares one ball per target. The
		/// balls rise from the caster; after the MAGIC animation and 0.5 s, each ballList[i] flies
		/// to targets[i]. The final 1.5 s wait covers the flights, but this coroutine does not
		/// track their completion.
		/// </summary>
		public IEnumerator BuffEffectMotion(UnitCore self, List<UnitCore> targets, ActiveSkillDataCore core){
			if(core.status_sys == STATUS_SYS.BUFF){
				EffectManager.Instance().SetEffect(EFFECT_TYPE.BUFF, self.Pos.Value, string.Empty);
			}else if(core.status_sys == STATUS_SYS.DEBUFF){
				EffectManager.Instance().SetEffect(EFFECT_TYPE.DEBUFF, self.Pos.Value, string.Empty);
			}
			
			List<GameObject> ballList = new List<GameObject>();
			GameObject effect = null;
			
			for(int i = 0;i < targets.Count;i++){
				if(core.status_sys == STATUS_SYS.BUFF){
					effect = EffectManager.Instance().GetEffect(EFFECT_TYPE.BUFF_BALL);
				}else if(core.status_sys == STATUS_SYS.DEBUFF){
					effect = EffectManager.Instance().GetEffect(EFFECT_TYPE.DEBUFF_BALL);
				}
				// Balls are created inactive and then activated together in the next loop, so they
				// all start rising at the same time.
				effect.SetActive(false);
				ballList.Add(effect);
			}
			
			for(int i = 0;i < ballList.Count;i++){
				ballList[i].SetActive(true);
				StartCoroutine(EffectManager.Instance().RaiseEffect(ballList[i], self.Pos.Value, string.Empty));
			}
			
			yield return self.Anim.ChangeAnimWait(MOTION_STATE.MAGIC);
			yield return new WaitForSeconds(0.5f);
			
			for(int i = 0;i < ballList.Count;i++){
				StartCoroutine(BuffBallMotion(ballList[i], targets[i], core));
			}
			yield return new WaitForSeconds(1.5f);
		}
		
		/// <summary>
		/// Moves the ball in 10 equal steps, one per frame, whatever the frame rate. For example, a
		/// distance of 5 gives a speed of 0.5 per frame, and the ball arrives after 10 frames. The
		/// direction and distance are computed once, so a target that moves meanwhile is not
		/// followed.
		/// </summary>
		private IEnumerator BuffBallMotion(GameObject ball, UnitCore target, ActiveSkillDataCore core){
			float dist = (target.Pos.Value - ball.transform.position).magnitude;
			const int TIME = 10;
			float speed = dist / TIME;
			Vector3 vec = (target.Pos.Value - ball.transform.position).normalized;
			
			int counter = TIME;
			while(counter != 0){
				ball.transform.position = ball.transform.position + (vec * speed);
				counter--;
				yield return null;
			}
			
			// A receive effect is placed only for ATK, DEF and SPEED, while the info pop at the
			// end runs for every core.
			const string layer = "BuffDebuff";
			if(core.status_sys == STATUS_SYS.BUFF){
				if(core.buff_status == BUFF_STATUS.ATK){
					EffectManager.Instance().SetEffect(EFFECT_TYPE.ATK_BUFF_RECEIVE, target.Pos.Value, layer);
				}else if(core.buff_status == BUFF_STATUS.DEF){
					EffectManager.Instance().SetEffect(EFFECT_TYPE.DEF_BUFF_RECEIVE, target.Pos.Value, layer);
				}else if(core.buff_status == BUFF_STATUS.SPEED){
					EffectManager.Instance().SetEffect(EFFECT_TYPE.SPD_BUFF_RECEIVE, target.Pos.Value, layer);
				}
			}else if(core.status_sys == STATUS_SYS.DEBUFF){
				if(core.buff_status == BUFF_STATUS.ATK){
					EffectManager.Instance().SetEffect(EFFECT_TYPE.ATK_DEBUFF_REVEIVE, target.Pos.Value, layer);
				}else if(core.buff_status == BUFF_STATUS.DEF){
					EffectManager.Instance().SetEffect(EFFECT_TYPE.DEF_DEBUFF_REVEIVE, target.Pos.Value, layer);
				}else if(core.buff_status == BUFF_STATUS.SPEED){
					EffectManager.Instance().SetEffect(EFFECT_TYPE.SPD_DEBUFF_REVEIVE, target.Pos.Value, layer);
				}
			}
			
			StartCoroutine(BattleSkillBuffInfoManager.Instance().CreatePop(core, target.Side, target.Pos.Value));
		}
	}
}
