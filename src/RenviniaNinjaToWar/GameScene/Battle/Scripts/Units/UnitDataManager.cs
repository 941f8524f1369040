/*
 * Holds one battle's unit rosters and answers the queries that skills, turn flow and UI make about
 * them. CreateUnitData runs as a coroutine: it builds ally parameters from the chosen formation
 * (or two special formations), then enemy parameters from the map data, preloads their sprites and
 * models, creates the unit objects through UnitFactory, and fills the parameter arrays,
 * EnemySaveData and the collider table. Units then move between the sortie and fall-out lists
 * through RegistSoltieUnit and DeleteSoltieUnit, which also keep the ActiveLaneModel in step.
 * Targeting methods always build filtered copies of those lists. The lookup, skill and cleanup
 * methods assume CreateUnitData has finished first.
 */
using UnityEngine;
using Battle.Script.UIs;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.UIs.ActiveLanes;
using Battle.Script.Skills;

namespace Battle.Script.Units
{
    /// <summary>
	/// ユニットデータ管理クラス.
	/// </summary>
    public class UnitDataManager:MonoBehaviour
    {
        /// <summary>インスタンス.</summary>
		private static UnitDataManager s_Instance = null;

        /// <summary>味方データ情報.</summary>
        private UnitParameter[] m_AllyData;
        /// <summary>
        /// Null until CreateUnitData completes; afterwards it holds one entry per ally built from
        /// the formation, in the same order as the units were created.
        /// </summary>
        public UnitParameter[] UnitAllyAry
         { 
             get { return m_AllyData; }
         }
        /// <summary>敵データ情報.</summary>
        private UnitParameter[] m_EnemyData;
        /// <summary>
        /// Null until CreateUnitData completes; entries follow the order of the map's enemy list.
        /// </summary>
        public UnitParameter[] UnitEnemAry
        { 
			get { return m_EnemyData; }
        }
		/// <summary>
		/// Every enemy core created for the map, in map order, whatever its wave, including enemies
		/// that never sortie; IsMapBoss, GetMapBossLv and SettingChara read this array rather than
		/// the sortie list.
		/// </summary>
		public UnitCore[] EnemySaveData { set; get; }

        /// <summary>ユニットリストの配列リスト.</summary>
        private Dictionary<int, BoxCollider> m_UnitColliders = new Dictionary<int, BoxCollider>();
        /// <summary>
        /// Keyed by MyNumber, filled once at the end of CreateUnitData with the allies sortied in
        /// wave 0 plus every enemy; Dictionary.Add throws if a key repeats, so that step must not
        /// run twice on one instance.
        /// </summary>
        public Dictionary<int, BoxCollider> UnitCollider
        {
            get { return m_UnitColliders; }
        }

        /// <summary>出陣中味方ユニットリスト.</summary>
        private List<UnitCore> m_SoltieAllyList = new List<UnitCore>();
        /// <summary>
        /// The live list itself is returned, not a copy, so callers that change it change the
        /// registry.
        /// </summary>
        public List<UnitCore> SoltieAllyList
        { 
            get { return m_SoltieAllyList; } 
        }
        /// <summary>撤退中味方ユニットリスト.</summary>
        private List<UnitCore> m_FallOutAllyList = new List<UnitCore>();
        public List<UnitCore> FallOutAllyList
        {
            get { return m_FallOutAllyList; }
        }
        /// <summary>撤退中敵ユニットリスト.</summary>
        private List<UnitCore> m_FallOutEnemList = new List<UnitCore>();
        public List<UnitCore> FallOutEnemList
        {
            get { return m_FallOutEnemList; }
        }
		/// <summary>出陣中敵ユニットリスト.</summary>
		private List<UnitCore> m_SoltieEnemList = new List<UnitCore>();
		public List<UnitCore> SoltieEnemList
		{
			get { return m_SoltieEnemList; }
		}
        /// <summary>
        /// OnDestroy this instance.
        /// </summary>        
        void OnDestroy()
        {
            // Clears each slot before dropping the array; all checks are null guards, so OnDestroy
            // also works when CreateUnitData never ran.
            if (EnemySaveData != null)
            {
                for (int i = 0; i < EnemySaveData.Length; i++)
                {
                    EnemySaveData[i] = null;
                }
                EnemySaveData = null;
            }
            // The sortie and fall-out lists are set to null here, so any method of this instance
            // called after destruction would fail on them.
            if (m_SoltieAllyList != null)
            {
                for (int i = 0; i< m_SoltieAllyList.Count; i++ )
                {
                    m_SoltieAllyList[i] = null;
                }
                m_SoltieAllyList = null;
            }
            if(m_FallOutAllyList!=null)
            {
                for (int i = 0; i < m_FallOutAllyList.Count; i++ )
                {
                    m_FallOutAllyList[i] = null;
                }
                m_FallOutAllyList = null;
            }
            // Only the registered instance clears the static slot, so a duplicate that Awake
            // destroyed cannot wipe a live singleton.
            if (s_Instance == this) s_Instance = null;
        }
        /// <summary>
        /// 出陣してるボスユニットがいるかどうか
        /// </summary>
        /// <returns>bool.</returns>
        public bool IsSoltieBoss()
        {
            // A unit whose fixed unit_flag is 3 or 4 counts as a boss here; sortied enemies are
            // searched first, then fallen-out ones, so a boss that has already left the field
            // still returns true.
            for (int i = 0; i < m_SoltieEnemList.Count; i++)
            {
                UnitParameter unitParam = m_SoltieEnemList[i].UnitParameter.Value;
                // Both values fail this test only for a boss, so every other unit is skipped.
                if (unitParam.fix.unit_flag != 3 && unitParam.fix.unit_flag != 4)
                    continue;

                return true;
            }
            for (int i = 0; i < m_FallOutEnemList.Count; i++)
            {
                UnitParameter unitParam = m_FallOutEnemList[i].UnitParameter.Value;
                if (unitParam.fix.unit_flag != 3 && unitParam.fix.unit_flag != 4)
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// マップでボスがいたらtrue
        /// </summary>
        /// <returns></returns>
        public bool IsMapBoss()
        {          
            // Reads EnemySaveData, so it sees bosses in later waves that have not sortied yet; it
            // needs CreateUnitData to have finished, or the array is null.
            for (int i = 0; i < EnemySaveData.Length; i++)
            {
                UnitParameter unitParam = EnemySaveData[i].UnitParameter.Value;
                if (unitParam.fix.unit_flag != 3 && unitParam.fix.unit_flag != 4)
                    continue;

                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the level of the first enemy in map order whose unit_flag is 3 or 4, or 0 when
        /// the map has none; with bosses at indices 2 and 5, only index 2's level is returned.
        /// </summary>
        public ushort GetMapBossLv()
        {
            for (int i = 0; i < EnemySaveData.Length; i++)
            {
                UnitParameter unitParam = EnemySaveData[i].UnitParameter.Value;
                if (unitParam.fix.unit_flag != 3 && unitParam.fix.unit_flag != 4)
                    continue;
                return unitParam.fluct.lv;
            }
            return 0;
        }

        /// <summary>
        /// 出陣してるボスユニットが倒れているかどうか
        /// trueで倒れている
        /// </summary>
        /// <returns>bool.</returns>
        public bool IsDeadSurvivalBoss()
        {
			// Only the first sortied boss decides the answer: if it is no longer surviving the
			// result is true, and a second boss is never looked at. With no boss on the field the
			// result is false.
			for (int i = 0; i < m_SoltieEnemList.Count; i++)
			{
				UnitParameter unitParam = m_SoltieEnemList[i].UnitParameter.Value;
                if (unitParam.fix.unit_flag != 3 && unitParam.fix.unit_flag != 4)
                    continue;

				return !m_SoltieEnemList[i].IsSurvival.Value;

			}

			return false;
        }

		/// <summary>
		/// 左右陣営以外に影響されないで、対象となる側の陣営リストを返す.
		/// </summary>
		/// <returns>The side unit list.</returns>
		/// <param name="side">Side.</param>
		public List<UnitCore> CatchSideUnitList(SIDE side, bool isReverse = false)
		{
			// The side is resolved against the caller, and isReverse swaps to the opposing list;
			// any side other than ALLY or ENEM yields null. The returned list is the live one, not
			// a copy.
			if (side == SIDE.ALLY)
				return isReverse == false ? this.SoltieAllyList : this.SoltieEnemList;
			else if (side == SIDE.ENEM)
				return isReverse == false ? this.SoltieEnemList : this.SoltieAllyList;	
			
			return null;
		}
        public List<UnitCore> CatchSideFallOutUnitList(SIDE side, bool isReverse = false)
        {
            // Same mapping as CatchSideUnitList but over the fall-out lists, which hold units that
            // have left the field.
            if (side == SIDE.ALLY)
                return isReverse == false ? this.FallOutAllyList : this.FallOutEnemList;
            else if (side == SIDE.ENEM)
                return isReverse == false ? this.FallOutEnemList : this.FallOutAllyList;

            return null;
        }

		/// <summary>
		/// 自軍陣営から見たスキルで対象となる陣営を返します.
		/// スキル効果で対象となる陣営が分かる.
		/// 特定の陣営に対して(ALL_ENEM、ALL_ALLY)は
		/// 一つの値しか返さないので注意.
		/// NONEを渡された場合NONEが返される.
		/// </summary>
		/// <returns>The side.</returns>
		/// <param name="my">My.</param>
		/// <param name="target">Target.</param>
		public static SIDE TargetSide(SIDE my, SIDE target)
		{
            // A my value other than ALLY is handled the same as ENEM. Example: an enemy unit with
            // a skill aimed at ALLY gets ENEM (its own side), and with any other target gets ALLY;
            // an ally with target ALLY gets ALLY, and otherwise ENEM. The result is therefore
            // always ALLY or ENEM.
            if (my == SIDE.ALLY)
                return (target == SIDE.ALLY) ? SIDE.ALLY : SIDE.ENEM;
            else
                return (target == SIDE.ALLY) ? SIDE.ENEM : SIDE.ALLY;
		}
		/// <summary>
		/// ターゲットリストを作成します.
		/// スキルの設定によってSELFは対象が一つになります。
		/// という具合です.
		/// </summary>
		/// <returns>The target list.</returns>
		/// <param name="target">Target.</param>
		/// <param name="skillSide">スキルの陣営.</param>
		/// <param name="act">対象となるアクティベーション.</param>
		public List<UnitCore> GetTargetList(UnitCore my ,UnitCore target, SIDE skillSide, TARGET_ACTIVATION act,bool isResuscitation)
		{
            // TargetSide only yields ALLY or ENEM, so the Catch methods below never return null
            // here. Resurrection skills pick from fallen-out units, everything else from sortied
            // ones.
            SIDE side = TargetSide(my.Side, skillSide);
            // Copying means the removals below only shape the result and never touch the
            // registry's lists.
            var list = new List<UnitCore>(isResuscitation ? CatchSideFallOutUnitList(side) : CatchSideUnitList(side));

            // ALL keeps the whole copied side list unfiltered.
            if (act == TARGET_ACTIVATION.ALL)
            {
                //コピーリストを返す
            }

            // With a null target, ONCE leaves the list unfiltered; otherwise only the unit whose
            // MyNumber matches the target remains, which gives an empty list if the target is not
            // on that side.
            if (act == TARGET_ACTIVATION.ONCE)
            {
                if (target != null)
                {
                    // Each filter walks backwards so RemoveAt does not shift elements that have
                    // not been visited yet.
                    for (int i = list.Count - 1; i >= 0; --i)
                    {
                        if (list[i].MyNumber != target.MyNumber)
                            list.RemoveAt(i);
                    }
                }
            }

            // Keeps only the caster itself, so the result is empty when the resolved side is not
            // the caster's own or the caster is not in that list.
            if (act == TARGET_ACTIVATION.SELF)
            {
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    if (list[i].MyNumber != my.MyNumber)
                        list.RemoveAt(i);
                }
            }

            // Units whose formation is ALL count as both front and rear, so they survive both the
            // FORWORD and REARGAURD filters.
            if (act == TARGET_ACTIVATION.FORWORD)
            {
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    if (list[i].Form != FORM_POSITION.FORWARD && list[i].Form != FORM_POSITION.ALL)
                        list.RemoveAt(i);
                }
            }

            if (act == TARGET_ACTIVATION.REARGAURD)
            {
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    if (list[i].Form != FORM_POSITION.REARGUARD && list[i].Form != FORM_POSITION.ALL)
                        list.RemoveAt(i);
                }
            }

            // First pass finds the lowest Hp; second pass keeps every unit tied at that value.
            // Example: Hp 30, 12, 12 leaves both units with 12. An empty list stays empty.
            if (act == TARGET_ACTIVATION.MOST_HP_LOW)
            {
                int nHpLow = int.MaxValue;
                int number = 0;
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    if (list[i].Hp.Value < nHpLow)
                    {
                        nHpLow = list[i].Hp.Value;
                        number = i;
                    }
                }

                for (int i = list.Count - 1; i >= 0; --i)
                {
                    if (list[i].Hp.Value != nHpLow)
                        list.RemoveAt(i);
                }
            }

            // With two or more candidates, the target is kept and every other unit is moved into a
            // reserve, from which one is drawn by RandManager and added back; the result holds the
            // target (when it is in the list) plus one random unit. This path reads
            // target.MyNumber, so it needs a non-null target.
            if (act == TARGET_ACTIVATION.ONCE_RANDOM)
            {
                if (list.Count > 1)
                {
                    List<UnitCore> reserveList = new List<UnitCore>();
                    for (int i = list.Count - 1; i >= 0; --i)
                    {
                        if (list[i].MyNumber != target.MyNumber)
                        {
                            reserveList.Add(list[i]);
                            list.RemoveAt(i);
                        }
                    }
                    // RandVal receives the highest index of the reserve list; the value it returns
                    // is used directly as an index into that list.
                    int randomNumber = RandManager.RandVal(reserveList.Count - 1);
                    list.Add(reserveList[randomNumber]);

                    reserveList = null;
                }
            }

            // Unlike ONCE_RANDOM, every unit is removed from the list and only non-target units
            // are kept in reserve, so the result is a single random unit other than the target.
            // One candidate or fewer leaves the list unchanged.
            if (act == TARGET_ACTIVATION.RANDOM)
            {
                if (list.Count > 1)
                {
                    List<UnitCore> reserveList = new List<UnitCore>();
                    for (int i = list.Count - 1; i >= 0; --i)
                    {
                        if (list[i].MyNumber != target.MyNumber)
                            reserveList.Add(list[i]);

                        list.RemoveAt(i);
                    }
                    int randomNumber = RandManager.RandVal(reserveList.Count - 1);
                    list.Add(reserveList[randomNumber]);

                    reserveList = null;
                }
            }

            // A caster in the ALL formation keeps every unit. Otherwise units in the caster's own
            // formation row, plus units in ALL, are kept.
            if (act == TARGET_ACTIVATION.SAMEFORM)
            {
                if (my.Form != FORM_POSITION.ALL)
                {
                    for (int i = list.Count - 1; i >= 0; --i)
                    {
                        if (!(list[i].Form == my.Form || list[i].Form == FORM_POSITION.ALL))
                            list.RemoveAt(i);
                    }
                }
            }

            return list;
		}
		/// <summary>
		/// 対象選別用のリスト.
		/// 取得ではなく、選別時に使われる
		/// </summary>
		/// <returns>The select list.</returns>
		/// <param name="my">My.</param>
		/// <param name="skillSide">Skill side.</param>
		/// <param name="act">Act.</param>
		public List<UnitCore> GetSelectList(UnitCore my ,SIDE skillSide, TARGET_ACTIVATION act, bool isResuscitation = false)
		{
			// Builds the candidates offered for selection, using the same side resolution and
			// copying as GetTargetList; ALL, ONCE and ONCE_RANDOM leave the whole side list, since
			// the player has not picked yet.
			SIDE side = TargetSide(my.Side,skillSide);
            var list = new List<UnitCore>(isResuscitation ? CatchSideFallOutUnitList(side) : CatchSideUnitList(side));

			if(act == TARGET_ACTIVATION.ALL)
			{
			}

			if(act == TARGET_ACTIVATION.ONCE)
			{
			}

			if(act == TARGET_ACTIVATION.SELF)
			{
				// SELF, FORWORD, REARGAURD and MOST_HP_LOW filter exactly as in GetTargetList;
				// RANDOM and SAMEFORM have no branch here and return the full side list.
				for(int i=list.Count - 1; i >= 0;--i)
				{
                    if (list[i].MyNumber != my.MyNumber)
						list.RemoveAt(i);
				}
			}

			if(act == TARGET_ACTIVATION.FORWORD)
			{
				for(int i=list.Count - 1; i >= 0;--i)
				{
					if (list[i].Form != FORM_POSITION.FORWARD && list[i].Form != FORM_POSITION.ALL)
						list.RemoveAt(i);
				}
			}

			if(act == TARGET_ACTIVATION.REARGAURD)
			{
				for(int i=list.Count - 1; i >= 0;--i)
				{
					if (list[i].Form != FORM_POSITION.REARGUARD && list[i].Form != FORM_POSITION.ALL)
						list.RemoveAt(i);
				}
			}

			if(act == TARGET_ACTIVATION.MOST_HP_LOW)
			{
                int nHpLow = int.MaxValue;
				int number = 0;
				for(int i=list.Count - 1; i >= 0;--i)
				{
					if( list[i].Hp.Value < nHpLow)
					{
						nHpLow = list[i].Hp.Value;
						number = i;
					}
				}

                for(int i=list.Count - 1; i >= 0;--i)
				{
					if( list[i].Hp.Value != nHpLow)
						list.RemoveAt(i);
				}
			}

			if(act == TARGET_ACTIVATION.ONCE_RANDOM)
			{
			}
			
			return list;
		}
		/// <summary>
		///対象リストから除外[真へのTARGETALLODER用]
		/// </summary>
		/// <returns>The unit other list.</returns>
		/// <param name="list">List.</param>
		public List<UnitCore> GetUnitOtherList(List<UnitCore> list ,bool isResuscitation)
		{
			
			// Returns the units on the same side as the given list that are not in it, taken from
			// the fall-out or sortie registry according to isResuscitation. The side is read from
			// the first element, so all entries are expected to share one side.
			List<UnitCore> otherList =new List<UnitCore>();
			
			// An empty input has no side to read, so an empty result is returned at once.
			if(list.Count == 0)
            {
                return otherList;
            }
			
			List<UnitCore> unitList;
            if (isResuscitation)
                unitList = CatchSideFallOutUnitList(list[0].Side);
            else
                unitList = CatchSideUnitList(list[0].Side);

            // For each registry unit the inner loop either breaks on a MyNumber match or reaches
            // the last index without one and adds the unit. Example: registry A,B,C and list B
            // gives A and C.
            for (int i = 0; i < unitList.Count; i++)
            {
                for (int j = 0; j < list.Count; j++)
                {
					if(unitList[i].MyNumber == list[j].MyNumber)
						break;

					if(j == list.Count-1)
						otherList.Add(unitList[i]);
				}
            }
            
            return otherList;
		}
        /// <summary>
        /// The next turn may begin only when every sortied unit on both sides is in the POSTUREATK
        /// motion state; the first unit in any other state returns false. Empty lists count as
        /// ready.
        /// </summary>
        public bool UnitNextTurnReady()
        {
            for(int i = 0; i < SoltieAllyList.Count; i++)
            {
                if (!SoltieAllyList[i].Anim.IsState(MOTION_STATE.POSTUREATK))
                    return false;
            }

            for (int i = 0; i < SoltieEnemList.Count; i++)
            {
                if (!SoltieEnemList[i].Anim.IsState(MOTION_STATE.POSTUREATK))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Forces every sortied unit that is not already in POSTUREATK into it, which afterwards
        /// makes UnitNextTurnReady true; units already there are left alone so their animation is
        /// not restarted.
        /// </summary>
        public void UnitStaticClear()
        {
            for (int i = 0; i < SoltieAllyList.Count; i++)
            {
                if (!SoltieAllyList[i].Anim.IsState(MOTION_STATE.POSTUREATK))
                    SoltieAllyList[i].Anim.AnimSetting(MOTION_STATE.POSTUREATK);
            }

            for (int i = 0; i < SoltieEnemList.Count; i++)
            {
                if (!SoltieEnemList[i].Anim.IsState(MOTION_STATE.POSTUREATK))
                    SoltieEnemList[i].Anim.AnimSetting(MOTION_STATE.POSTUREATK);
            }
        }
		/// <summary>
		/// 単に単数対照のCatchSidSkillTargetList
		/// </summary>
		/// <returns>The side skill target.</returns>
		/// <param name="myUnit">My unit.</param>
		/// <param name="targetUnit">Target unit.</param>
		/// <param name="dataCore">Data core.</param>
		public List<UnitCore> GetSkillTargetArray(UnitCore myUnit, UnitCore targetUnit, ActiveSkillDataCore[] dataCore)
		{
            // Concatenates the targets of every skill entry, so a unit hit by several entries
            // appears once per entry.
            List<UnitCore> skillTarget = new List<UnitCore>();
		
			for(int i = 0; i<dataCore.Length;i++)
			{
				// Entries whose status_sys is RESUSCITATION choose from fallen-out units instead
				// of sortied ones.
				List<UnitCore> targetArray = GetTargetList(myUnit, targetUnit, dataCore[i].side, dataCore[i].target_act, dataCore[i].status_sys == STATUS_SYS.RESUSCITATION);
				if(dataCore[i].target_other == TARGET_OTHER.ATTACK_TARGET)
				{
					// For ATTACK_TARGET entries, the rest of that side's sortied units are
					// appended, so the entry covers the whole sortied side: chosen targets first,
					// then the others.
					List<UnitCore> others =GetUnitOtherList(targetArray,false);
					targetArray.AddRange(others);
				}
				
				skillTarget.AddRange(targetArray);
			}
			
			return skillTarget;
		}
        /// <summary>
        /// True as soon as the given side has any unit in its fall-out list; side is resolved as in
        /// CatchSideFallOutUnitList, so ALLY or ENEM must be passed or the list is null.
        /// </summary>
        public bool IsDeadAlly(SIDE side)
        {
            var list = CatchSideFallOutUnitList(side);
            if (list.Count > 0)
                return true;

            return false;
        }
        /// <summary>
        /// True when any sortied unit of the side has an HpRatio above zero; an empty side gives
        /// false.
        /// </summary>
        public bool IsDmgAlly(SIDE side)
        {
            var list = CatchSideUnitList(side);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].HpRatio.Value > 0f)
                    return true;
            }
            return false;
        }
		/// <summary>
		/// 戦場にユニットをが出てきたら登録
		/// </summary>
		/// <param name="unit">Unit.</param>
		public void RegistSoltieUnit(UnitCore unit)
		{
			// Moves the unit onto the field: it joins its side's sortie list and leaves the
			// fall-out list, where Remove does nothing if it was never there. Add does not check
			// for duplicates, so a unit already sortied must not be registered again.
			if(unit.Side == SIDE.ALLY)
			{
				m_SoltieAllyList.Add(unit);
				m_FallOutAllyList.Remove(unit);
			}
			else
			{
				m_SoltieEnemList.Add(unit);
				m_FallOutEnemList.Remove(unit);
			}
			
			// Each sortied unit also gets a place in the active lane, placed by its attack speed
			// and flagged as ally or enemy.
			Battle.Script.UIs.ActiveLanes.ActiveLaneModel model = ActiveLaneManager.Instance().Model;
			model.AddUnit(unit, unit.UnitParameter.Value.fluct.atk_speed, unit.Side == SIDE.ALLY);
		}
        public void DeleteFallOutUnits()
        {
            // Empties the enemy fall-out list of units whose side is ENEM, walking backwards so
            // RemoveAt does not skip entries.
            for (int i = m_FallOutEnemList.Count - 1; i >= 0; i--)
            {
                if (m_FallOutEnemList[i].Side == SIDE.ENEM)
                {
                    m_FallOutEnemList.RemoveAt(i);
                }
            }
        }
		/// <summary>
		/// 戦場から離れたら登録
		/// </summary>
		/// <param name="unit">Unit.</param>
		public void DeleteSoltieUnit(UnitCore unit)
		{
			// Reverse of RegistSoltieUnit: the unit leaves its sortie list, joins the fall-out
			// list and is dropped from the active lane.
			if(unit.Side == SIDE.ALLY)
			{
				m_SoltieAllyList.Remove(unit);
				m_FallOutAllyList.Add(unit);
			}
			else
			{
				m_SoltieEnemList.Remove(unit);
				m_FallOutEnemList.Add(unit);
			}
			
			ActiveLaneManager.Instance().Model.RemoveUnit(unit);
		}
		/// <summary>
		/// Unlike CatchSideUnitList, any side that is not ALLY, NONE included, gives the enemy
		/// list, never null.
		/// </summary>
		public List<UnitCore> GetSoltieUnitList(SIDE side)
		{
			if(side == SIDE.ALLY)
				return m_SoltieAllyList;
			else
				return m_SoltieEnemList;
		}
		/// <summary>
		/// Searches only sortied units, allies before enemies, and returns null when no sortied
		/// unit has that MyNumber.
		/// </summary>
		public UnitCore GetSoltieUnitCore(int myNumber)
		{
			for(int i=0;i<m_SoltieAllyList.Count;i++)
			{
				if(m_SoltieAllyList[i].MyNumber == myNumber)
					return m_SoltieAllyList[i];
			}
			for(int i=0;i<m_SoltieEnemList.Count;i++)
			{
				if(m_SoltieEnemList[i].MyNumber == myNumber)
					return m_SoltieEnemList[i];
			}
			return null;
		}
		public List<UnitCore> GetFallOutUnitList(SIDE side)
		{
			if(side == SIDE.ALLY)
				return m_FallOutAllyList;
			else
				return m_FallOutEnemList;
		}
		
		/// <summary>
		/// Finds the sortied unit of a side standing on a hex; the first match in list order wins,
		/// and null means the hex is empty.
		/// </summary>
		public UnitCore GetSoltieUnitCore(SIDE side, int hex_id)
		{
			List<UnitCore> list = GetSoltieUnitList(side);
			for(int i=0;i< list.Count;i++)
				if(list[i].Hex_Id == hex_id)
					return list[i];
			
			return null;
		}
		/// <summary>
		/// Same hex lookup as the sortie version, over the fall-out list, so it can find a unit
		/// that has already left the field.
		/// </summary>
		public UnitCore GetFalloutUnitCore(SIDE side, int hex_id)
		{
			List<UnitCore> list = GetFallOutUnitList(side);
			for(int i=0;i< list.Count;i++)
				if(list[i].Hex_Id == hex_id)
					return list[i];
			
			return null;
		}
		
		/// <summary>
		/// Searches sortied allies, sortied enemies, fallen-out allies and fallen-out enemies in
		/// that order. Enemies created in a later wave that have not sortied are in none of these
		/// lists, so null is returned for them.
		/// </summary>
		public UnitCore GetUnitCore(int myNumber)
		{
			for(int i=0;i<m_SoltieAllyList.Count;i++)
			{
				if(m_SoltieAllyList[i].MyNumber == myNumber)
					return m_SoltieAllyList[i];
			}
			for(int i=0;i<m_SoltieEnemList.Count;i++)
			{
				if(m_SoltieEnemList[i].MyNumber == myNumber)
					return m_SoltieEnemList[i];
			}
			for(int i=0;i<m_FallOutAllyList.Count;i++)
			{
				if(m_FallOutAllyList[i].MyNumber == myNumber)
					return m_FallOutAllyList[i];
			}
			for(int i=0;i<m_FallOutEnemList.Count;i++)
			{
				if(m_FallOutEnemList[i].MyNumber == myNumber)
					return m_FallOutEnemList[i];
			}
			return null;
		}

        /// <summary>
        /// Shows or hides every sortied unit on both sides; fallen-out units and enemies still
        /// waiting for their wave are untouched.
        /// </summary>
        public void UnitDisplayPros(bool isActive)
        {
            for (int i = 0; i < m_SoltieAllyList.Count; i++)
            {
                m_SoltieAllyList[i].IsDisplay(isActive);
            }

            for (int i = 0; i < m_SoltieEnemList.Count; i++)
            {
                m_SoltieEnemList[i].IsDisplay(isActive);
            }
        }

        /// <summary>
        /// Checks both parameter arrays, so it needs CreateUnitData to have finished. A unit
        /// matches when its terrain equals the given one, its rare is 6 and its special skill id is
        /// above UnitDefinition.SPECIAL_SKILL_ID; the first match returns true.
        /// </summary>
        public bool IsBattleMemberHaveSpecialSkill(TERRAIN terrain)
        {
            for (int i = 0; i < UnitAllyAry.Length; i++)
            {
                if (UnitAllyAry[i].fix.terrain == terrain &&
                    UnitAllyAry[i].fix.rare == 6 &&
                    UnitAllyAry[i].fluct.skill_id_sp > UnitDefinition.SPECIAL_SKILL_ID)
                        return true;
            }

            for (int i = 0; i < UnitEnemAry.Length; i++)
            {
                if(UnitEnemAry[i].fix.terrain == terrain &&
                    UnitEnemAry[i].fix.rare == 6 &&
                    UnitEnemAry[i].fluct.skill_id_sp > UnitDefinition.SPECIAL_SKILL_ID)
						return true;
            }
            return false;
        }

        /// <summary>
        /// Must complete before the lookup, skill and status methods are used. Each pass counts the
        /// slots first and then fills an array of exactly that size, so the skip conditions in the
        /// counting and filling loops must stay identical or the indices overrun.
        /// </summary>
        public IEnumerator CreateUnitData(GlobalData.BattleMapData mapData)
		{
            UnitParameter[] data = null;
            // The special branch builds allies from two saved formations chosen by the two special
            // formation indices; each formation's index (0 or 1) is stored as
            // special_exercises_index and later used as that unit's sortie wave.
            if(GlobalData.m_PreBattleData.is_special)
            {
                List<GlobalData.UserFormationData> listUserForm = GlobalData.GetUserFormationData();
                if(listUserForm != null)
                {
                    int len = 0;
                    List <GlobalData.UserFormationData> listSpecialForm = new List<GlobalData.UserFormationData>();
                    listSpecialForm.Add(listUserForm[GlobalData.m_PreBattleData.special_formation_index0]);
                    listSpecialForm.Add(listUserForm[GlobalData.m_PreBattleData.special_formation_index1]);
                    // In each formation, the first empty slot (pcard_id 0) takes that formation's
                    // friend unit, and at most one per formation. Example: pcard_id {5,0,7,0,0}
                    // with a friend gives 3 units, since slots 0, 1 (the friend) and 2 count and
                    // later empty slots are skipped.
                    for (int i = 0; i < listSpecialForm.Count; i++)
                    {
                        bool isFriendSet = false;
                        for (int j = 0; j < listSpecialForm[i].pcard_id.Length; j++)
                        {
                            bool isFriend = false;
                            if (GlobalData.m_PreBattleData.friend_unit != null)
                            {
                                if (GlobalData.m_PreBattleData.friend_unit[i] != null && listSpecialForm[i].pcard_id[j] == 0ul && isFriendSet == false)
                                {
                                    isFriend = true;
                                    isFriendSet = true;
                                }
                            }

                            if (listSpecialForm[i].pcard_id[j] == 0ul && isFriend == false)
                                continue;

                            ++len;
                        }
                    }
                    data = new UnitParameter[len];
                    len = 0;
                    // Filling pass: repeats the counting pass's friend rule so len advances
                    // exactly as it did while counting.
                    for (int i = 0; i < listSpecialForm.Count; i++)
                    {
                        bool isFriendSet = false;
                        for (int j = 0; j < listSpecialForm[i].pcard_id.Length; j++)
                        {
                            ulong friend_user_id = 0ul;
                            GlobalData.UnitData friendData = null;
                            if (GlobalData.m_PreBattleData.friend_unit != null)
                            {
                                if (GlobalData.m_PreBattleData.friend_unit[i] != null && listSpecialForm[i].pcard_id[j] == 0ul && isFriendSet == false)
                                {
                                    friendData = GlobalData.m_PreBattleData.friend_unit[i];
                                    friend_user_id = GlobalData.m_PreBattleData.friend_user_id[i];
                                    isFriendSet = true;
                                }
                            }
                            if (listSpecialForm[i].pcard_id[j] == 0ul && friendData == null)
                                continue;

                            GlobalData.UnitData unit = null;
                            if (friendData != null)
                            {
                                unit = friendData;
                            }
                            else
                            {
                                unit = GlobalData.GetUnitData(listSpecialForm[i].pcard_id[j]);
                            }

                            if(SceneManager.IsCreateInstance() == false)
                            {
                                GlobalData.GetUnitBattleSlotIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id, 0u);
                                GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id, 0u);
                            }
                            data[len] = new UnitParameter();
                            // form_id keeps the slot within its formation, while array_index is
                            // the unit's position across both formations.
                            data[len].form_id = j;
                            data[len].array_index = len;
                            data[len].friend_user_id = friend_user_id;
                            data[len].pcard_id = unit.pcard_id;
                            data[len].fix.card_id = unit.card_id;
                            data[len].fix.rare = unit.rare;
                            data[len].fix.name = unit.name;
                            data[len].fix.kind = unit.weapon;
                            data[len].fix.terrain = unit.terrain;
                            data[len].fix.attack = unit.attack_kind;
                            data[len].fix.attackEffect = unit.attack_effect;
                            data[len].fix.equip_pcostume_id = (uint)unit.equip_pcostume_id;
                            data[len].fluct.lv = GlobalData.GetUnitLv(unit.exp);
                            data[len].fluct.hp = GlobalData.GetUnitHp(unit, GlobalData.GetUnitLv(unit.exp));
                            data[len].fluct.attack = GlobalData.GetUnitAtk(unit, GlobalData.GetUnitLv(unit.exp));
                            data[len].fluct.defence = GlobalData.GetUnitDef(unit, GlobalData.GetUnitLv(unit.exp));
                            data[len].fluct.avoid = GlobalData.GetUnitAvoid(unit, GlobalData.GetUnitLv(unit.exp));
                            data[len].fluct.luck = GlobalData.GetUnitLuck(unit, GlobalData.GetUnitLv(unit.exp));
                            data[len].fluct.critical = GlobalData.GetUnitCritical(unit);
                            data[len].fluct.atk_speed = GlobalData.GetUnitSpeed(unit);
                            data[len].fluct.skill_id0 = unit.skill_id0;
                            data[len].fluct.skill_lv0 = unit.skill_lv0;
                            data[len].fluct.skill_id1 = unit.skill_id1;
                            data[len].fluct.skill_lv1 = unit.skill_lv1;
                            data[len].fluct.skill_id_sp = unit.skill_id_sp;
                            data[len].fluct.skill_lv_sp = unit.skill_lv_sp;
                            data[len].fluct.passive_skill_id0 = unit.passive_skill_id0;
                            data[len].fluct.passive_skill_id1 = unit.passive_skill_id1;
                            data[len].special_exercises_index = i;
                            data[len].pcostume_id = (uint)unit.equip_pcostume_id;

                            // While a tutorial step is active, the stats computed from level are
                            // replaced by fixed tutorial values taken by ally index.
                            if (GlobalData.GetUserData().tutorial_step != 0)
                            {
                                GlobalData.TutorialUnitData unit_param = GlobalData.GetTutorialUnitData((byte)len);
                                data[len].fluct.hp = unit_param.hp;
                                data[len].fluct.attack = unit_param.atk;
                                data[len].fluct.defence = unit_param.def;
                                data[len].fluct.avoid = unit_param.avoid;
                                data[len].fluct.luck = unit_param.luck;
                                data[len].fluct.atk_speed = unit_param.atk_speed;
                                data[len].fluct.critical = unit_param.critical;
                            }

                            ++len;
                        }
                    }
                }
            }
            else
            {
                // The normal branch uses the forward formation, or the exercise formation when
                // is_exercises is set. A null formation gives a zero-length ally array.
                GlobalData.UserFormationData formData = GlobalData.GetUserFormationForwardData();
                if(GlobalData.m_PreBattleData.is_exercises)
                {
                    formData = null;
                    formData = GlobalData.GetUserFormationExercisesData();
                }
                int len = 0;
				if (formData != null)
				{
					// friend_unit is indexed by formation slot, and outside exercises a friend in
					// slot i counts even when that slot holds a card. Example: pcard_id
					// {11,0,0,22,0} with no friends gives 2 units.
					for (int i = 0; i < formData.pcard_id.Length; i++)
					{
						bool isFriend = false;
						if (GlobalData.m_PreBattleData.friend_unit != null)
						{
							if (GlobalData.m_PreBattleData.friend_unit[i] != null && GlobalData.m_PreBattleData.is_exercises == false)
								isFriend = true;
						}

						if (formData.pcard_id[i] == 0ul && isFriend == false)
							continue;

						++len;
					}
				}
                data = new UnitParameter[len];
                len = 0;
				if (formData != null)
				{
					for (int i = 0; i < formData.pcard_id.Length; i++)
					{
						ulong friend_user_id = 0ul;
						GlobalData.UnitData friendData = null;
						// A friend in slot i takes priority over the card in that slot; exercises
						// never use friends.
						if (GlobalData.m_PreBattleData.friend_unit != null)
						{
							if (GlobalData.m_PreBattleData.friend_unit[i] != null && GlobalData.m_PreBattleData.is_exercises == false)
							{
								friendData = GlobalData.m_PreBattleData.friend_unit[i];
								friend_user_id = GlobalData.m_PreBattleData.friend_user_id[i];
							}
						}
						if (formData.pcard_id[i] == 0ul && friendData == null)
							continue;

						GlobalData.UnitData unit = null;
						if (friendData != null)
						{
							unit = friendData;
						}
						else
						{
							unit = GlobalData.GetUnitData(formData.pcard_id[i]);
						}

						if (SceneManager.IsCreateInstance() == false)
						{
							GlobalData.GetUnitBattleSlotIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id, 0u);
							GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id, 0u);
						}
						data[len] = new UnitParameter();
						// form_id is the slot index, so gaps remain: in the example above the two
						// units get form_id 0 and 3 and array_index 0 and 1.
						data[len].form_id = i;
						data[len].array_index = len;
						data[len].pcard_id = unit.pcard_id;
						data[len].friend_user_id = friend_user_id;
						data[len].fix.card_id = unit.card_id;
						data[len].fix.rare = unit.rare;
						data[len].fix.name = unit.name;
						data[len].fix.unit_flag = unit.otome_flg;
						data[len].fix.kind = unit.weapon;
						data[len].fix.terrain = unit.terrain;
						data[len].fix.attack = unit.attack_kind;
						data[len].fix.attackEffect = unit.attack_effect;
						data[len].fix.equip_pcostume_id = (uint)unit.equip_pcostume_id;
						data[len].fluct.lv = GlobalData.GetUnitLv(unit.exp);
						data[len].fluct.hp = GlobalData.GetUnitHp(unit, GlobalData.GetUnitLv(unit.exp));
						data[len].fluct.attack = GlobalData.GetUnitAtk(unit, GlobalData.GetUnitLv(unit.exp));
						data[len].fluct.defence = GlobalData.GetUnitDef(unit, GlobalData.GetUnitLv(unit.exp));
						data[len].fluct.avoid = GlobalData.GetUnitAvoid(unit, GlobalData.GetUnitLv(unit.exp));
						data[len].fluct.luck = GlobalData.GetUnitLuck(unit, GlobalData.GetUnitLv(unit.exp));
						data[len].fluct.critical = GlobalData.GetUnitCritical(unit);
						data[len].fluct.atk_speed = GlobalData.GetUnitSpeed(unit);
						data[len].fluct.skill_id0 = unit.skill_id0;
						data[len].fluct.skill_lv0 = unit.skill_lv0;
						data[len].fluct.skill_id1 = unit.skill_id1;
						data[len].fluct.skill_lv1 = unit.skill_lv1;
						data[len].fluct.skill_id_sp = unit.skill_id_sp;
						data[len].fluct.skill_lv_sp = unit.skill_lv_sp;
						data[len].fluct.passive_skill_id0 = unit.passive_skill_id0;
						data[len].fluct.passive_skill_id1 = unit.passive_skill_id1;
						// Every unit here starts in wave 0, so all of them are sortied and
						// displayed once created.
						data[len].special_exercises_index = 0;
						data[len].pcostume_id = (uint)unit.equip_pcostume_id;

						if (GlobalData.GetUserData().tutorial_step != 0)
						{
							GlobalData.TutorialUnitData unit_param = GlobalData.GetTutorialUnitData((byte)len);
							data[len].fluct.hp = unit_param.hp;
							data[len].fluct.attack = unit_param.atk;
							data[len].fluct.defence = unit_param.def;
							data[len].fluct.avoid = unit_param.avoid;
							data[len].fluct.luck = unit_param.luck;
							data[len].fluct.atk_speed = unit_param.atk_speed;
							data[len].fluct.critical = unit_param.critical;
						}


                        ++len;
                    }
				}

            }

            //アイコン画像モデル読み込み
            for(int i = 0 ;i < data.Length; i++)
            {
                // Preloads icon, background, frame, slot and damage cut-in art for each ally, then
                // skill art and skill name sprites, before any model is requested.
                GlobalData.GetUnitIconSprite(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                GlobalData.GetUnitIconBgSprite(data[i].fix.rare);
                GlobalData.GetUnitIconFrameSprite(data[i].fix.rare);
                GlobalData.GetUnitBattleSlotIconSprite(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                GlobalData.GetBattleDmgCut(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
            }
            for (int i = 0; i < data.Length; i++)
            {
                GlobalData.GetBattleSkillUnitSprite(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                GlobalData.GetBattleSpecialSkillUnitSprite(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                if (data[i].fluct.skill_id0 != 0)
                {
                    GlobalData.GetBattleSkillNameSprite(data[i].fluct.skill_id0);
                }
                if (data[i].fluct.skill_id1 != 0)
                {
                    GlobalData.GetBattleSkillNameSprite(data[i].fluct.skill_id1);
                }
                if (data[i].fluct.skill_id_sp != 0)
                {
                    GlobalData.GetBattleSpecialSkillNameSprite(data[i].fluct.skill_id_sp);
                }
            }

            // Waits until every ally model has loaded before any ally object is created.
            yield return CreateUnitModel(data);
            
            //数ずれないように
            m_AllyData = new UnitParameter[data.Length];
			for(int i=0;i<m_AllyData.Length;i++)
            {
                m_AllyData[i] = new UnitParameter();
				m_AllyData[i] = data[i];

                // Attack kinds KATANA, YARI, KOBUSI, TUTI, KAMA, SITOTU and DAGEKI give short
                // range; any other kind gives long range. The same rule is applied to enemies
                // below.
                if(m_AllyData[i].fix.attack == ATTACK.KATANA || m_AllyData[i].fix.attack == ATTACK.YARI || m_AllyData[i].fix.attack == ATTACK.KOBUSI
					|| m_AllyData[i].fix.attack == ATTACK.TUTI || m_AllyData[i].fix.attack == ATTACK.KAMA || m_AllyData[i].fix.attack == ATTACK.SITOTU || m_AllyData[i].fix.attack == ATTACK.DAGEKI)
					m_AllyData[i].fix.range_type = RANGE_TYPE.SHORT;
                else
                    m_AllyData[i].fix.range_type = RANGE_TYPE.LONG;

                UnitCore core = UnitFactory.Instance().Create(m_AllyData[i]);

                // One frame passes between creating a unit and setting its wave.
                yield return null;

                // Only wave 0 allies are displayed and registered as sortied. Allies from the
                // second special formation stay hidden and absent from every list until something
                // else registers them.
                core.SetSoltieWave((ushort)data[i].special_exercises_index);
                core.IsDisplay(core.SoltieWave == 0);

                if (core.SoltieWave == 0)
                    RegistSoltieUnit(core);
            }
            //敵データ作成

            data = new UnitParameter[mapData.enem_unit.Length];
			// Enemy parameters come from the map's enemy list. form_id is the map's enemy index,
			// and no friend or formation rules apply.
			for(int i=0;i< data.Length;i++)
			{
				GlobalData.EnemUnitData unit = mapData.enem_unit[i];

                data[i] = new UnitParameter();
				data[i].form_id = unit.enem_index;
				data[i].fix.rare = unit.unit_data.rare;
				data[i].array_index = i;
				data[i].fix.name = unit.unit_data.name;
				data[i].fix.card_id = unit.unit_data.card_id;
				data[i].fix.attackEffect = unit.unit_data.attack_effect;
				data[i].fix.unit_flag = unit.unit_data.otome_flg;
				data[i].fix.kind = unit.unit_data.weapon;
				data[i].fix.terrain = unit.unit_data.terrain;
				data[i].fix.attack = unit.unit_data.attack_kind;
				data[i].fix.equip_pcostume_id = data[i].pcostume_id = (uint)unit.unit_data.equip_pcostume_id;
				data[i].fluct.lv = GlobalData.GetUnitLv(unit.unit_data.exp);
				data[i].fluct.hp = GlobalData.GetUnitHp(unit.unit_data, GlobalData.GetUnitLv(unit.unit_data.exp));
				data[i].fluct.attack = GlobalData.GetUnitAtk(unit.unit_data , GlobalData.GetUnitLv(unit.unit_data.exp));
				data[i].fluct.defence = GlobalData.GetUnitDef(unit.unit_data, GlobalData.GetUnitLv(unit.unit_data.exp));
				data[i].fluct.critical = GlobalData.GetUnitCritical(unit.unit_data);
				data[i].fluct.avoid = GlobalData.GetUnitAvoid(unit.unit_data , GlobalData.GetUnitLv(unit.unit_data.exp));
				data[i].fluct.luck = GlobalData.GetUnitLuck(unit.unit_data, GlobalData.GetUnitLv(unit.unit_data.exp));
				data[i].fluct.atk_speed = GlobalData.GetUnitSpeed(unit.unit_data);
				data[i].fluct.skill_id0 = unit.unit_data.skill_id0;
				data[i].fluct.skill_lv0 = unit.unit_data.skill_lv0;
				data[i].fluct.skill_id1 = unit.unit_data.skill_id1;
				data[i].fluct.skill_lv1 = unit.unit_data.skill_lv1;
				data[i].fluct.skill_id_sp = unit.unit_data.skill_id_sp;
				data[i].fluct.skill_lv_sp = unit.unit_data.skill_lv_sp;
				data[i].fluct.passive_skill_id0 = unit.unit_data.passive_skill_id0;
				data[i].fluct.passive_skill_id1 = unit.unit_data.passive_skill_id1;

				if (GlobalData.GetUserData().tutorial_step != 0)
				{
                    // Enemy tutorial stats are read from tutorial index i + 5, so the first enemy
                    // uses entry 5.
                    byte index = (byte)(i + 5);
					GlobalData.TutorialUnitData unit_param = GlobalData.GetTutorialUnitData(index);
					data[i].fluct.hp = unit_param.hp;
					data[i].fluct.attack = unit_param.atk;
					data[i].fluct.defence = unit_param.def;
					data[i].fluct.avoid = unit_param.avoid;
					data[i].fluct.luck = unit_param.luck;
					data[i].fluct.atk_speed = unit_param.atk_speed;
					data[i].fluct.critical = unit_param.critical;
				}
			}

            for (int i = 0; i < data.Length; i++)
            {
                GlobalData.GetBattleSkillUnitSprite(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                GlobalData.GetBattleSpecialSkillUnitSprite(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                if (data[i].fluct.skill_id0 != 0)
                {
                    GlobalData.GetBattleSkillNameSprite(data[i].fluct.skill_id0);
                }
                if (data[i].fluct.skill_id1 != 0)
                {
                    GlobalData.GetBattleSkillNameSprite(data[i].fluct.skill_id1);
                }
                if (data[i].fluct.skill_id_sp != 0)
                {
                    GlobalData.GetBattleSpecialSkillNameSprite(data[i].fluct.skill_id_sp);
                }
            }
            for (int i = 0; i < data.Length; i++)
            {
                GlobalData.GetUnitBattleSlotIconSprite(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                // Every enemy gets its slot icon preloaded, but the icon, background and damage
                // cut-in are preloaded only for enemies whose card_id is below 10000.
                if (data[i].fix.card_id < 10000u)
                {
                    GlobalData.GetUnitIconSprite(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                    GlobalData.GetUnitIconBgSprite(data[i].fix.rare);
                    GlobalData.GetBattleDmgCut(data[i].fix.card_id, data[i].fix.rare, data[i].fix.equip_pcostume_id, 0u);
                }
            }

            yield return CreateUnitModel(data);

            m_EnemyData = new UnitParameter[data.Length];
            EnemySaveData = new UnitCore[data.Length];
			for(int i=0;i<m_EnemyData.Length;i++)
			{
				m_EnemyData[i] = new UnitParameter();
				m_EnemyData[i] = data[i];


				
				if(m_EnemyData[i].fix.attack == ATTACK.KATANA || m_EnemyData[i].fix.attack == ATTACK.YARI || m_EnemyData[i].fix.attack == ATTACK.KOBUSI
					|| m_EnemyData[i].fix.attack == ATTACK.TUTI || m_EnemyData[i].fix.attack == ATTACK.KAMA || m_EnemyData[i].fix.attack == ATTACK.SITOTU || m_EnemyData[i].fix.attack == ATTACK.DAGEKI)
					m_EnemyData[i].fix.range_type = RANGE_TYPE.SHORT;
				else
					m_EnemyData[i].fix.range_type = RANGE_TYPE.LONG;
				

				// Enemies are created hidden and are not registered; they are stored in
				// EnemySaveData with their map wave and only sortie when registered later.
				UnitCore core =  UnitFactory.Instance().CreateEnemy(m_EnemyData[i]);
                core.SetSoltieWave(mapData.enem_unit[i].wave);
                EnemySaveData[i] = core;
				core.IsDisplay(false);
                yield return null;
            }

            // Only allies already sortied get colliders here, while every enemy does, whatever its
            // wave.
            for (int i = 0; i < SoltieAllyList.Count; i++)
            {
                m_UnitColliders.Add(SoltieAllyList[i].MyNumber, SoltieAllyList[i].gameObject.GetComponent<BoxCollider>());

            }
            for (int i = 0; i < EnemySaveData.Length; i++)
            {
                m_UnitColliders.Add(EnemySaveData[i].MyNumber, EnemySaveData[i].gameObject.GetComponent<BoxCollider>());

            }
            
        }


        /// <summary>
		/// 状態効果アイコンからユニット情報のクラスへの参照を設定
		/// </summary>
		public void SettingChara()
		{
            
            // Hands each unit to its UnitStatusEffect component so the status icons can read it.
            // This needs CreateUnitData to have finished, and covers sortied allies and every
            // enemy, not allies waiting for a later wave.
            for (int i = 0; i < m_SoltieAllyList.Count; i++)
            {
                UnitStatusEffect statusEffect = m_SoltieAllyList[i].GetComponent<UnitStatusEffect>();
                statusEffect.Init(m_SoltieAllyList[i]);
            }
            for (int i = 0; i < EnemySaveData.Length; i++)
            {
                UnitStatusEffect statusEffect = EnemySaveData[i].GetComponent<UnitStatusEffect>();
                statusEffect.Init(EnemySaveData[i]);
            }
        }
        /// <summary>
        /// Requests one unit's model and waits for GlobalData.LoadSDModel to finish.
        /// </summary>
        private IEnumerator CreateUnitModel(UnitParameter data)
        {
			GlobalData.GetSDModel(data.fix.card_id, data.fix.rare, data.pcostume_id, 0u);
            yield return GlobalData.LoadSDModel();
        }
        /// <summary>
        /// Loads models one at a time: each request is followed by waiting for LoadSDModel before
        /// the next unit is requested.
        /// </summary>
        private IEnumerator CreateUnitModel(UnitParameter[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                GlobalData.GetSDModel(data[i].fix.card_id, data[i].fix.rare, data[i].pcostume_id, 0u);
                yield return GlobalData.LoadSDModel();
            }
        }
        /// <summary>
        /// The first instance to wake becomes the singleton; any later one destroys only this
        /// component, not its GameObject.
        /// </summary>
        private void Awake()
        {
            if (s_Instance == null)
                s_Instance = this;
            else
                Destroy(this);
        }
		/// <summary>
		/// Returns null before the first Awake and after the registered instance is destroyed.
		/// </summary>
		public static UnitDataManager Instance()
        {
            return s_Instance;
        }
	}
}
