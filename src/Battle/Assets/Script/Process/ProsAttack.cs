/*
 * Stages one normal attack in battle: NormalAtk stores the attacker, receiver, passive skill and
 * hit flag in m_DmgCalc, then runs a sequence chosen by weapon kind and range type that drives
 * animations, movement, bullets and hit effects. Each hit effect gets AttackDmg as its hit
 * callback, so damage is applied when the effect's timing component fires rather than when a shot
 * is launched. AttackDmg checks shields, runs AttackDmgProcess to compute, apply and pop the
 * damage, and on its first call per attack starts the receiver's escape or damage motion. All
 * coroutines share m_DmgCalc, the rotating sound counter and two progress flags, so a new
 * NormalAtk overwrites the state of any attack still in flight. Callers learn completion from
 * AttackProcessEnd and read the summed damage from NormalDmgValue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle.Script.Units;
using Battle.Script.UIs.Numbers;
using Battle.Script.Bullets;
using Battle.Script.Effects;
using Battle.Script.Skills;
using Battle.Script.GameManager;
using Battle.Script.Maps;

//ダメージ計算に関する処理。選択肢を出すなどはName Space内のクラスに任せる
namespace Battle.Script.Process
{
	public class ProsAttack : ProsAttackBase {
		/// <summary>
		/// Source of the current phase terrain, passed to BulletManager both when a bullet is taken
		/// and when it is moved.
		/// </summary>
		[SerializeField] MapDataProvider _MapProvider;

		/// <summary>
		/// Per-attack state written by NormalAtk and read by every coroutine here; as a single
		/// field, a change such as isHit being cleared by a shield holds for the remaining hits of
		/// the same attack.
		/// </summary>
		struct DMG_CALC
		{
			public UnitCore attack;
			public UnitCore receive;
			public PASSIVE_SKILL passive;
			public GlobalData.PassiveSkillData skill;
			public bool isHit;
			/// <summary>
			/// Cycles 0 to 3 through ++ then % 4 and selects the sound variant; the emit methods
			/// reset it to 0 after firing.
			/// </summary>
			public int seCounter;
		}

			DMG_CALC m_DmgCalc;

		/// <summary>
		/// Sum of damage dealt during the current attack; NormalAtk resets it and each
		/// AttackDmgProcess run adds its hit, so three hits of 30 read 90.
		/// </summary>
		ushort m_NormalDmgValue;
		public ushort NormalDmgValue { get { return this.m_NormalDmgValue; } }

		/// <summary>
		/// Gate so that only the first AttackDmg call of an attack starts the receiver motion;
		/// every attack path sets it false before any hit effect can fire.
		/// </summary>
		bool m_IsReceiveMotionEnd;
		/// <summary>
		/// Becomes true when the receiver motion finishes, or early under m_CRAZY; the attack paths
		/// clear it before hits begin.
		/// </summary>
		bool m_AttackProcessEnd;
		public bool AttackProcessEnd{ get { return this.m_AttackProcessEnd; } }

		/// <summary>
		/// Runs once per effect hit, since it is assigned to each effect's
		/// EffectAnimTiming.m_HitAction, not once per attack.
		/// </summary>
		public void AttackDmg()
		{
			// The shield check comes first so a shielded receiver takes no damage; isHit then
			// stays false for later hits of this attack, which also yields the miss pop and escape
			// motion.
			if(SkillActivateManager.Instance().IsShielded(m_DmgCalc.receive))
			{
				m_DmgCalc.isHit = false;
				SkillActivateManager.Instance().UsedMuteki(m_DmgCalc.receive);
			}

			if(m_DmgCalc.isHit)
			{
				var seCounter = m_DmgCalc.seCounter;
				var atkEffect = m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect;
				// Plays the variant for the current seCounter, then advances it, so 3 wraps to 0.
				AudioMain.PlaySE_Atk_Effect(seCounter, atkEffect);
				m_DmgCalc.seCounter++;
				m_DmgCalc.seCounter %= 4;

				StartCoroutine(this.AttackDmgProcess());
			}

			// Starting this only on the first hit keeps the receiver motion from restarting for
			// each shot of a multi-hit attack.
			if(!m_IsReceiveMotionEnd)
			{
				StartCoroutine(this.ReceiveAtkProcess());
				m_IsReceiveMotionEnd = true;
			}
			return;
		}

		/// <summary>
		/// Shows a MISS pop when the passive is AVOID or the hit failed, skipped under m_CRAZY,
		/// then waits for the receiver motion to complete.
		/// </summary>
		IEnumerator ReceiveAtkProcess()
		{
			//ミス演出
			if( !UnitTurnManager.Instance().m_CRAZY )
			{
				if(m_DmgCalc.passive == PASSIVE_SKILL.AVOID || m_DmgCalc.isHit == false)
				{
					// The pop runs as its own coroutine so the motion below starts without waiting
					// for it.
					StartCoroutine(NumberSpineManager.Instance().CreatePop(NumberSpineManager.TYPE.MISS, m_DmgCalc.receive.Pos.Value, 65535));
				}
			}
			yield return ReceiveMotionProcess();
		}

		/// <summary>
		/// Plays the receiver's escape or damage motion, returns it to POSTUREATK, and only then
		/// sets m_AttackProcessEnd.
		/// </summary>
		IEnumerator ReceiveMotionProcess()
		{
			var attack = m_DmgCalc.attack;
			var receive = m_DmgCalc.receive;
			var hit = m_DmgCalc.isHit;
			//暴走時は吹き飛ばし防止
			if( UnitTurnManager.Instance().m_CRAZY )
			{
				// Under m_CRAZY no receiver motion is played and the attack is reported finished
				// at once.
				this.m_AttackProcessEnd = true;
				yield break;
			}
			//回避か攻撃失敗なら避け処理
			var passive = m_DmgCalc.passive;
			// The escape variant follows the attacker's range type: ESCAPE_1 for LONG, ESCAPE_0
			// for any other.
			if(passive == PASSIVE_SKILL.AVOID || hit == false )
			{
				//遠距離なら大きく回避
				if(attack.UnitParameter.Value.fix.range_type == RANGE_TYPE.LONG)
				{
					yield return receive.Anim.ChangeAnim(MOTION_STATE.ESCAPE_1, false);
				}
				else
				{
					yield return receive.Anim.ChangeAnim(MOTION_STATE.ESCAPE_0, false);
				}
			}
			else if(hit == true)
			{
				// The damage voice plays only when the receiver is not IsHeiki and the user's
				// tutorial_step is 0.
				if( !receive.Anim.IsHeiki)
				{
					var userData = GlobalData.GetUserData();
					if( userData.tutorial_step == 0 )
					{
						AudioMain.PlayVoice(AudioManager.VOICE_TYPE.DAMAGE, receive.UnitParameter.Value.fix.card_id);
					}
				}

				yield return receive.Anim.ChangeAnim(MOTION_STATE.DAMAGE, false);
			}

			while(true) if(receive.Anim.AnimChange)break;else yield return null;
			//アニメーション終了まで待機
			yield return receive.Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREATK);
			while(true) if(receive.Anim.AnimChange == true)break;else yield return null;

			// Set after both waits on AnimChange, so AttackProcessEnd turns true once the receiver
			// has settled into POSTUREATK.
			m_AttackProcessEnd = true;
		}

		/// <summary>
		/// Fires atkCount bullets from the attacker's AttackObj toward the receiver's hips, then
		/// raises one prepared hit effect for each bullet that reports HIT.
		/// </summary>
		IEnumerator NormalEmitBullet()
		{
			var attack = m_DmgCalc.attack;
			var receive = m_DmgCalc.receive;

			var bu = BulletManager.Instance();
			// interval spaces successive shots with no wait after the last, so three shots take
			// two intervals.
			float interval = bu.BulletInterval(m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect);
			int atkCount = EffectManager.Instance().GetAtkCount(attack.UnitParameter.Value.fix.attackEffect);

			//暴走処理
			if( UnitTurnManager.Instance().m_CRAZY )
			{
				// Under m_CRAZY bullets and effects aim at the attacker itself, matching the
				// redirection in AttackDmgProcess.
				receive = attack;
			}

			List<GameObject> dmgEffect = new List<GameObject>();
			// Effects are taken up front and kept inactive, one per shot, so each HIT is paired
			// with the next one in order.
			for(int i = 0; i < atkCount; ++i)
			{
				var obj = EffectManager.Instance().GetDmgEffect(attack.UnitParameter.Value.fix.attackEffect );
				obj.SetActive(false);
				dmgEffect.Add(obj);
			}

			List<BulletMoving> bulletList = new List<BulletMoving>();

			for(int i = 0; i < atkCount; ++i)
			{
				//SE
				var seCounter = m_DmgCalc.seCounter;
				AudioMain.PlaySE_Hit_Effect(seCounter, attack.UnitParameter.Value.fix.attackEffect);
				m_DmgCalc.seCounter++;
				m_DmgCalc.seCounter %= 4;

				// MoveUpdate runs on its own coroutine, so firing continues while earlier shots
				// fly.
				var bullet = BulletManager.Instance().GetInstanceBullet(attack.UnitParameter.Value.fix.attack, _MapProvider.GetPhaseTerrain());

				//リストに登録して、飛ばす
				bulletList.Add(bullet);
				StartCoroutine(
						bullet.MoveUpdate(
							attack.UnitParameter.Value.fix.attack,
							receive.Model.HipsObj.transform.position,
							attack.Model.AttackObj.transform.position,
							_MapProvider.GetPhaseTerrain(),
							false
						)
						);
				if((i + 1) != atkCount)
					yield return new WaitForSeconds(interval);
			}

			// Cleared after all shots are fired but before any HIT is handled, because AttackDmg
			// can only be hooked up in the polling loop below.
			m_DmgCalc.seCounter = 0;
			m_IsReceiveMotionEnd = false;
			m_AttackProcessEnd = false;

			//半分当たり判定停止
			while(bulletList.Count != 0)
			{
				// Iterates backwards so RemoveAt does not skip an entry; the outer loop polls once
				// per frame until every bullet has reported HIT.
				for(int i = bulletList.Count-1; i >= 0; --i)
				{
					if(bulletList[i].HitFlow == HITUP_TOFLOW.HIT)
					{
						bulletList.RemoveAt(i);

						var effectObject = dmgEffect.Dequeue();
						effectObject.SetActive(true);
						var timing = effectObject.GetComponent<BATTLEMAIN.EffectAnimTiming>();
						// Hooking AttackDmg here makes damage land on the effect's timing, not on
						// bullet contact.
						timing.m_HitAction = AttackDmg;
						// The effect is turned to face from the attacker's position toward the
						// receiver's.
						var dir = (receive.Pos.Value - attack.Pos.Value).normalized;
						effectObject.transform.forward = dir;


						// The two bomb effect types are raised at the hips plus a vertical offset
						// picked by the sign of the hips x coordinate; other types use the hips
						// position unchanged.
						if(attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.BAKUDAN || 
								attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.KOKUKI_BAKUGEKI)
						{
							if(receive.Model.HipsObj.transform.position.x < 0)
							{
								StartCoroutine(
										EffectManager.Instance().RaiseEffect(effectObject, receive.Model.HipsObj.transform.position + new Vector3(0f, 17f,0f),"")
										);

							}
							else
							{

								StartCoroutine(
										EffectManager.Instance().RaiseEffect(effectObject, receive.Model.HipsObj.transform.position + new Vector3(0,-5f,0),"")
										);
							}
						}
						else
						{
							StartCoroutine(
									EffectManager.Instance().RaiseEffect(effectObject, receive.Model.HipsObj.transform.position,"")
									);
						}

					}
				}
				yield return null;
			}
		}

		/// <summary>
		/// Raises a single hit effect at the receiver with no bullet; NormalAtk_Kokuki starts it
		/// once the flight reaches its trigger point.
		/// </summary>
		IEnumerator KoukukiEmitBullet(Vector3 targetPos)
		{
			var attack = m_DmgCalc.attack;
			var receive = m_DmgCalc.receive;

			float interval = 0.05f;
			const int atkCount = 1;

			List<GameObject> dmgEffect = new List<GameObject>();
			for(int i = 0; i < atkCount; ++i)
			{
				var obj = EffectManager.Instance().GetDmgEffect(attack.UnitParameter.Value.fix.attackEffect );
				obj.SetActive(false);
				dmgEffect.Add(obj);
			}

			//リストから1つずつ呼んで再生
			m_DmgCalc.seCounter = 0;
			// With atkCount fixed at 1 this loop raises exactly one effect, and unlike the other
			// emit paths it plays no hit sound.
			for(int i = dmgEffect.Count-1; i >= 0; --i)
			{
				var effectObject = dmgEffect.Dequeue();
				effectObject.SetActive(true);
				var timing = effectObject.GetComponent<BATTLEMAIN.EffectAnimTiming>();
				timing.m_HitAction = AttackDmg;

				if(attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.BAKUDAN || 
						attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.KOKUKI_BAKUGEKI)
				{
					StartCoroutine(
							EffectManager.Instance().RaiseEffect(effectObject, receive.Model.HipsObj.transform.position + new Vector3(1.82f, 1.98f, -28.80f), "")
							);
				}
				else
				{
					// Non-bomb effects receive targetPos, the scaled flight direction from
					// NormalAtk_Kokuki, instead of an empty string.
					StartCoroutine(
							EffectManager.Instance().RaiseEffect(effectObject, receive.Model.HipsObj.transform.position, targetPos)
							);
				}

				yield return null;

			}
		}

		/// <summary>
		/// Same shape as NormalEmitBullet with one shot, but the bullet instance is taken for
		/// ATTACK.TOUTEKI while MoveUpdate still gets the attacker's own attack kind.
		/// </summary>
		IEnumerator BakugekiEmitBullet()
		{

			var attack = m_DmgCalc.attack;
			var receive = m_DmgCalc.receive;

			float interval = 0.05f;
			const int atkCount = 1;

			List<GameObject> dmgEffect = new List<GameObject>();
			for(int i = 0; i < atkCount; ++i)
			{
				var obj = EffectManager.Instance().GetDmgEffect(attack.UnitParameter.Value.fix.attackEffect);
				obj.SetActive(false);
				dmgEffect.Add(obj);
			}

			List<BulletMoving> bulletList = new List<BulletMoving>();

			for(int i = 0; i < atkCount; ++i)
			{
				//SE
				int seCounter = m_DmgCalc.seCounter;
				AudioMain.PlaySE_Hit_Effect(seCounter, attack.UnitParameter.Value.fix.attackEffect);
				m_DmgCalc.seCounter++;
				m_DmgCalc.seCounter %= 4;

				//リストに登録して、飛ばす
				var bullet = BulletManager.Instance().GetInstanceBullet(ATTACK.TOUTEKI, _MapProvider.GetPhaseTerrain());
				bulletList.Add(bullet);
				// Where NormalEmitBullet passes the attacker's AttackObj position, this passes a
				// point with the receiver's x and z at the AttackObj height, and the last flag is
				// true.
				StartCoroutine(
						bullet.MoveUpdate(
							attack.UnitParameter.Value.fix.attack,
							receive.Model.HipsObj.transform.position,
							new Vector3(receive.Model.HipsObj.transform.position.x ,attack.Model.AttackObj.transform.position.y,receive.Model.HipsObj.transform.position.z),
							_MapProvider.GetPhaseTerrain(),
							true
						)
						);
				if((i+1) != atkCount)
					yield return new WaitForSeconds(interval);
			}

			// The progress flags are left alone here because the finish callback in
			// NormalAtk_Bakugeki cleared them before starting this coroutine.
			m_DmgCalc.seCounter = 0;
			//半分当たり判定停止
			while(bulletList.Count != 0)
			{
				for(int i = bulletList.Count-1; i >= 0; --i)
				{
					if(bulletList[i].HitFlow == HITUP_TOFLOW.HIT)
					{
						bulletList.RemoveAt(i);

						var effectObject = dmgEffect.Dequeue();
						effectObject.SetActive(true);
						var timing = effectObject.GetComponent<BATTLEMAIN.EffectAnimTiming>();
						timing.m_HitAction = AttackDmg;


						if(attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.BAKUDAN || 
								attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.KOKUKI_BAKUGEKI)
						{
							StartCoroutine(
									EffectManager.Instance().RaiseEffect(effectObject, receive.Model.HipsObj.transform.position + new Vector3(1.82f,1.98f,-28.80f), "")
									);

						}
						else
						{
							StartCoroutine(
									EffectManager.Instance().RaiseEffect(effectObject, receive.Model.HipsObj.transform.position,"")
									);
						}
					}
				}
				yield return null;
			}

		}

		/// <summary>
		/// Entry point for one attack; the hit effects run on their own coroutines, so this can
		/// return before damage lands and completion is read from AttackProcessEnd.
		/// </summary>
		public IEnumerator NormalAtk(UnitCore attack, UnitCore receive, PASSIVE_SKILL passive, GlobalData.PassiveSkillData skill, bool isHit)
		{
			ActiveSkillManager.Instance().InitDmgGaugeUpperList();

			m_NormalDmgValue = 0;

			m_DmgCalc.attack = attack;
			m_DmgCalc.receive = receive;
			m_DmgCalc.passive = passive;
			m_DmgCalc.skill = skill;
			m_DmgCalc.isHit = isHit;
			m_DmgCalc.seCounter = 0;

			// IsHeiki units with SENTOKI or BAKUGEKIKI weapon kinds take the flight sequences;
			// every other unit is routed by range type, with any non-SHORT type going long.
			if(attack.Anim.IsHeiki && attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI )
			{
				yield return NormalAtk_Kokuki();
				yield break;
			}
			if(attack.Anim.IsHeiki  && attack.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI)
			{
				yield return NormalAtk_Bakugeki();
				yield break;
			}

			if(attack.UnitParameter.Value.fix.range_type == RANGE_TYPE.SHORT)
			{
				yield return NormalAtk_Short();
			}
			else
			{
				yield return NormalAtk_Long();
			}
		}

		/// <summary>
		/// Charges, moves next to the receiver via MoveHexBefore, then plays the attack motion
		/// while one hit effect prepared here calls AttackDmg.
		/// </summary>
		IEnumerator NormalAtk_Short()
		{
			//チャージ開始、完了までウェイト
			yield return m_DmgCalc.attack.Anim.ChangeAnimWait(MOTION_STATE.CHARGE_ATK);
			yield return m_DmgCalc.attack.Anim.ChangeAnimWaitOn(MOTION_STATE.MOVE_ATK);
			if( !UnitTurnManager.Instance().m_CRAZY )
			{
				yield return m_DmgCalc.receive.Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREDEF);
			}
			
			yield return UnitProcessFacade.Instance().MoveHexBefore(m_DmgCalc.attack, m_DmgCalc.receive);

			//エフェクト作成（生成と再生を自分で管理するので何とかする）
			GameObject effectObject;
			// Enemy-side units with KEN, KAMA, KEN_KAITEN or RYOTEKEN effects take their effect
			// from GetDmgEffect_e; all others from GetDmgEffect.
			if(m_DmgCalc.attack.Side == SIDE.ENEM && (m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.KEN || 
					m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.KAMA || 
					m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.KEN_KAITEN ||
					m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect == ATTACK_EFFECT_TYPE.RYOTEKEN
					))
			{
				effectObject = EffectManager.Instance().GetDmgEffect_e(m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect);
			}
			else
			{
				effectObject = EffectManager.Instance().GetDmgEffect(m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect);
			}
			effectObject.SetActive(false);
			var timing = effectObject.GetComponent<BATTLEMAIN.EffectAnimTiming>();
			timing.m_HitAction = AttackDmg;

			// Cleared before the effect coroutine starts so the first hit opens the receiver
			// motion.
			m_IsReceiveMotionEnd = false;
			m_AttackProcessEnd = false;

			//攻撃エフェクト再生(接触みたいに攻撃と同時ではなく(今のところ)瞬間移動なので適当な時間でさせないとだめ)
			StartCoroutine(ShortAtk_TimingMatch(m_DmgCalc.attack.UnitParameter.Value.fix.attackEffect, effectObject));

			yield return m_DmgCalc.attack.Anim.ChangeAnimWait(MOTION_STATE.ATTACK);

			//暴走時は攻撃終了時点で攻撃終了
			if( UnitTurnManager.Instance().m_CRAZY )
			{
				// Removing the callback after the attack motion means the effect can no longer
				// call AttackDmg under m_CRAZY.
				timing.m_HitAction = null;
				this.m_AttackProcessEnd = true;
			}
		}

		/// <summary>
		/// DAGEKI effects appear after 0.5 s; every other type appears as soon as this starts, just
		/// before the attack motion.
		/// </summary>
		IEnumerator ShortAtk_TimingMatch(ATTACK_EFFECT_TYPE attack, GameObject effectObject)
		{
			if(attack == ATTACK_EFFECT_TYPE.DAGEKI)
			{
				yield return new WaitForSeconds(0.5f);
			}

			effectObject.SetActive(true);

			// Under m_CRAZY the effect is activated but RaiseEffect is not called.
			if( !UnitTurnManager.Instance().m_CRAZY )
			{
				StartCoroutine(
						EffectManager.Instance().RaiseEffect(effectObject, m_DmgCalc.receive.Pos.Value,"")
						);
			}
		}

		/// <summary>
		/// Faces the receiver, charges, starts the attack motion, and waits for
		/// AttackLongTimingWait before NormalEmitBullet fires; Syukuho runs alongside.
		/// </summary>
		IEnumerator NormalAtk_Long()
		{
			// 対象への方向を向く
			m_DmgCalc.attack.SetTargetRot(m_DmgCalc.receive);
			//チャージ開始、完了までウェイト
			yield return m_DmgCalc.attack.Anim.ChangeAnim(MOTION_STATE.CHARGE_ATK, false);
			if( !UnitTurnManager.Instance().m_CRAZY )
			{
				yield return m_DmgCalc.receive.Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false);
			}
			//連射アニメ開始待機
			yield return m_DmgCalc.attack.Anim.ChangeAnim(MOTION_STATE.ATTACK, false);
			//ギャラクシセントラルのみ攻撃前に移動パーティクルを出す
			StartCoroutine(Syukuho());
			//エミット開始までウェイト
			yield return m_DmgCalc.attack.Model.AttackLongTimingWait();
			//徹甲弾発射処理
			yield return NormalEmitBullet();
		}

		/// <summary>
		/// Does nothing for any attack kind other than ATTACK.SYUKUHO.
		/// </summary>
		IEnumerator Syukuho()
		{
			if(m_DmgCalc.attack.UnitParameter.Value.fix.attack == ATTACK.SYUKUHO)
			{
				//0.8待ってから始める
				yield return new WaitForSeconds(0.8f);
				EffectManager.Instance().SetEffect(EFFECT_TYPE.SYUKUHO, m_DmgCalc.attack.Model.AttackObj.transform.position, "");
			}
		}

		/// <summary>
		/// Flies the attacker toward the receiver frame by frame and at the trigger point hands off
		/// to KoukukiEmitBullet through finish; a self-targeted attack skips the flight.
		/// </summary>
		IEnumerator NormalAtk_Kokuki()
		{
			//待機
			yield return m_DmgCalc.receive.Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false);

			//ミサイルを作成して射出
			System.Action<Vector3> finish = (Vector3 targetPos)=>
			{
				m_IsReceiveMotionEnd = false;
				m_AttackProcessEnd = false;
				StartCoroutine(KoukukiEmitBullet(targetPos));
			};
			if(m_DmgCalc.attack == m_DmgCalc.receive)
			{
				finish(m_DmgCalc.attack.Pos.Value);
			}
			else
			{
				Vector3 add_height = new Vector3(0f, 60f, 0f);

				//移動距離
				float move_dist = 700f;
				//移動量
				float velocity = 10f;
				//移動後プレイヤーの前
				float front = 100f;

				// Scaling the step before count is derived keeps the path near 700 units: at
				// timeScale 1 the step is 10, count 70 and the loop runs 71 frames; at 2 the step
				// is 20, count 35, 36 frames.
				velocity *= Time.timeScale;

				//インスタンスを向かいあわせる
				Vector3 vec = m_DmgCalc.receive.Pos.Value;
				// Levelling the look target to the attacker's height turns the unit only around
				// the vertical axis.
				vec.y = m_DmgCalc.attack.Pos.Value.y;
				m_DmgCalc.attack.gameObject.transform.LookAt(vec);

				//移動ベクトル生成
				Vector3 addvector = m_DmgCalc.receive.Pos.Value+add_height - m_DmgCalc.attack.Pos.Value;
				addvector.Normalize();
				Vector3 targetPos = addvector * move_dist;
				Vector3 moveValue = addvector * velocity;

				//移動距離を移動量で分割してカウントを割り出す
				int count = (int)(move_dist / velocity);

				bool isSwitch = false;

				//浮遊SE
				AudioMain.PlaySE_Battle(1,AudioMain.SE_BATTLE.SKY_MOVE);

				while(count >= 0)
				{
					Vector3 nextPos = m_DmgCalc.attack.Pos.Value + moveValue;
					// Only x is compared: the hand-off fires on the first frame whose next x lies
					// beyond receiver x minus 100, isSwitch keeps it to once, and flight continues
					// for the remaining count.
					if(nextPos.x > (m_DmgCalc.receive.Pos.Value.x - front) && isSwitch == false)
					{
						finish(targetPos);
						isSwitch = true;
					}
					m_DmgCalc.attack.AddPos(moveValue);

					count--;

					yield return null;
				}
			}
			// The effect coroutine started by finish keeps running on its own during this final
			// wait.
			yield return new WaitForSeconds(0.2f);
		}

		/// <summary>
		/// Same flight as NormalAtk_Kokuki, but the hand-off to BakugekiEmitBullet fires when next
		/// x passes the receiver's own x, with no front margin, and finish ignores targetPos.
		/// </summary>
		IEnumerator NormalAtk_Bakugeki()
		{
			//待機
			yield return m_DmgCalc.receive.Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false);

			//ミサイルを作成して射出
			System.Action<Vector3> finish = (Vector3 targetPos)=>
			{
				m_IsReceiveMotionEnd = false;
				m_AttackProcessEnd = false;
				StartCoroutine(BakugekiEmitBullet());
			};
			if(m_DmgCalc.attack == m_DmgCalc.receive)
			{
				finish(m_DmgCalc.attack.Pos.Value);
			}
			else
			{
				Vector3 add_height = new Vector3(0f, 60f, 0f);
				
				//移動距離
				float move_dist = 700f;
				//移動量
				float velocity = 10f;
				
				velocity *= Time.timeScale;
				
				//インスタンスを向かいあわせる
				Vector3 vec = m_DmgCalc.receive.Pos.Value;
				vec.y = m_DmgCalc.attack.Pos.Value.y;
				m_DmgCalc.attack.gameObject.transform.LookAt(vec);
				
				//移動ベクトル生成
				Vector3 addvector = m_DmgCalc.receive.Pos.Value+add_height - m_DmgCalc.attack.Pos.Value;
				addvector.Normalize();
				Vector3 targetPos = addvector * move_dist;
				Vector3 moveValue = addvector * velocity;
				
				//移動距離を移動量で分割してカウントを割り出す
				int count = (int)(move_dist / velocity);
				
				bool isSwitch = false;

				//浮遊SE
				AudioMain.PlaySE_Battle(1,AudioMain.SE_BATTLE.SKY_MOVE);
				
				while(count >= 0)
				{
					Vector3 nextPos = m_DmgCalc.attack.Pos.Value + moveValue;
					if(nextPos.x > (m_DmgCalc.receive.Pos.Value.x ) && isSwitch == false)
					{
						finish(targetPos);
						isSwitch = true;
					}
					m_DmgCalc.attack.AddPos(moveValue);
					
					count--;
					
					yield return null;
				}
			}
			yield return new WaitForSeconds(0.2f);
		}

		/// <summary>
		/// Computes one hit's damage, applies it to the receiver and shows the number; AttackDmg
		/// starts it once per landed hit.
		/// </summary>
		public IEnumerator AttackDmgProcess()
		{
			UnitCore attack = m_DmgCalc.attack;
			UnitCore receive = m_DmgCalc.receive;
			PASSIVE_SKILL passive = m_DmgCalc.passive;
			GlobalData.PassiveSkillData skill = m_DmgCalc.skill;

			SkillActivateManager skillAct = SkillActivateManager.Instance();

			//暴走処理
			if( UnitTurnManager.Instance().m_CRAZY )
			{
				// Under m_CRAZY the attacker is hit with its own defence, buffs and weapon kind.
				receive = attack;
			}

			//seCounter
			m_DmgCalc.seCounter ++;
			m_DmgCalc.seCounter %= 4;

			//ダメージ計算
			float atkBuff = 1f + 0.01f * (skillAct.GetTotalCurrent(attack, BUFF_STATUS.ATK) + skillAct.GetTotalCurrent(attack, BUFF_STATUS.ATK_DEF));
			// Buff totals are percentages: ATK 20 plus ATK_DEF 10 gives 1.3. A paralysed receiver
			// with PARALYSIS_DEFENSELESS triggered loses that total in points, e.g. 1.1 minus 0.3
			// gives 0.8.
			float defBuff = 1f + 0.01f * (skillAct.GetTotalCurrent(receive, BUFF_STATUS.DEF) + skillAct.GetTotalCurrent(receive, BUFF_STATUS.ATK_DEF));
			if(skillAct.Effects.IsAbnormal(receive,ABNORMAL_STATE.PARALYSIS) == true && skillAct.IsAbilityTriggered(receive, ABILITY.PARALYSIS_DEFENSELESS) == true)
			{
				defBuff -= 0.01f * skillAct.GetTotalCurrent(receive, ABILITY.PARALYSIS_DEFENSELESS);
			}
			float atk = attack.UnitParameter.Value.fluct.attack;
			atk *= atkBuff;		//bufferからデータ追加
			if(skillAct.CheckAbnormalState(attack, ABNORMAL_STATE.BESERK))
			{
				atk *= 1.2f;
			}
			// atk is floored at 1 after buffs and BESERK; def has no floor here, and NormalDmg
			// keeps its own result at least 1.
			if(atk < 1f)
				atk = 1f;
			float def = receive.UnitParameter.Value.fluct.defence;
			def *= defBuff;		//bufferからデータ追加
			if(skillAct.CheckAbnormalState(receive, ABNORMAL_STATE.BESERK))
			{
				def *= 0.9f;
			}
			ushort dmg = NormalDmg(atk, def);

			WEAPON_KIND cori_attack = attack.UnitParameter.Value.fix.kind;
			WEAPON_KIND cori_defence = receive.UnitParameter.Value.fix.kind;
			float cor = GetWeaponsComp(cori_attack, cori_defence);
			// The weapon multiplier result is truncated to ushort, e.g. 71 times 1.5 gives 106.
			dmg = (ushort)(dmg * cor);

			bool cri = false;
			//会心チェック
			float add_luck = skillAct.GetTotalCurrent(attack, BUFF_STATUS.LUCK);
			float luck = attack.UnitParameter.Value.fluct.luck;
			luck += add_luck;
			// A critical lands when luck plus the LUCK buff beats RandVal(100); the multiplier is
			// 1 plus critical and CRITICAL buff as percentages, e.g. 50 and 10 make 1.6, turning
			// 106 into 169.
			if(luck > RandManager.RandVal(100))
			{
				float buffa = skillAct.GetTotalCurrent(attack, BUFF_STATUS.CRITICAL) * 0.01f;
				float buff = 1.0f;
				buff += 0.01f * attack.UnitParameter.Value.fluct.critical + buffa;
				dmg = (ushort)(buff * dmg);
				cri = true;
			}

			//黄色境界だったら４倍
			if(GlobalData.m_PreBattleData.is_exercises)
			{
				dmg *= UnitTurnManager.Instance().TurnCalc();
			}

			//小数点切り捨て
			int atkCount = EffectManager.Instance().GetAtkCountCalc(attack.UnitParameter.Value.fix.attackEffect);
			// Since this runs once per hit, damage is split over GetAtkCountCalc hits, e.g. 169
			// over 3 gives 56 each, then raised to 1 if it fell to 0.
			dmg = (ushort)((int)dmg / atkCount);

			//0なら1に底上げ
			if(dmg < 1){

				dmg = 1;
			}

			m_NormalDmgValue += dmg;

			receive.Damage(dmg);

			//HPゲージが動き終わったら数字を出す
			NumberSpineManager.Instance().SetUseWait(true);
			// SetUseWait stays true across this wait and the pop and is released after; the pop
			// type is CRITICAL or HIT by the roll above.
			yield return new WaitForSeconds(1.0f);

			if(cri == true)
			{
				yield return NumberSpineManager.Instance().CreatePop(NumberSpineManager.TYPE.CRITICAL, receive.Pos.Value,dmg);
			}
			else
			{
				yield return NumberSpineManager.Instance().CreatePop(NumberSpineManager.TYPE.HIT, receive.Pos.Value,dmg);
			}

			NumberSpineManager.Instance().SetUseWait(false);
		}

		/// <summary>
		/// Base damage is atk/2 minus def/4 plus (1 + atk/5) times (1 + fluct/10); e.g. atk 100,
		/// def 40, fluct 5 gives 50 - 10 + 21 x 1.5 = 71.5, returned as 71. Results below 1 become
		/// 1.
		/// </summary>
		ushort NormalDmg(float atk, float def)
		{
			float dmg = 0;

			var fluct = RandManager.RandVal(1,10);

			float atkRate = 1f + atk/5f;		//バランス１
			float fluctRate =  fluct * 0.1f;

			dmg = (atk / 2) - (def / 4) + ( atkRate * (1 + fluctRate ));
			if(dmg < 1){
				dmg = 1;
			}


			return (ushort)dmg;
		}

		/// <summary>
		/// Returns true when the RandVal(100) roll is at least avoid, e.g. avoid 30 with a roll of
		/// 45 gives true and a roll of 10 gives false.
		/// </summary>
		public bool IsAvoidCalc(float avoid)
		{
			bool ret = (RandManager.RandVal(100) >= avoid);
			return ret;
		}
	}
}
