/*
 * Runs unit battle sequences as coroutines: the death sequence, dashes to an opponent's front hex
 * or to the special position, the return after an attack, and the revival of fallen allies. Each
 * sequence drives the unit's animation, movement effect and position, using coordinates from the
 * map provider. The two dash methods share a per-frame step that shrinks each frame, and the final
 * step snaps onto the target. One instance is exposed through Instance().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Battle.Script.Skills;
using Battle.Script.Effects;
using Battle.Script.Cameras;
using Battle.Script.Maps;
using Battle.Script.ScriptableObjects;
using Battle.Script.UIs.ActiveLanes;
using Battle.Script.GameManager;

namespace Battle.Script.Units
{
	/// <summary>
	/// Facade
	/// Unitの処理まとめ
	/// </summary>
	public class UnitProcessFacade : MonoBehaviour
	{
		[SerializeField] MapDataProvider				_MapProvider 		= null;
		[SerializeField] Scriptable_Unit				_Scriptable_Unit	= null;

		static UnitProcessFacade s_Instance = null;
		/// <summary>
		/// Raised when DeadProcess starts and lowered once the unit is hidden, so a nonzero value
		/// means a death animation is still playing.
		/// </summary>
		int m_DeadProcessingNum = 0;
		
		public int DeadProcessingNum()
		{
			return m_DeadProcessingNum;
		}
		
		public static UnitProcessFacade Instance()
		{
			return s_Instance;
		}
		
		void OnDestroy()
		{
			if (s_Instance == this) s_Instance = null;
		}
		
		/// <summary>
		/// 死亡処理
		/// </summary>
		public IEnumerator DeadProcess(UnitCore target)
		{
			m_DeadProcessingNum++;
			
			SkillActivateManager.Instance().DeadProcess(target);
			EffectManager.Instance().SetEffect(EFFECT_TYPE.DEAD, target.Pos.Value + new Vector3(0.0f, target.Model.GetDifY(), 0.0f), string.Empty);

			if(target.Side == SIDE.ALLY)
			{
				PerformanceTarget.Instance().WhoDead();
				GlobalData.UserData userData = GlobalData.GetUserData();
				if(userData.tutorial_step == 0) {
					int AlDeadType = 10;
					UnitParameter param = target.UnitParameter.Value;
					AudioMain.PlayVoice((AudioManager.VOICE_TYPE)AlDeadType ,param.fix.card_id);
				}
			}

			AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.DEAD);
			UnitDataManager.Instance().DeleteSoltieUnit(target);
			
			//ポーズ解除
			yield return target.Anim.ChangeAnim(MOTION_STATE.POSTUREATK, false);
			yield return target.Anim.ChangeAnimWait(MOTION_STATE.DEATH);
			target.IsDisplay(false);
			
			m_DeadProcessingNum--;

			//待機モーションから始まるようにする用
			yield return target.Anim.ChangeAnim(MOTION_STATE.POSTUREATK, true );

		}
		
		/// <summary>
		/// 陣営が全滅しているか
		/// </summary>
		public bool IsSoltieGroupSurvival(SIDE side)
		{
			// Returns true when no unit on that side has IsSurvival set, an empty list included,
			// and false at the first survivor found.
			List<UnitCore> list = side == SIDE.ALLY ? UnitDataManager.Instance().SoltieAllyList : UnitDataManager.Instance().SoltieEnemList;
			for(int i = 0; i < list.Count; i++){
				if(list[i].IsSurvival.Value) return false;
			}
			return true;
		}

		/// <summary>
		/// 移動
		/// </summary>
		public IEnumerator MoveHexBefore(UnitCore mover, UnitCore target)
		{
			Vector3 targetPos = _MapProvider.OpponentFrontCoordinnate(target.Side, target.UnitParameter.Value.form_id);

			mover.Move.IsActive(true);
			mover.Move.VecRot(targetPos);
			
			//少し待つ
			yield return new WaitForSeconds(0.1f);

			//ここで移動攻撃モーション&加速移動用エフェクト
			yield return mover.Anim.ChangeAnim(MOTION_STATE.MOVE_ATK, false);
			
			BattleCamera.Instance().SetAnimation(CAMERA_ANIM.MOVEATK);

			//*ベクトルと長さ取り出し
			Vector3 vec = targetPos - mover.Pos.Value;
			float langth = (targetPos - mover.Pos.Value).magnitude;
			// When m_CRAZY is set, the length is zeroed and the loop never runs, so the mover
			// stays put while its effect and animation still play.
			if(UnitTurnManager.Instance().m_CRAZY)
			{
				langth = 0.0f;
			}

			//変動値
			int arivalFlameCount	= 10;
			float decay 			= 0.06f; //xx%毎回減算

			//みやび専用処理
			{
				UnitParameter param = mover.UnitParameter.Value;
				if(param.fix.card_id == 1){
					// Card id 1 spreads the distance over 4 frames instead of 10, so its first
					// step is 2.5 times longer.
					arivalFlameCount = 4;
				}
			}

			//計算で出るんですよ
			float speed = langth / arivalFlameCount;
			// Steps are per frame, not per second, so they are scaled by timeScale to keep pace
			// when the game is sped up.
			speed *= Time.timeScale;

			int count = 0;
			while(langth > 0.0f)
			{
				// Example: with length 10 and 10 frames, the speed is 1 and the steps are 1, 0.94,
				// 0.88 and so on. The factor stops falling at 0.16 after 14 steps, so the dash
				// takes about 24 frames, and the last step snaps onto targetPos.
				float movesp = (speed) * (1.0f - (count * decay));
				if(langth > movesp)
				{
					mover.AddPos(vec.normalized * movesp);
				}else{
					mover.SetPos(targetPos);
				}
				langth -= movesp;
				
				//余韻作成
				if(1.0f - ((count+1) * decay) > 0.1f) count++;

				yield return null;
			}
			yield return null;

			mover.Move.IsActive(false);
		}

		/// <summary>
		/// 移動
		/// </summary>
		public IEnumerator MoveSpecialBefore(UnitCore mover)
		{
			// The same dash as MoveHexBefore, toward the side's special position, but with no 0.1
			// s pause, no m_CRAZY check and no timeScale scaling.
			Vector3 targetPos = _MapProvider.GetSpecialPosition(mover.Side);

			mover.Move.IsActive(true);
			mover.Move.VecRot(targetPos);

			//移動時間
			yield return mover.Anim.ChangeAnim(MOTION_STATE.MOVE_ATK, false);
			
			BattleCamera.Instance().SetAnimation(CAMERA_ANIM.MOVEATK);

			//*ベクトルと長さ取り出し
			Vector3 vec = targetPos - mover.Pos.Value;

			float langth = (targetPos - mover.Pos.Value).magnitude;

			//変動値
			int arivalFlameCount	= 10;
			float decay 			= 0.06f; //xx%毎回減算
			
			//みやび専用処理
			{
				UnitParameter param = mover.UnitParameter.Value;
				if(param.fix.card_id == 1){
					arivalFlameCount = 4;
				}
			}

			//計算で出るんですよ
			float speed = langth / arivalFlameCount;

			int count = 0;
			while(langth > 0.0f)
			{
				float movesp = (speed) * (1.0f - (count * decay));
				
				if(langth > movesp)
				{
					mover.AddPos(vec.normalized * movesp);
				}else{
					mover.SetPos(targetPos);
				}
				langth -= movesp;
				
				//余韻作成
				if(1.0f - ((count+1) * decay) > 0.1f) count++;
				
				yield return null;
			}
			// Hiding the effect runs as a separate coroutine, so this one ends on arrival while
			// the effect stays visible 0.2 s longer.
			StartCoroutine(MoveEndProcess(mover));
		}

		IEnumerator MoveEndProcess(UnitCore mover)
		{
			yield return new WaitForSeconds(0.2f);
			mover.Move.IsActive(false);
		} 
		
		/// <summary>
		/// 攻撃後処理
		/// </summary>
		public IEnumerator AttackEndProcess(UnitCore unit, bool isSpecial = false)
		{
			//アニメーションの終了まで待機
			while(!unit.Anim.IsAnimEnd){
				yield return null;
			}

			//比較兵器チェック
			if(unit.Anim.IsHeiki && unit.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI || unit.Anim.IsHeiki && unit.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI)
			{
				yield return HikoukiStep(unit);
			}else if(unit.UnitParameter.Value.fix.range_type == RANGE_TYPE.SHORT){
				// Special attacks by short- or long-range units end here, skipping both the return
				// and the pose release below.
				if(isSpecial) yield break;
				yield return MoveBackStep(unit);
			}else if(unit.UnitParameter.Value.fix.range_type == RANGE_TYPE.LONG){
				if(isSpecial) yield break;
				SetOriginalRot(unit);
			}

			//ポーズ解除
			yield return unit.Anim.ChangeAnim(MOTION_STATE.POSTUREATK, false);
		}

		/// <summary>
		/// ステップで帰る
		/// </summary>
		IEnumerator MoveBackStep(UnitCore unit)
		{
			yield return unit.Anim.ChangeAnim(MOTION_STATE.BACK_STEP, false);

			Vector3 targetPos = _MapProvider.GetHexPosition(unit.Side, unit.UnitParameter.Value.form_id);
			Vector3 unitPos = unit.Pos.Value;

			float start = 2.0f;
			float set = unit.Anim.GetNormalize;

			while(unit.Anim.GetNormalize < 0.99f)
			{
				// Progress is the animation's normalized time since the step began, doubled and
				// capped at 1. Example: starting at 0.1, the unit is halfway at 0.35 and home at
				// 0.6.
				float rat = (unit.Anim.GetNormalize - set) * start;
				rat = rat > 1.0f ? 1.0f : rat;
				unit.SetPos(Vector3.Lerp(unitPos, targetPos, rat));
				yield return null;
			}
			
			unit.SetPos(targetPos);
		}
		
		/// <summary>
		/// 比較兵器用
		/// </summary>
		IEnumerator HikoukiStep(UnitCore unit)
		{
			Vector3 targetPos = _MapProvider.GetHexPosition(unit.Side, unit.UnitParameter.Value.form_id);
			Vector3 vector = unit.Pos.Value - targetPos;
			vector.Normalize();
			vector.y = 0.0f;
			float back_dist 	= 180.0f;
			float velecity 		= 5.0f;
			velecity *= Time.timeScale;

			// The unit jumps 180 units behind home, on the side away from where it attacked, and
			// flies back toward home.
			Vector3 startPos = targetPos - vector * back_dist;
			unit.SetPos(startPos);

			// At timeScale 1 this is 36, so the loop runs 37 frames covering 185 units before the
			// snap to home.
			int count = (int)(back_dist / velecity);

			while(count >= 0)
			{
				unit.AddPos(vector * velecity);
				count--;
				yield return null;
			}
			
			unit.SetPos(targetPos);

			unit.SetRot(new Vector3());
			unit.SetRot(Utility.GetRot(unit.Side));

			yield return null;
		}
		
		void SetOriginalRot(UnitCore unit)
		{
			unit.SetRot(Utility.GetRot(unit.Side));
		}

		public void Resurrection()
		{
			StartCoroutine(ResurrectionAsync());
		}

		IEnumerator ResurrectionAsync()
		{
			UnitDataManager unitMg = UnitDataManager.Instance();

			List<UnitCore> list = unitMg.FallOutAllyList;
			// Every fallen ally is re-registered for the sortie, walking from the end of the list,
			// and the fallen list is then cleared.
			for(int i = list.Count - 1; i >= 0; i--)
			{
				unitMg.RegistSoltieUnit(list[i]);
			}
			list.Clear();

			List<UnitCore> soltieList = unitMg.SoltieAllyList;
			for(int i = 0; i < soltieList.Count; i++)
			{
				soltieList[i].Resurrection();
				StartCoroutine(soltieList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREATK, false));
				EffectManager.Instance().SetEffect(EFFECT_TYPE.RESUSCITATION, soltieList[i].Pos.Value, string.Empty);
			}

			SkillActivateManager.Instance().Effects.PassiveEffectRefresh();

			yield return new WaitForSeconds(2.5f);

			ActiveLaneManager.Instance().Model.TurnClear();
			ActiveLaneManager.Instance().Model.LaneUpdate();
		}

		void Awake()
		{
			if(s_Instance == null) {
				s_Instance = this;
			} else {
				Destroy(this);
			}
		}
	}
}
