/*
 * Plain integer snapshot of one abnormal state at a deck position; unlike AbnormalStateStruct it
 * has no turn count.
 */
namespace Burst.Shared.Dto.Battle.Core
{
    public class AbnormalStateCacheDto
    {
        public int DeckPositionId { get; set; }
        public int AbnormalState { get; set; }
        public int ExecutionPlayerType { get; set; }
        public int EffectValue { get; set; }
        public int ExecutionEffectId { get; set; }
        public int TriggerEffectId { get; set; }
    }
}
