/*
 * Represents a registered passive skill in the Passive list. Its value, buffed status and chance
 * come from the skill data, and it never counts down. Enabling or disabling it goes through
 * SetEnable. That raises the parent's passive event, which refreshes the always-on entries in
 * Active. Disabling also removes those entries directly.
 */
using Battle.Script.Units;

namespace Battle.Script.SkillEffects
{
    public class PassiveEffect : OpenEffect
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PassiveEffect(OpenEffects parent,
            UnitCore activator, UnitCore receiver, Skills.PassiveSkillData data)
        {
            this.Parent = parent;
            Activator = activator;
            Receiver = receiver;
            Data = data;

            BuffStatus = data.buff_status;
            Current = data.buff_currect;
            Incidence = data.incidence;
        }

        public Skills.PassiveSkillData Data { get; protected set; }
        /// <summary>
        /// 効果が適用中かどうか
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// パッシブ効果が即時効果かどうか
        /// </summary>
        public bool IsImmediateEffect
        {
            // True only for ALWAYS timing combined with a BUFF or DE_BUFF ability. The refresh
            // adds such buffs as always-on entries, while debuffs are added regardless of timing.
            get {
                if (Data.attack_timing != Skills.ATTACK_TIMING.ALWAYS) return false;
                return IsBuff || IsDebuff;
            }
        }

        /// <summary>
        /// この効果がバフかどうか
        /// </summary>
        public bool IsBuff
        {
            get { return Data.ability == Skills.ABILITY.BUFF; }
        }

        /// <summary>
        /// この効果がデバフかどうか
        /// </summary>
        public bool IsDebuff
        {
            get { return Data.ability == Skills.ABILITY.DE_BUFF; }
        }

        /// <summary>
        /// 効果を適用している状態にする。
        /// </summary>
        public void SetEnable(bool enable)
        {
            // Leaving early on no change prevents repeated events and refreshes.
            if (Enabled == enable) return;
            Enabled = enable;
            Parent.DoPassiveEvent(new PassiveEventArgs(enable ? EffectEvent.PassiveEnabled : EffectEvent.PassiveDisabled, this, Parent));
            if (!enable)
            {
                // The refresh inside DoPassiveEvent already drops the entries of a disabled
                // passive. This call removes any that remain, and does nothing if none match.
                Parent.ActiveRemove(this);
            }
        }

        public override string ToString()
        {
            string s = string.Format("r-{0} a-{1} [psk={2,4} {6}ab={3} bufsta={4} act={5} ch=%{7}]",
                Receiver.DebugDesc,
                Activator.DebugDesc, Data.skill_id,
                Data.ability, Data.buff_status,
                Data.target_act, Enabled ? string.Empty : "**DISABLED**",
                Incidence);
            return s;
        }
    }
}
