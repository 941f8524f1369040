/*
 * Base for timed effects. An effect is expired when it is not permanent and RemainingTurns is 0.
 */
namespace Battle.Script.SkillEffects
{
    public abstract class ActiveEffect : OpenEffect
    {
        public abstract bool IsBuff { get; }
        public abstract bool IsDebuff { get; }

        public byte RemainingTurns { get; protected set; }
        public bool IsPermanent { get; protected set; }
        public bool IsExpired { get { return !IsPermanent && !(RemainingTurns > 0); } }

        public bool IsImmunableDebuff { get { return IsAbnormal || IsDebuff; } }

        /// <summary>
        /// Permanent or expired effects stay unchanged and return false. From 1, a call drops the
        /// count to 0, and the next call returns false.
        /// </summary>
        public bool TurnDeIncrement()
        {
            if (IsPermanent || IsExpired)
                return false;

            RemainingTurns--;
            return true;
        }
	}
}
