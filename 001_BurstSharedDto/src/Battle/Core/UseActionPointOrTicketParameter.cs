/*
 * Request model naming the quest type and the battle whose action points or ticket are spent.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// アクションポイント、またはチケット消費リクエストモデル
    /// </summary>
    public class UseActionPointOrTicketParameter : IPostParameter
    {
        /// <summary>クエスト種別</summary>
        public QuestType QuestType { get; set; }

        /// <summary>バトルId</summary>
        public long BattleId { get; set; }

        /// <summary>キー情報モデル</summary>
        public object[] TokenProperties()
        {
            // The array order is fixed, with the quest type first and the battle id second. The
            // quest type is boxed as its enum, not as an int.
            return new object[]
            {
                QuestType,
                BattleId
            };
        }
    }
}
