/*
 * Holds one first-round GvG quest's master row: its stage and area, country, boss, the quest
 * ticket and count it uses, gimmick ids and background. ToString writes every field into one
 * space-separated line between start and end markers. GvGFirstStageMasterDto and
 * UserGvGFirstBattleDto put that line inside their own strings.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// GvGの1回戦クエストマスター情報
    /// </summary>
    public class GvGFirstQuestMasterDto
    {
        public int GvGId { get; set; }
        public int StageId { get; set; }
        public int AreaId { get; set; }
        public Burst.Shared.Common.AppCode.CountryType CountryId { get; set; }
        public string Name { get; set; }
        public int BossCharacterId { get; set; }
        public int QuestTicketId { get; set; }
        public int QuestTicketCount { get; set; }
        public int StageGimmickId { get; set; }
        public int StageGimmickId2 { get; set; }
        public int LimitGimmickId { get; set; }
        public int BackGroundId { get; set; }

        /// <summary>
        /// CountryId is cast to int, so the enum prints as its number rather than its member name.
        /// Fields are joined with single spaces in declaration order, so GvGId 3 and StageId 7 give
        /// "... GvGId:3 StageId:7 ...".
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ",
                "########### GvGFirstQuestMasterDto Start ###########",
                string.Format("GvGId:{0}", GvGId),
                string.Format("StageId:{0}", StageId),
                string.Format("AreaId:{0}", AreaId),
                string.Format("CountryId:{0}", (int)CountryId),
                string.Format("Name:{0}", Name),
                string.Format("BossCharacterId:{0}", BossCharacterId),
                string.Format("QuestTicketId:{0}", QuestTicketId),
                string.Format("QuestTicketCount:{0}", QuestTicketCount),
                string.Format("StageGimmickId:{0}", StageGimmickId),
                string.Format("StageGimmickId2:{0}", StageGimmickId2),
                string.Format("LimitGimmickId:{0}", LimitGimmickId),
                string.Format("BackGroundId:{0}", BackGroundId),
                "########### GvGFirstQuestMasterDto End ###########"
            );
        }
    }
}
