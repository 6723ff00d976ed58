/*
 * Plain data for a raid reward master row: stage, type and area ids, plus a raid-cash id and count
 * and a quest-ticket id and count.
 */
namespace Burst.Shared.Dto.Raid
{
    public class RaidRewardMasterDto
    {
        /// <summary>
        /// ステージ
        /// </summary>
        public int StageId { get; set; }
        public int TypeId { get; set; }
        public int AreaId { get; set; }
        public int RaidCashId { get; set; }
        /// <summary>
        /// レイドキャッシュ合計
        /// </summary>
        public int RaidCashNum { get; set; }
        /// <summary>
        /// チケットID
        /// </summary>
        public int QuestTicketId { get; set; }
        public int QuestTicketNum { get; set; }
    }
}
