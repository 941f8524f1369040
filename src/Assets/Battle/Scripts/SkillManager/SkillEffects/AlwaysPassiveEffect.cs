/*
 * Wraps an always-on passive skill as a permanent effect, so TurnDeIncrement never counts it down.
 * Buff status, amount and chance are copied from the passive data at construction.
 */
namespace Battle.Script.SkillEffects
{
    using Battle.Script.Skills;
    using Battle.Script.Units;

    // エフェクト非表示、常時発動型のパッシブスキル
    public class AlwaysPassiveEffect : ActiveEffect
    {
        public AlwaysPassiveEffect(OpenEffects parent, UnitCore activator, UnitCore receiver, PassiveEffect data)
        {
            Parent = parent;
            Activator = activator;
            Receiver = receiver;
            Data = data;

            IsPermanent = true;
            BuffStatus = Data.Data.buff_status;
            Current = Data.Data.buff_currect;
            Incidence = Data.Data.incidence;
        }

        public PassiveEffect Data { get; private set; }

        public override bool IsBuff { get { return Data.IsBuff; } }
        public override bool IsDebuff { get { return Data.IsDebuff; } }

        public override string ToString()
        {
            // The placeholders are not in argument order: act= prints argument 5, target_act,
            // while ab= and bufsta= print arguments 3 and 4.
            return string.Format("r-{0} a-{1} [psk={2,4} act={5} -always- ab={3} bufsta={4} val={6} ch%={7}]",
                Receiver.DebugDesc, Activator.DebugDesc,
                    Data.Data.skill_id, Data.Data.ability, BuffStatus, Data.Data.target_act,
                    Current, Incidence);
        }
    }
}
