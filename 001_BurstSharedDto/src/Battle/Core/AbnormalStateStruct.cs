/*
 * A value-type record of one abnormal state: the state, which player side applied it, its effect
 * turn count, its effect value, and the ids of the executing and triggering effects. The
 * constructor sets only the state, and every other member starts at its default. ToString writes
 * all six members as labeled values on one space-separated line.
 */
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    public struct AbnormalStateStruct
    {
        /// <summary>
        /// Chaining to this() zero-fills every auto-property, so a struct constructor may then
        /// assign AbnormalState; ExecutionPlayerType is left at the enum's zero value.
        /// </summary>
        public AbnormalStateStruct(BattleConstBase.CharacterAbnormalState abnormalState) : this()
        {
            AbnormalState = abnormalState;
        }

        public BattleConstBase.CharacterAbnormalState AbnormalState { get; set; }
        public BattleConstBase.PlayerType ExecutionPlayerType { get; set; }
        public int EffectTurn { get; set; }
        public int EffectValue { get; set; }
        public int ExecutionEffectId { get; set; }
        public int TriggerEffectId { get; set; }

        /// <summary>
        /// Both enums are printed as numbers, not as member names, so AbnormalState 4 gives
        /// "AbnormalState:4".
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", new[]
            {
                string.Format("AbnormalState:{0}", (long)AbnormalState),
                string.Format("ExecutionPlayerType:{0}", (int)ExecutionPlayerType),
                string.Format("EffectTurn:{0}", EffectTurn),
                string.Format("EffectValue:{0}", EffectValue),
                string.Format("ExecutionEffectId:{0}", ExecutionEffectId),
                string.Format("TriggerEffectId:{0}", TriggerEffectId)
            });
        }
    }
}
