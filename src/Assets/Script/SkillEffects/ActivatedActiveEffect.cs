/*
 * Represents a timed effect created from an active skill. The constructor copies turn count,
 * buffed status, value, abnormal state and chance from the skill's core data. Buff or debuff
 * classification comes from the core's status_sys. OpenEffects.ActivateEffect builds it, appends
 * it to Active and counts RemainingTurns down in TurnUpdate.
 */
using Battle.Script.Skills;
using Battle.Script.Units;

namespace Battle.Script.SkillEffects
{
    /// <summary>
    /// アクティブスキルから発動した効果
    /// </summary>
    public class ActivatedActiveEffect : ActiveEffect
    {
        public ActivatedActiveEffect(OpenEffects parent,
            UnitCore activator, UnitCore receiver,
            ActiveSkillData data, ActiveSkillDataCore core, int currentAdj = 0)
        {
            Parent = parent;
            Activator = activator;
            Receiver = receiver;
            Data = data;
            Core = core;

            RemainingTurns = core.buff_turn;
            BuffStatus = core.buff_status;
            // currentAdj shifts the table value, so buff_currect 20 with currentAdj 5 gives
            // Current 25.
            Current = core.buff_currect + currentAdj;
            AbnormalState = core.abnormal_state;
            Incidence = core.abnormal_rate;
        }

        public ActiveSkillData Data { get; private set; }

        public ActiveSkillDataCore Core { get; private set; }

        public override bool IsBuff
        {
            get { return Core.status_sys == STATUS_SYS.BUFF; }
        }

        public override bool IsDebuff
        {
            get { return Core.status_sys == STATUS_SYS.DEBUFF; }
        }

        public override string ToString()
        {
            // Placeholder indices do not follow argument order, so when editing, match each label
            // to its argument by index.
            return string.Format("r-{0} a-{1} [ask={2,4} act={6} turns={3,2} ef={4} bufsta={5} ab={8} val={7} ch%={9}]",
                Receiver.DebugDesc, Activator.DebugDesc,
                Data.skill_id, RemainingTurns, Core.effect_type,
                BuffStatus, Core.target_act, Current,
                AbnormalState, Incidence);
        }
    }
}
