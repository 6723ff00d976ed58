/*
 * Returns the trophies cleared by a mission together with any share-bingo results cleared
 * alongside them.
 */
using Burst.Shared.Dto.ShareBingo;
using Burst.Shared.Dto.Profile;

namespace Burst.Shared.Dto.Mission
{
    public class MissionResultDto
    {
        public TrophyMasterDto[] ClearedTrophies { get; set; }

        /// <summary>
        /// 挑戦クエスト結果
        /// </summary>
        public ShareBingoResult[] ClearedShareBingos { get; set; }
    }
}
