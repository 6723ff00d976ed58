/*
 * Holds a raid quest's mission list for a stage, type and area, with each mission's clear
 * condition, reward and clear state. Both classes render to banner-wrapped, space-joined log text.
 * The master's ToString lists its missions ordered by MissionId, tags each one and renders it
 * through the detail's own ToString.
 */
#region

using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Common;

#endregion

namespace Burst.Shared.Dto.Raid
{
    public class RaidQuestMissionMasterDto
    {
        public int StageId { get; set; }
        public int TypeId { get; set; }
        public int AreaId { get; set; }
        public RaidQuestMissionDetailDto[] RaidQuestMissionDtos { get; set; }

        public override string ToString()
        {
            // A null or empty mission array renders as an empty string after the label.
            var raidQuestMissionDtosInfo = RaidQuestMissionDtos != null && RaidQuestMissionDtos.Any() ? string.Join(" ", RaidQuestMissionDtos.OrderBy(x => x.MissionId).Select(x => "[RaidQuestMissionDtos]-" + x.ToString()).ToArray()) : string.Empty;
            return string.Join(" ", new[]
            {
                "########### RaidQuestMissionMasterDto Start ###########",
                string.Format("StageId:{0}", StageId),
                string.Format("TypeId:{0}", TypeId),
                string.Format("AreaId:{0}", AreaId),
                string.Format("RaidQuestMissionDtos:{0}", raidQuestMissionDtosInfo),
                "########### RaidQuestMissionMasterDto End ###########"
            });

        }

    }

    public class RaidQuestMissionDetailDto
    {
        public int MissionId { get; set; }
        public string ClearConditionTitle { get; set; }
        public BattleConstBase.QuestMissionType ClearConditionType { get; set; }
        public int ClearConditionValue { get; set; }
        public ItemDto RewardDto { get; set; }
        public bool IsClear { get; set; }
        public long? ClearRaidId { get; set; }
        public long RaidId { get; set; } // 通信情報（クリア処理を行なう可能性のあるRaid情報）

        /// <summary>
        /// True only when ClearRaidId holds a value equal to RaidId: ClearRaidId 5 with RaidId 5
        /// gives true, while ClearRaidId 4 or null gives false, whatever IsClear holds.
        /// </summary>
        public bool IsClearNow
        {
            get { return ClearRaidId == RaidId && ClearRaidId != null; }
        }

        public override string ToString()
        {
            // A null ClearRaidId prints as an empty value. IsClearNow is evaluated at formatting
            // time, so it reflects the current RaidId.
            return string.Join(" ", new[]
            {
                "########### RaidQuestMissionDetailDto Start ###########",
                string.Format("MissionId:{0}", MissionId),
                string.Format("ClearConditionTitle:{0}", ClearConditionTitle),
                string.Format("ClearConditionType:{0}", ClearConditionType),
                string.Format("ClearConditionValue:{0}", ClearConditionValue),
                string.Format("RewardDto:{0}", RewardDto),
                string.Format("IsClear:{0}", IsClear),
                string.Format("ClearRaidId:{0}", ClearRaidId.HasValue ? ClearRaidId.Value.ToString() : string.Empty),
                string.Format("RaidId:{0}", RaidId),
                string.Format("IsClearNow:{0}", IsClearNow),
                "########### RaidQuestMissionDetailDto End ###########"
            });

        }

    }
}
