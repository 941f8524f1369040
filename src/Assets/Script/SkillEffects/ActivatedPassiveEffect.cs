/*
 * Represents a timed effect created from a passive skill. Turns, buffed status, value and chance
 * come from the passive data, and its ability decides buff or debuff. AbnormalState is never
 * assigned here, so it stays NONE and IsAbnormal is false for these entries.
 */
using Battle.Script.Skills;
using Battle.Script.Units;

namespace Battle.Script.SkillEffects
{
    /// <summary>
    /// パッシブスキルから発動した効果
    /// </summary>
    public class ActivatedPassiveEffect : ActiveEffect
    {
        public ActivatedPassiveEffect(OpenEffects parent,
            UnitCore activator, UnitCore receiver, PassiveSkillData data, int currentAdj = 0)
        {
            Parent = parent;
            Activator = activator;
            Receiver = receiver;
            Data = data;

            RemainingTurns = Data.buff_turn;
            BuffStatus = Data.buff_status;
            // currentAdj is added on top of the passive's base value, e.g. 15 plus 5 gives 20.
            Current = Data.buff_currect + currentAdj;
            Incidence = Data.incidence;
        }

        public PassiveSkillData Data { get; private set; }

        public override bool IsBuff
        {
            get { return Data.ability == ABILITY.BUFF; }
        }

        public override bool IsDebuff
        {
            get { return Data.ability == ABILITY.DE_BUFF; }
        }

        public override string ToString()
        {
            // Indices are out of argument order; {9} is RemainingTurns.
            return string.Format("r-{0} a-{1} [psk={2,4} act={5} turns={9,2} ab={3} bufsta={4} ab={7} val={6} ch%={8}]",
                Receiver.DebugDesc, Activator.DebugDesc,
                Data.skill_id, Data.ability, BuffStatus,
                Data.target_act, Current, AbnormalState,
                Incidence, RemainingTurns);
        }
    }
}
