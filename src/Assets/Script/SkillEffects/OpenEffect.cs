/*
 * Keeps a battle's effect state in two lists. Passive holds registered passive skills, which are
 * switched on and off but never counted down. Active holds effects that apply now: timed ones from
 * ActivateEffect and AlwaysPassiveEffect entries derived from passives. Most changes to Active are
 * followed by PassiveEffectRefresh, which re-derives the always-on entries and drops effects on
 * dead or debuff-immune receivers. Each addition or removal in Active raises OnActiveEvent after
 * the list has changed, so handlers that sum the list see the new state.
 */
using Battle.Script.Skills;
using Battle.Script.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle.Script.SkillEffects
{
    /// <summary>
    /// 発動中の効果を管理する。
    /// </summary>
    public class OpenEffects
    {
        /// <summary>
        /// Raised by DoPassiveEvent, which PassiveEffect.SetEnable calls on each real change of its
        /// enabled state; handlers run before the refresh.
        /// </summary>
        public PassiveEventHandler OnPassiveEvent;
        /// <summary>
        /// Raised after an entry is added to or removed from Active, never before.
        /// </summary>
        public ActiveEventHandler OnActiveEvent;

        public OpenEffects(SkillActivateManager manager)
        {
            Manager = manager;

            Passive = new List<PassiveEffect>();
            Active = new List<ActiveEffect>();
        }

        public SkillActivateManager Manager { get; private set; }

        /// <summary>
        /// パッシブ効果として設定されているスキル
        /// カウントダウンは行わない。
        /// </summary>
        public List<PassiveEffect> Passive { get; protected set; }

        /// <summary>
        /// パッシブ効果のイベントを発動する。
        /// </summary>
        public void DoPassiveEvent(PassiveEventArgs e)
        {
            if (OnPassiveEvent != null) OnPassiveEvent(e);
            // Running the refresh after the handlers lets it see any state they changed.
            PassiveEffectRefresh();
        }

        /// <summary>
        /// パッシブ効果を登録する。
        /// 同じ activator-receiver-skill をもつパッシブスキルが
        /// すでに存在していたら、同じものは存在しないはず、として
        /// そのパッシブスキルは有効にして終わりにする。
        /// </summary>
        public void PassiveAdd(UnitCore activator, UnitCore receiver, PassiveSkillData pskill)
        {
            // Duplicates are matched by reference on activator, receiver and skill data. A match
            // is only re-enabled, which does nothing if it is already enabled.
            for (int i = 0; i < Passive.Count; i++)
            {
                PassiveEffect item = Passive[i];
                if (item.Activator == activator &&
                    item.Receiver == receiver &&
                    item.Data == pskill)
                {
                    item.SetEnable(true);
                    return;
                }
            }
            // Added to Passive before SetEnable so that the refresh triggered by the enable event
            // finds it and can create its always-on active entry.
            PassiveEffect eff = new PassiveEffect(this, activator, receiver, pskill);
            Passive.Add(eff);
            eff.SetEnable(true);
        }

        /// <summary>
        /// Affects every passive where the unit is either activator or receiver. Disabling also
        /// removes their always-on active entries through SetEnable.
        /// </summary>
        public void PassiveEnable(UnitCore unitcore, bool enable = true)
        {
            for (int i = 0; i < Passive.Count; i++)
            {
                PassiveEffect item = Passive[i];
                if (item.Activator == unitcore || item.Receiver == unitcore)
                {
                    item.SetEnable(enable);
                }
            }
        }

        public void PassiveClear()
        {
            // Each passive is disabled before the list is cleared so that its always-on entries
            // leave Active with ActiveRemoved events; Clear alone would leave them in place.
            for (int i = 0; i < Passive.Count; i++)
            {
                Passive[i].SetEnable(false);
            }
            Passive.Clear();
        }

        /// <summary>
        /// パッシブ効果からアクティブ効果を登録する。
        /// </summary>
        /// <remarks>
        /// 常に継続して発動する効果は、先頭に発動しているものがなければ追加する。
        /// デバフ効果は、デバフを受けないと判定していなければ追加する。
        /// </remarks>
        public void PassiveEffectRefresh()
        {
            // An enabled passive on a living receiver becomes an always-on entry if it is a debuff
            // on a non-immune receiver, or if it is an ALWAYS-timing buff or debuff. An immune
            // receiver's debuff entry is removed. Other enabled buffs are left alone, and disabled
            // passives or dead receivers lose their entry. ActiveAdd ignores duplicates, so
            // repeated refreshes add nothing new.
            foreach (PassiveEffect pskill in Passive)
            {
                if (pskill.Enabled && pskill.Receiver.IsSurvival.Value)
                {
                    if (pskill.IsDebuff)
                    {
                        // デバフ
                        if (IsDebuffImmune(pskill.Receiver))
                        {
                            ActiveRemove(pskill);
                        }
                        else
                        {
                            ActiveAdd(pskill);
                        }
                    }
                    else if (pskill.IsImmediateEffect)
                    {
                        // 常に発動しているバフ/バフデバフ
                        ActiveAdd(pskill);
                    }
                }
                else
                {
                    ActiveRemove(pskill);
                }
            }

            // 不要になったデバフ効果を削除する。
            // 対象が死亡した場合と、耐性スキルがかかっていた場合
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                ActiveEffect eff = Active[i];
                if (!eff.Receiver.IsSurvival.Value ||
                    eff.IsImmunableDebuff && IsDebuffImmune(eff.Receiver))
                {
                    Active.RemoveAt(i);
                    DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveRemoved, eff, this));
                }
            }
        }

        /// <summary>
        /// パッシブスキルが条件を踏んでいるか。
        /// </summary>
        private bool IsPassive(Func<PassiveEffect, bool> test)
        {
            foreach (PassiveEffect pskill in Passive)
            {
                // Disabled passives never satisfy the test.
                if (pskill.Enabled && test(pskill))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ignores Incidence; one enabled match is enough.
        /// </summary>
        public bool IsAbility(UnitCore receiver, ABILITY ability)
        {
            foreach (PassiveEffect pskill in Passive)
            {
                if (pskill.Enabled && pskill.Receiver == receiver
                    && pskill.Data.ability == ability)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// IsPassiveTriggered rolls anew for each matching passive until one succeeds. Two matches
        /// at 50% therefore return true about 75% of the time, and repeated calls can differ.
        /// </summary>
        public bool IsAbilityTriggered(UnitCore receiver, ABILITY ability)
        {
            foreach (PassiveEffect pskill in Passive)
            {
                if (pskill.Enabled && pskill.Receiver == receiver
                    && pskill.Data.ability == ability
                    && pskill.IsPassiveTriggered)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same as the overload above, with attack_timing also required to match.
        /// </summary>
        public bool IsAbilityTriggered(UnitCore receiver, ATTACK_TIMING timing, ABILITY ability)
        {
            foreach (PassiveEffect pskill in Passive)
            {
                if (pskill.Enabled && pskill.Receiver == receiver
                    && pskill.Data.attack_timing == timing
                    && pskill.Data.ability == ability
                    && pskill.IsPassiveTriggered)
                {
                    return true;
                }
            }
            return false;
        }
       
        /// <summary>
        /// 発動中のスキル
        /// カウントダウンしてカウントがゼロになったら消える。
        /// </summary>
        public List<ActiveEffect> Active { get; protected set; }

        private void DoActiveEvent(ActiveEventArgs e)
        {
            if (OnActiveEvent != null) OnActiveEvent(e);
        }

        /// <summary>
        /// Keeps at most one AlwaysPassiveEffect per activator, receiver and eff.Data.Data. If one
        /// exists, nothing is added and no event fires.
        /// </summary>
        private void ActiveAdd(PassiveEffect passive)
        {
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                AlwaysPassiveEffect eff = Active[i] as AlwaysPassiveEffect;
                if (eff != null
                    && eff.Receiver == passive.Receiver && eff.Activator == passive.Activator
                    && eff.Data.Data == passive.Data)
                {
                    return;
                }
            }

            AlwaysPassiveEffect eff0 = new AlwaysPassiveEffect(this,
                passive.Activator, passive.Receiver,
                passive);
            Active.Add(eff0);
            DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveAdded, eff0, this));
        }

        /// <summary>
        /// パッシブスキルが条件を満たさない場合に、
        /// アクティブスキルを削除する。
        /// </summary>
        public void ActiveRemove(PassiveEffect passive)
        {
            // Removes every matching always-on entry, not just the first, and fires ActiveRemoved
            // for each. No refresh follows, because the refresh itself calls this.
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                AlwaysPassiveEffect eff = Active[i] as AlwaysPassiveEffect;
                if (eff != null
                    && eff.Receiver == passive.Receiver && eff.Activator == passive.Activator
                    && eff.Data.Data == passive.Data)
                {
                    Active.RemoveAt(i);
                    DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveRemoved, eff, this));
                }
            }
        }

        /// <summary>
        /// アクティブスキルを削除する。
        /// </summary>
        public void ActiveRemove(UnitCore receiver, BUFF_STATUS buffStatus)
        {
            // Removes timed and always-on entries alike for this receiver and status.
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                ActiveEffect eff = Active[i];
                if (eff.Receiver == receiver && eff.BuffStatus == buffStatus)
                {
                    Active.RemoveAt(i);
                    DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveRemoved, eff, this));
                }
            }
            // Always-on entries removed above whose passive still qualifies are re-created here,
            // each with a new ActiveAdded event, so only timed effects stay gone.
            PassiveEffectRefresh();
        }

        /// <summary>
        /// アクティブスキルを削除する。
        /// </summary>
        public void ActiveRemove(UnitCore receiver, ABNORMAL_STATE state)
        {
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                ActiveEffect eff = Active[i];
                if (eff.Receiver == receiver)
                {
                    if (eff.AbnormalState == state           // 状態一致
                        || state == ABNORMAL_STATE.NONE      // 全異常
                        && eff.IsAbnormal)
                    {
                        Active.RemoveAt(i);
                        DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveRemoved, eff, this));
                    }
                }
            }
            PassiveEffectRefresh();
        }

        /// <summary>
        /// アクティブスキルを削除する。
        /// </summary>
        public void ActiveRemoveDebuffsAndAbnormal(UnitCore receiver)
        {
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                ActiveEffect eff = Active[i];
                if (eff.Receiver == receiver)
                {
                    // IsDebuff comes from each subclass: status_sys for active-skill entries and
                    // ability for passive-skill entries.
                    if (eff.IsAbnormal || eff.IsDebuff)
                    {
                        Active.RemoveAt(i);
                        DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveRemoved, eff, this));
                    }
                }
            }
            PassiveEffectRefresh();
        }

        /// <summary>
        /// Fires ActiveRemoved for each entry, last to first. No refresh runs, so always-on entries
        /// return only at the next refresh.
        /// </summary>
        public void ActiveClear()
        {
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                ActiveEffect eff = Active[i];
                Active.RemoveAt(i);
                DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveRemoved, eff, this));
            }
            Active.Clear();
        }

        private bool IsActive(Func<ActiveEffect, bool> test)
        {
            foreach (ActiveEffect eff in Active)
            {
                if (test(eff)) return true;
            }
            return false;
        }

        /// <summary>
        /// アクティブスキルを発動する。
        /// </summary>
        public void ActivateEffect(UnitCore activator, UnitCore receiver,
            PassiveSkillData data, int currentAdj = 0)
        {
            // No duplicate check: activating the same skill twice gives two entries, and both
            // values count in GetTotalCurrent.
            ActivatedPassiveEffect eff = new ActivatedPassiveEffect(this, activator, receiver, data, currentAdj);
            Active.Add(eff);
            DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveAdded, eff, this));
            PassiveEffectRefresh();
        }

        /// <summary>
        /// アクティブスキルを発動する。
        /// </summary>
        public void ActivateEffect(UnitCore activator, UnitCore receiver,
            ActiveSkillData data, ActiveSkillDataCore core, int currentAdj)
        {
            ActivatedActiveEffect eff = new ActivatedActiveEffect(this, activator, receiver, data, core, currentAdj);
            Active.Add(eff);
            DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveAdded, eff, this));
            PassiveEffectRefresh();
        }

        /// <summary>
        /// 自分のターンの開始時に呼び出される。
        /// </summary>
        public void TurnUpdate(UnitCore receiver)
        {
            // Only this receiver's entries count down. An entry that IsExpired reports as done is
            // removed at once, walking backward so removal does not skip entries.
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                ActiveEffect eff = Active[i];
                if (eff.Receiver == receiver)
                {
                    eff.TurnDeIncrement();
                    if (eff.IsExpired)
                    {
                        Active.RemoveAt(i);
                        DoActiveEvent(new ActiveEventArgs(EffectEvent.ActiveRemoved, eff, this));
                    }
                }
            }
            PassiveEffectRefresh();
        }

        /// <summary>
        /// 合計のステータスを取得する。
        /// </summary>
        public int GetTotalCurrent(UnitCore receiver, BUFF_STATUS buffStatus)
        {
            // Buffs add their Current and every non-buff entry with this status subtracts it. A
            // +20 buff and a 10 debuff on SPEED total 10.
            int total = 0;
            for (int i = 0; i < Active.Count; i++)
            {
                ActiveEffect eff = Active[i];
                if (eff.Receiver == receiver && eff.BuffStatus == buffStatus)
                {
                    if (eff.IsBuff)
                    {
                        total += eff.Current;
                    }
                    else
                    {
                        total -= eff.Current;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// 合計の能力を取得する。
        /// </summary>
        public int GetTotalCurrent(UnitCore receiver, ABILITY ability)
        {
            // Sums Current of enabled matching passives with no trigger roll.
            int total = 0;
            foreach (PassiveEffect item in Passive)
            {
                if (item.Enabled && item.Receiver == receiver
                    && item.Data.ability == ability)
                {
                    total += item.Current;
                }
            }
            return total;
        }

        public int GetTotalCurrent(UnitCore receiver, ABNORMAL_STATE state)
        {
            // Returns the first match's Current in list order, not a sum, and 0 when there is
            // none.
            foreach (ActiveEffect item in Active)
            {
                if (item.Receiver == receiver && item.AbnormalState == state)
                {
                    return item.Current;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sums ability_value, not Current. With checkTrigger each matching passive rolls on its
        /// own, so two passives of 10 at 50% give 0, 10 or 20.
        /// </summary>
        public int GetTotalValue(UnitCore receiver, ABILITY ability, bool checkTrigger = false)
        {
            int total = 0;
            foreach (PassiveEffect item in Passive)
            {
                if (item.Enabled && item.Receiver == receiver && item.Data.ability == ability)
                {
                    if (!checkTrigger || item.IsPassiveTriggered)
                    {
                        total += item.Data.ability_value;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Same as above, with attack_timing also filtered.
        /// </summary>
        public int GetTotalValue(UnitCore receiver, ATTACK_TIMING timing, ABILITY ability, bool checkTrigger = false)
        {
            int total = 0;
            foreach (PassiveEffect item in Passive)
            {
                if (item.Enabled && item.Receiver == receiver
                    && item.Data.attack_timing == timing
                    && item.Data.ability == ability)
                {
                    if (!checkTrigger || item.IsPassiveTriggered)
                    {
                        total += item.Data.ability_value;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Returns the first enabled match in Passive order; 0 means none was found.
        /// </summary>
        public ushort GetSkillId(UnitCore receiver, ABILITY ability)
        {
            foreach (PassiveEffect item in Passive)
            {
                if (item.Enabled && item.Receiver == receiver
                    && item.Data.ability == ability)
                {
                    return item.Data.skill_id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the first match in Active order, or 0 when the receiver lacks this state.
        /// </summary>
        public int GetTurn(UnitCore receiver, ABNORMAL_STATE state)
        {
            foreach (ActiveEffect item in Active)
            {
                if (item.Receiver == receiver && item.AbnormalState == state)
                {
                    return item.RemainingTurns;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns null when the receiver lacks this state.
        /// </summary>
        public UnitCore GetActivator(UnitCore receiver, ABNORMAL_STATE state)
        {
            foreach (ActiveEffect item in Active)
            {
                if (item.Receiver == receiver && item.AbnormalState == state)
                {
                    return item.Activator;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks enabled passives only, without a trigger roll, so an enabled CANNOT_BE_DEBUFFED
        /// passive grants immunity every time.
        /// </summary>
        public bool IsDebuffImmune(UnitCore receiver)
        {
            return IsPassive((eff) => {
                return
                    eff.Receiver == receiver &&
                    eff.BuffStatus == BUFF_STATUS.CANNOT_BE_DEBUFFED;
            });
        }

        /// <summary>
        /// Reads Active, so timed and always-on entries both count.
        /// </summary>
        public bool IsShielded(UnitCore receiver)
        {
            return IsActive((eff) => {
                return
                    eff.Receiver == receiver &&
                    eff.BuffStatus == BUFF_STATUS.SHIELD;
            });
        }

        public bool IsBuffStatus(UnitCore receiver, BUFF_STATUS buffStatus)
        {
            return IsActive((eff) => {
                return
                    eff.Receiver == receiver &&
                    eff.BuffStatus == buffStatus;
            });
        }

        public bool IsAbnormal(UnitCore receiver)
        {
            return IsActive((eff) => {
                return
                    eff.Receiver == receiver &&
                    eff.IsAbnormal;
            });
        }

        public bool IsAbnormal(UnitCore receiver, ABNORMAL_STATE state)
        {
            return IsActive((eff) => {
                return
                    eff.Receiver == receiver &&
                    eff.AbnormalState == state;
            });
        }

        public void List(string text, UnitCore receiver, bool includeDisabled = false)
        {
            foreach (PassiveEffect item in Passive
                .OrderBy((eff) => { return eff.Receiver.MyNumber; })
                .ThenBy((eff) => { return eff.Activator.MyNumber; }))
            {
            }

            foreach (ActiveEffect item in Active
                .OrderBy((eff) => { return eff.Receiver.MyNumber; })
                .ThenBy((eff) => { return eff.Activator.MyNumber; }))
            {
            }
        }
    }

    /// <summary>
    /// 発動中のスキルや効果などの基底クラス
    /// </summary>
    public class OpenEffect
    {
        /// <summary>
        /// The properties below are protected set and filled by each subclass constructor. This
        /// constructor sets nothing, so AbnormalState stays NONE unless a subclass assigns it.
        /// </summary>
        public OpenEffect()
        {
        }

        /// <summary>
        /// どのスキル一覧に含まれているか
        /// </summary>
        public OpenEffects Parent { get; protected set; }

        /// <summary>
        /// スキルの発動者
        /// </summary>
        public UnitCore Activator { get; protected set; }

        /// <summary>
        /// スキルの発動対象
        /// </summary>
        public UnitCore Receiver { get; protected set; }

        /// <summary>
        /// スキルの発動対象への効果
        /// </summary>
        public BUFF_STATUS BuffStatus { get; protected set; }

        /// <summary>
        /// 効果の数値
        /// </summary>
        public int Current { get; protected set; }

        /// <summary>
        /// 発動確率
        /// </summary>
        public byte Incidence { get; protected set; }

        /// <summary>
        /// 発動判定した結果、発動するかどうか
        /// </summary>
        public bool IsPassiveTriggered
        {
            get {
                // Rolls anew on every read. Range(0, 100) with int arguments returns 0 to 99, so
                // Incidence 30 is true for rolls 0–29, i.e. 30%; 0 never triggers and 100 or more
                // always does.
                return UnityEngine.Random.Range(0, 100) < Incidence;
            }
        }

        #region 異常

        /// <summary>
        /// この効果が異常状態を引き起こす効果かどうか。
        /// </summary>
        public bool IsAbnormal
        {
            get { return AbnormalState != ABNORMAL_STATE.NONE; }
        }

        /// <summary>
        /// この効果が引き起こす状態異常
        /// </summary>
        public ABNORMAL_STATE AbnormalState { get; protected set; }
        #endregion

    }

    /// <summary>
    /// Effect is exposed as the OpenEffect base type, and Manager is read through Effects on each
    /// access.
    /// </summary>
    public class PassiveEventArgs
    {
        public PassiveEventArgs(EffectEvent @event,
            PassiveEffect effect, OpenEffects effects)
        {
            Event = @event;
            Effect = effect;
            Effects = effects;
        }
        public EffectEvent Event { get; private set; }
        public OpenEffect Effect { get; private set; }
        public OpenEffects Effects { get; private set; }
        public SkillActivateManager Manager { get { return Effects.Manager; } }

        public override string ToString()
        {
            return string.Format("{0} {1}", Event, Effect);
        }
    }

    /// <summary>
    /// OpenEffects builds this after the list change it reports.
    /// </summary>
    public class ActiveEventArgs
    {
        public ActiveEventArgs(EffectEvent @event,
            ActiveEffect effect, OpenEffects effects)
        {
            Event = @event;
            Effect = effect;
            Effects = effects;
        }
        public EffectEvent Event { get; private set; }
        public OpenEffect Effect { get; private set; }
        public OpenEffects Effects { get; private set; }
        public SkillActivateManager Manager { get { return Effects.Manager; } }

        public override string ToString()
        {
            return string.Format("{0} {1}", Event, Effect);
        }
    }
}
