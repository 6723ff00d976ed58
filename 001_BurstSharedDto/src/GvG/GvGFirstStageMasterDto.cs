/*
 * Describes one first-round stage, the sanctuary type it belongs to and the quest master rows it
 * contains. ToString renders the stage and its nested quests as one log line.
 */
using System.Linq;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// GvGの1回目戦ステージマスター情報
    /// </summary>
    public class GvGFirstStageMasterDto
    {
        public int GvGId { get; set; }
        public int StageId { get; set; }
        public string Name { get; set; }
        public GvGSanctuaryType SanctuaryType { get; set; }
        public GvGFirstQuestMasterDto[] QuestMasterDtos { get; set; }
        public override string ToString()
        {
            // Null and empty arrays both give an empty string. Otherwise quests are sorted by
            // StageId before joining, so the text does not depend on array order, and each one
            // gets the prefix "[QuestMasterDtos]-". OrderBy is stable, so quests that share a
            // StageId keep their array order.
            var QuestMasterDtosStr = QuestMasterDtos == null || !QuestMasterDtos.Any() ? string.Empty : string.Join(" ",
                QuestMasterDtos.OrderBy(x => x.StageId)
                    .Select(x => "[QuestMasterDtos]-" + x));

            // SanctuaryType prints as its integer value, not its enum name.
            return string.Join(" ",
                "########### GvGFirstStageMasterDto Start ###########",
                string.Format("GvGId:{0}", GvGId),
                string.Format("StageId:{0}", StageId),
                string.Format("Name:{0}", Name),
                string.Format("SanctuaryType:{0}", (int)SanctuaryType),
                string.Format("questMasterDtos:{0}", QuestMasterDtosStr),
                "########### GvGFirstStageMasterDto End ###########"
            );
        }
    }
}
