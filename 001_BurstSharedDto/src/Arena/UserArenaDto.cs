/*
 * Holds a user's arena win and loss counts, current and next-rank points and ticket info, and
 * renders them as a one-line text form.
 */
using Burst.Shared.Dto;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Arena
{
    /// <summary>
    /// ユーザのアリーナ情報
    /// </summary>
    public class UserArenaDto
    {
        /// <summary>
        /// 勝利回数
        /// </summary>
        public int WinCount { get; set; }

        /// <summary>
        /// 敗北回数
        /// </summary>
        public int LoseCount { get; set; }
        
        /// <summary>
        /// 現在のアリーナポイント
        /// </summary>
        public int CurrentArenaPoint { get; set; }

        /// <summary>
        /// 次のランクに必要なアリーナポイント
        /// </summary>
        public int NextArenaRankPoint { get; set; }

        /// <summary>
        /// アリーナチケット情報
        /// </summary>
        public UserEquipQuestTicketDto ArenaQuestTicketDto { get; set; }

        public override string ToString()
        {
            // Only WinCount, LoseCount, CurrentArenaPoint and the ticket appear, between start and
            // end markers, all joined with spaces. With WinCount 3, LoseCount 1, CurrentArenaPoint
            // 50 and a null ticket, the middle reads "WinCount:3 LoseCount:1 CurrentArenaPoint:50
            // ArenaQuestTicketDto:".
            return string.Join(" ", new string[]
                    {
                        "########### UserArenaDto Start ###########",
                        $"WinCount:{WinCount}",
                        $"LoseCount:{LoseCount}",
                        $"CurrentArenaPoint:{CurrentArenaPoint}",
                        $"ArenaQuestTicketDto:{ArenaQuestTicketDto}",
                        "########### UserArenaDto End ###########"
                    });
        }
    }
}
