/*
 * Drives one unit's Animator through MOTION_STATE values by firing the Animator trigger or playing
 * the state whose name TRG_NAMES gives for each value. ChangeAnim is the core coroutine: it waits
 * out any running ChangeAnimWait, remaps the state for IsHeiki units, records it in m_NowState and
 * then waits for the Animator to reach it. ChangeAnimWait and ChangeAnimWaitOn wrap it to also
 * wait for a clip to finish, and m_isAnimating is the flag they share with ChangeAnim. Initialize
 * must run before any other call, since it supplies m_Anim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Script.Units
{
	public class UnitAnimation : MonoBehaviour
	{
		private Animator m_Anim;
		/// <summary>
		/// True while no switch is pending; ChangeAnim clears it after issuing a trigger and sets
		/// it again once the Animator has reached the new state.
		/// </summary>
		private bool m_AnimChange = true;
		private const string BASE_LAYER = "Base Layer.";

		/// <summary>
		/// Holds the requested state, which ChangeAnim sets before the Animator has actually moved
		/// there.
		/// </summary>
		private MOTION_STATE m_NowState;
		/// <summary>
		/// Indexed by (int)MOTION_STATE, so the order must match the enum's numeric values; each
		/// name doubles as a trigger name and as a "Base Layer." state name.
		/// </summary>
		private string[] TRG_NAMES = new string[] {
			string.Empty,
			"Wait",
			"Move",
			"Win",
			"Death",
			"Magic",
			"Damage",
			"PostureAtk",
			"MoveWave",
			"ChargeAtk",
			"MoveAtk",
			"Attack0",
			"Backstep",
			"PostureDef",
			"Escape0",
			"Escape1",
			"BombThrow",
			"PostureSpecial"
		};

		public bool IsHeiki { get; set; }

		private Unit3DModel m_Facial;

		public void SetFacialModel(Unit3DModel facial)
		{
			m_Facial = facial;
		}

		public bool AnimChange {
			get { return m_AnimChange; }
		}

		public void Initialize(GameObject model,byte unit_flag)
		{
			IsHeiki = (unit_flag == (byte)eUnitAttribute.HEIKI || unit_flag == (byte)eUnitAttribute.HEIKI2);
			this.m_Anim = model.GetComponent<Animator>();
			m_NowState = MOTION_STATE.IDLE; 

		}

		public bool m_isAnimating;

		/// <summary>
		/// Sets m_isAnimating after the change so that later ChangeAnim calls hold back; the final
		/// callback clears it once the clip in m_NowState reaches its end.
		/// </summary>
		public IEnumerator ChangeAnimWait(MOTION_STATE state)
		{
			yield return ChangeAnim(state);
			m_isAnimating = true;

			yield return RodCoreExtensions.WaitForEvent(40.0f,()=>true,null,()=>"ChangeAnimWait("+state+")",()=>IsCheckAnimation() && IsAnimEnd,()=> m_isAnimating = false);
		}

		/// <summary>
		/// Waits for the current clip to finish before issuing the change, the reverse order of
		/// ChangeAnimWait.
		/// </summary>
		public IEnumerator ChangeAnimWaitOn(MOTION_STATE state)
		{
			yield return RodCoreExtensions.WaitForEvent(40.0f,()=>true,null,()=>"ChangeAnimWaitOn("+state+")",()=>IsCheckAnimation() && IsAnimEnd);
			yield return ChangeAnim(state);
		}


		private bool IsCheckAnimation()
		{
			// Compares full path hashes, so the Animator state must live directly under "Base
			// Layer" with exactly the trigger's name.
			int current = m_Anim.GetCurrentAnimatorStateInfo(0).fullPathHash;
			var trg = TRG_NAMES[(int)m_NowState];
			if(m_NowState == MOTION_STATE.DEATH && IsHeiki)
			{
					trg = "break";
			}

			int next = Animator.StringToHash(BASE_LAYER+trg);
			return current == next;
		}

		public IEnumerator ChangeAnim(MOTION_STATE state, bool forceChange = false)
		{
			// アニメーション再生中は再生が終わるまで待つ
			if (m_isAnimating)
			{
				yield return RodCoreExtensions.WaitForEvent(40.0f, () => m_isAnimating, () => new WaitForSeconds(0.0167f),()=>"ChangeAnim 1 now - "+m_NowState+" new- "+state );

			}

			// For IsHeiki units, POSTUREATK and POSTUREDEF become IDLE; ATTACK, DAMAGE and DEATH
			// pass through; any other request, IDLE included, ends the coroutine with no change.
			if(IsHeiki)
			{
				if(state == MOTION_STATE.POSTUREATK) {
					state = MOTION_STATE.IDLE;
				}
				else if(state == MOTION_STATE.ATTACK) {
					state = MOTION_STATE.ATTACK;
				}
				else if(state == MOTION_STATE.DAMAGE) {
					state = MOTION_STATE.DAMAGE;
				}
				else if(state == MOTION_STATE.DEATH) {
					state = MOTION_STATE.DEATH;
				}
				else if(state == MOTION_STATE.POSTUREDEF) {
					state = MOTION_STATE.IDLE;
				}
				else {
					yield break;
				}
			}

			// 再生中と同じなら処理なし
			if (m_NowState == state)
			{
				yield break;
			}
			m_NowState = state;
			m_AnimChange = false;

			var trg = TRG_NAMES[(int)state];
			if(state == MOTION_STATE.DEATH && IsHeiki)
			{
				trg = "break";
			}

			int nextHash = Animator.StringToHash(BASE_LAYER+trg);
			// Play jumps straight to the state, while SetTrigger leaves the switch to the
			// controller's transitions.
			if(forceChange) {
				m_Anim.Play(trg, 0);
			}
			else {
				m_Anim.SetTrigger(trg);
			}
			// The condition stays true until the Animator reports the target state, so AnimSetting
			// below runs only after the state has been entered.
			yield return RodCoreExtensions.WaitForEvent(40.0f, ()=>m_Anim.GetCurrentAnimatorStateInfo(0).fullPathHash != nextHash, ()=>new UnityEngine.WaitForSeconds(0.0167f), ()=> "ChangeAnim 2 next- "+trg );

			m_AnimChange = true;
			AnimSetting(state);
		}
		/// <summary>
		/// False during transitions or in any other state, because IsCheckAnimation must match
		/// first; 0.99 counts nearly finished as done.
		/// </summary>
		public bool IsAnimEnd {
			get {
				if(!IsCheckAnimation()) return false;
				return m_Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f;
			}
		}
		public float GetNormalize
		{
			get {
				return m_Anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
			}
		}
		/// <summary>
		/// Any IsHeiki unit answers true for every state, so only other units get a real
		/// comparison.
		/// </summary>
		public bool IsState(MOTION_STATE state)
		{
			if(IsHeiki && state == MOTION_STATE.POSTUREATK && m_NowState == MOTION_STATE.IDLE)
			{
				return true;
			}
			if(m_NowState == state)
			{
				return true;
			}
			if(IsHeiki)
			{
				return true;
			}
			return false;
		}

		public void AnimSetting(MOTION_STATE state)
		{
			if(state == MOTION_STATE.POSTUREATK) {
				if(!IsHeiki && m_Facial != null) {
					m_Facial.SetFacial(FACIAL_MODE.NORMAL);
				}
				// Advances the Animator by a random time, for example a roll of 37 moves it 0.37
				// seconds into the pose.
				m_Anim.Update(0.01f * RandManager.RandVal(0, 100));
			}
			if (state == MOTION_STATE.DAMAGE && !IsHeiki && m_Facial != null)
			{
				m_Facial.SetFacial(FACIAL_MODE.CRY);
			}

		}

	}

}
