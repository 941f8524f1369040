/*
 * Holds one unit's battle state and exposes most of it as UniRx reactive properties that other
 * parts can subscribe to: parameters, position, rotation, scale, display, layer, HP, HP ratio,
 * survival and the special gauge. Initialize must run first, because it creates m_UnitParameter
 * and fetches the sibling UnitAnimation, Unit3DModel and UnitMoveEffect components.
 * AddAllyToBattle is called before hex placement to set position and Form, and AfterAddToBattle
 * afterwards registers passive skill effects with SkillActivateManager. All HP changes go through
 * SetHp, which keeps HpRatio in step and turns survival off at zero; survival changes in turn
 * enable or disable the unit's passive effects.
 */
using System;
using System.Collections.Generic;
using Battle.Script.Skills;
using Battle.Script.UIs.ActiveLanes;
using Battle.Script.UIs.StatusBar;
using UniRx;
using UnityEngine;

namespace Battle.Script.Units
{
	// 兵士1体の情報
	public class UnitCore : MonoBehaviour, IObject, IObjectSurvival
	{
		public const bool ACTIVE_SKILLS_ALWAYS_SUCCEED = false;
		public const bool PASSIVE_SKILLS_ALWAYS_SUCCEED = false;

		#region 公開プロパティ
		public UnitAnimation Anim { get; private set; }
		public Unit3DModel Model { get; private set; }
		public UnitMoveEffect Move { get; private set; }
		public int MyNumber { get; set; }
		public int Hex_Id { get; set; }
		public FORM_POSITION Form {set;get;}

		private ReactiveProperty<UnitParameter> m_UnitParameter;

		public IReadOnlyReactiveProperty<UnitParameter> UnitParameter
		{
			get { return m_UnitParameter; }
		}

		public ushort SoltieWave { get; private set;}

		public void SetSoltieWave(ushort waveValue)
		{
			SoltieWave = waveValue;
		}

		public bool IsWeapon
		{
			get {
				var param = m_UnitParameter.Value;
				return param.fix.card_id > 10000;
			}
		}

		public UnitStatusLabel StatusLabel { get; set; }
		#endregion

		public static void UpdateUnitData(GlobalData.UnitData ud)
		{
		}

		#region ACTIVE_CHARGE（アクティブスキル発動）

		private byte m_ActiveChargeTurn;

		public byte ActiveChargeTurn
		{
			get { return m_ActiveChargeTurn; }
			set { m_ActiveChargeTurn = value; }
		}
		#endregion

		#region SPECIAL_GAUGE（必殺スキル発動ゲージ）

		private ReactiveProperty<byte> m_SpecialChargeValue = new ReactiveProperty<byte>();

		public IReadOnlyReactiveProperty<byte> SpecialChargeValue
		{
			get { return m_SpecialChargeValue; }
		}

		// ゲージ加算
		public void SetSkillSPGauge(int add)
		{
			m_SpecialChargeValue.Value += (byte)add;
			if (m_SpecialChargeValue.Value > 100)
			{
				m_SpecialChargeValue.Value = (byte)100;
			}
		}

		public void ResetSkillSPGauge()
		{
			m_SpecialChargeValue.Value = 0;
		}
		#endregion

		#region PENDING_ABILITIES (発動が保留になっているアクティブスキルのアビリティ)

		private readonly List<ABILITY> m_PendingAbilities = new List<ABILITY>();

		/// <summary>
		/// Keeps each ability at most once, so one RemovePendingAbility call is enough to clear it.
		/// </summary>
		public void AddPendingAbility(ABILITY ability)
		{
			if (!m_PendingAbilities.Contains(ability))
			{
				m_PendingAbilities.Add(ability);
			}
		}

		public bool IsPendingAbility(ABILITY ability)
		{
			return m_PendingAbilities.Contains(ability);
		}

		public void RemovePendingAbility(ABILITY ability)
		{
			m_PendingAbilities.RemoveAll((ab) => ab == ability);
		}

		public void ClearPendingAbilities()
		{
			m_PendingAbilities.Clear();
		}
		#endregion

		#region SURVIVAL (生き残る気持ち＝防御スキル)

		private bool m_isCurseDead = false;

		public bool IsCurseDead
		{
			get { return m_isCurseDead; }
		}
		#endregion


		#region ユーティリティ

		public string DebugName { get; private set; }

		public string DebugDesc
		{
			get
			{
				return string.Format("[#{0,2},{1},{2,-5}]", this.MyNumber, this.Side, this.DebugName);
			}
		}

		public string LongDebugDesc
		{
			get
			{
				return string.Format("{0} ({1},{2},{3}))", DebugDesc, this.Form, this.m_UnitParameter.Value.fix.terrain, this.m_UnitParameter.Value.fix.kind);
			}
		}

		public override string ToString()
		{
			return LongDebugDesc;
		}

		#endregion

		#region 初期化
		/// <summary>
		/// Same unit_flag test as UnitAnimation.IsHeiki, but read from the current parameter value.
		/// </summary>
		public bool IsHeiki {get{
				return this.UnitParameter.Value.fix.unit_flag == (byte)eUnitAttribute.HEIKI 
					|| this.UnitParameter.Value.fix.unit_flag == (byte)eUnitAttribute.HEIKI2;
		}}

		public void Initialize(UnitParameter value)
		{
			// Strips "(Clone)" first and then "_set0", so "Knight_set0(Clone)" becomes "Knight";
			// the reverse order would leave "_set0" in place.
			DebugName = name;

			if (DebugName.EndsWith("(Clone)", StringComparison.InvariantCultureIgnoreCase))
			{
				DebugName = DebugName.Substring(0, DebugName.Length - "(Clone)".Length);
			}
			if (DebugName.EndsWith("_set0", StringComparison.InvariantCultureIgnoreCase))
			{
				DebugName = DebugName.Substring(0, DebugName.Length - "_set0".Length);
			}

			m_UnitParameter = new ReactiveProperty<UnitParameter>();
			m_UnitParameter.Value = value;

			Anim = GetComponent<UnitAnimation>();
			Model = GetComponent<Unit3DModel>();
			Move = GetComponent<UnitMoveEffect>();

			// Max HP must be set before HpInitialize, which fills HP to that maximum and computes
			// the ratio from it.
			SetMaxHp(value.fluct.hp);
			HpInitialize();
		}
		// Hex配置前に設定する
		public void AddAllyToBattle(Vector3 setPos, Vector3 addPos)
		{
			// SetPos overwrites the position, so it has to come before AddPos; form_id 0–2 gives
			// FORWARD and 3 or more gives REARGUARD.
			Hex_Id = this.UnitParameter.Value.form_id;

			SetPos(setPos);

			if(this.UnitParameter.Value.form_id < 3)
			{
				Form = FORM_POSITION.FORWARD;
			}
			else if(this.UnitParameter.Value.form_id > 2)
			{
				Form = FORM_POSITION.REARGUARD;
			}

			AddPos(addPos);
		}

		public bool IsOnBattleField
		{
			get { return Form != FORM_POSITION.NONE; }
		}

		// Hex配置後に呼ばれる時用
		public void AfterAddToBattle()
		{
			// Units whose Form is still NONE were never placed by AddAllyToBattle and get no
			// passive effects.
			if (IsOnBattleField)
			{
				ActivatePassiveSkills();
			}
		}

		private void ActivatePassiveSkills()
		{
			var pSkills = new List<PassiveSkillData>();

			AddSkill(pSkills, this.UnitParameter.Value.fluct.passive_skill_id0); // パッシブ1
			// The second passive slot is used only at rare 5 or higher; AddSkill drops any id
			// whose data has skill_id 0.
			if (this.UnitParameter.Value.fix.rare >= 5)
			{
				AddSkill(pSkills, this.UnitParameter.Value.fluct.passive_skill_id1); // パッシブ2
			}
			if (pSkills.Count > 0)
			{
				for (var i = 0; i < pSkills.Count; i++)
				{
					var pSkill = pSkills[i];

					// Skills that trigger before activation always target ALLY_SUPPORTED; others
					// use their own target_act.
					var target = pSkill.attack_timing == ATTACK_TIMING.PRE_ACTIVATE ? TARGET_ACTIVATION.ALLY_SUPPORTED
						: (TARGET_ACTIVATION)pSkill.target_act;
					
						var effectArray = PassiveSkillManager.Instance().GetEffectArray(this, pSkill, this, target);

								foreach (var effectObject in effectArray)
								{
									SkillActivateManager.Instance().Effects.PassiveAdd(this, effectObject, pSkill);
								}
				}
			}
		}

		private void AddSkill(ICollection<PassiveSkillData> pSkills, ushort skillId)
		{
			var pSkill = GlobalData.GetPassiveSkillData(skillId);
			if (pSkill.skill_id > 0)
			{
				pSkills.Add(pSkill);
			}
		}

		// 目標の方向に向く
		public void SetTargetRot(UnitCore target)
		{
			// Turns the transform and then copies the model's resulting rotation into Rot so
			// subscribers follow it.
			transform.LookAt(target.Pos.Value);
			SetRot(this.Model.GetRotation());
		}
		public void SetTargetRot(Vector3 target)
		{
			transform.LookAt(target);
			SetRot(this.Model.GetRotation());
		}
		#endregion

		#region POSITION & ROTATION

		private ReactiveProperty<Vector3> m_Pos = new ReactiveProperty<Vector3>();
		private ReactiveProperty<float> m_Scale = new ReactiveProperty<float>();
		private ReactiveProperty<Vector3> m_Rot = new ReactiveProperty<Vector3>();

		public IReadOnlyReactiveProperty<Vector3> Pos 
		{
			get { return m_Pos; }
		}

		public void SetPos(Vector3 pos)
		{
			// Raises every position by 3 units on Y, so (1,0,2) is stored as (1,3,2).
			m_Pos.Value = pos + new Vector3(0.0f, 3.0f, 0.0f);
		}

		public void AddPos(Vector3 addPos)
		{
			m_Pos.Value += addPos;
		}

		public IReadOnlyReactiveProperty<float> Scale 
		{
			get { return m_Scale; }
		}

		public void SetScale(float sca)
		{
			m_Scale.Value = sca;
		}

		public IReadOnlyReactiveProperty<Vector3> Rot 
		{
			get { return m_Rot; }
		}

		public void SetRot(Vector3 rot)
		{
			m_Rot.Value = rot;
		}

		#endregion

		#region DISPLAY
		private ReactiveProperty<bool> m_IsDisplay = new ReactiveProperty<bool>(true);

		public IReadOnlyReactiveProperty<bool> Display 
		{
			get { return m_IsDisplay; }
		}

		public void IsDisplay(bool Is)
		{
			m_IsDisplay.Value = Is;
		}
		#endregion

		#region SIDE
		private SIDE m_Side;

		public SIDE Side
		{
			get { return m_Side; }
		}

		public void SetSide(SIDE side)
		{
			m_Side = side;
		}
		#endregion

		#region LAYER
		private ReactiveProperty<string> m_Layer = new ReactiveProperty<string>();

		public IReadOnlyReactiveProperty<string> Layer
		{
			get { return m_Layer; }
		}

		public void SetLayer(string str)
		{
			m_Layer.Value = str;
		}
		#endregion

		#region HP
		private ReactiveProperty<ushort> m_Hp = new ReactiveProperty<ushort>();
		private ushort m_MaxHp;
		public bool DamageTaken;

		public IReadOnlyReactiveProperty<ushort> Hp
		{
			get { return m_Hp; }
		}

		public void SetHp(ushort hp)
		{
			// With a ushort this only matches zero; reaching zero also turns survival off.
			if (hp <= 0)
			{
				m_Hp.Value = 0;
				SetSurvival(false);
			}
			else
			{
				m_Hp.Value = hp;
			}

			SetHpRatio(((float)m_Hp.Value) / m_MaxHp);
		}

		private ReactiveProperty<float> m_HpRatio = new ReactiveProperty<float>();

		public IReadOnlyReactiveProperty<float> HpRatio
		{
			get { return m_HpRatio; }
		}
		public void SetHpRatio(float tatio)
		{
			m_HpRatio.Value = tatio;
		}

		private ReactiveProperty<bool> m_Survival = new ReactiveProperty<bool>(true);

		public IReadOnlyReactiveProperty<bool> IsSurvival
		{
			get { return m_Survival; }
		}

		public void SetSurvival(bool Is)
		{
			// Passive effects are toggled only on a real change, so repeated calls with the same
			// value do nothing extra.
			if (m_Survival.Value != Is)
			{
				if (Is)
				{
					SkillActivateManager.Instance().Effects.PassiveEnable(this);
				}
				else
				{
					SkillActivateManager.Instance().Effects.PassiveEnable(this, false);
				}
			}

			m_Survival.Value = Is;
		}

		public ushort MaxHp
		{
			get { return m_MaxHp; }
		}

		public void SetMaxHp(ushort maxHp)
		{
			m_MaxHp = maxHp;
		}

		public void Damage(ushort dmg)
		{
			// The special gauge is charged on every call, even for zero damage; DamageTaken is set
			// only for real damage and is never cleared here.
			ActiveSkillManager.Instance().ChargeSpecialGauge(this, SKILL_GAUGE_UP_STATE.DAMAGE);

			if (dmg > 0)
			{
				DamageTaken = true;
			}

			// The subtraction is done in int, so 30 HP minus 50 damage gives -20 and takes the
			// zero branch instead of wrapping.
			if (m_Hp.Value - dmg > 0)
			{
				SetHp((ushort)(m_Hp.Value - dmg));
			}
			else
			{
				SetHp(0);
				SetSurvival(false);
			}
			SetHpRatio(((float)m_Hp.Value) / m_MaxHp);

			// Taking a hit always removes the FROZEN state.
			SkillActivateManager.Instance().Effects.ActiveRemove(this, ABNORMAL_STATE.FROZEN);
		}

		public bool IsMaxHp()
		{
			return m_Hp.Value >= m_MaxHp;
		}

		public void Recovery(ushort rec)
		{
			// 80 HP plus 50 with a maximum of 100 gives 130, which is clamped to 100.
			ushort tempHp = (ushort)(m_Hp.Value + rec);
			SetHp(tempHp > m_MaxHp ? m_MaxHp : tempHp);
		}

		public void HpInitialize()
		{
			SetHp(m_MaxHp);
		}

		public void Resurrection()
		{
			// Refills HP, revives, shows the unit, resets its active charge turn, fills the gauge
			// (adding 100 always caps at 100), queues its next turn in the active lane, calls
			// ActiveRemove with ABNORMAL_STATE.NONE and re-enables passive effects.
			HpInitialize();
			SetSurvival(true);
			IsDisplay(true);
			m_ActiveChargeTurn = 0;
			SetSkillSPGauge(100);
			ActiveLaneManager.Instance().Model.SetNextTurn(this);
			SkillActivateManager.Instance().Effects.ActiveRemove(this, ABNORMAL_STATE.NONE);
			SkillActivateManager.Instance().Effects.PassiveEnable(this);
		}
		#endregion
	}
}
