/*
 * Carries a battle ID and a quest type, and renders both as a labelled string and as an ordered
 * token array in which the quest type appears as its integer value.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Battle
{
    public class ContinueBattleParameter : IPostParameter
    {
        /// <summary>
        /// クエスト・VGバトルID
        /// </summary>
        public long BattleId { get; set; }

        /// <summary>
        /// クエスト種別
        /// </summary>
        public QuestType QuestType { get; set; }

        #region Implementation of IPostParameter

        public override string ToString()
        {
            return string.Join(" ", new[]{
                string.Format("BattleId:{0}", BattleId), 
                string.Format("QuestType:{0}", (int)QuestType), });
        }

        /// <summary>
        /// Order is BattleId then QuestType, so anything reading these tokens by position depends
        /// on it.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[]
            {
                BattleId,
                (int)QuestType
            };
        }
        #endregion
    }
}
