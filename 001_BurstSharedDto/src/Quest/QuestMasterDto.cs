/*
 * Describes a quest: its type, stage/type/area ids, event number, action point cost, battle count,
 * exp and gold rewards, optional ticket, continue flag, bonus rate and missions. Each mission
 * holds one clear condition made of a type and a value. Both types write a single line of
 * Name:value pairs between start and end markers. The quest's text nests the bonus rate's text and
 * each mission's text, so one call writes the whole tree.
 */
namespace Burst.Shared.Dto.Quest
{
    using System.Linq;
    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Battle.Const;

    public class QuestMasterDto
    {
        public QuestType QuestType { get; set; }

        public int StageId { get; set; }
        public int TypeId { get; set; }
        public int AreaId { get; set; }

        public int EventNo { get; set; }

        public string Name { get; set; }
        public int ActionPoint { get; set; }
        public int BattleCount { get; set; }
        public int QuestExp    { get; set; }
        public int QuestGold   { get; set; }

        /// <summary>
        /// Nullable: null means no ticket id is set, and ToString then writes nothing after the
        /// colon.
        /// </summary>
        public int? NeedTicketId { get; set; }
        public bool CanContinue { get; set; }

        public QuestBonusRateMasterDto QuestBonusRateMaster { get; set; }

        /// <summary>
        /// In ToString each mission is written with a [QuestMissionMasterDtos] prefix.
        /// </summary>
        public QuestMissionMasterDto[] QuestMissionMasterDtos { get; set; }

        public override string ToString()
        {
            // Missions are sorted by MissionId before joining, so missions stored as 2 then 1 are
            // printed as 1 then 2. A null array gives an empty string.
            string questMissionMasterDtos = this.QuestMissionMasterDtos != null
                                                ? string.Join(" ", this.QuestMissionMasterDtos.OrderBy(x => x.MissionId).Select(x => "[QuestMissionMasterDtos] " + x.ToString()).ToArray())
                                                : string.Empty;

            var list = new[] {"########### QuestMasterDto Start ###########",
                              string.Format("QuestType:{0}", (int) this.QuestType),
                              string.Format("StageId:{0}", this.StageId), string.Format("TypeId:{0}", this.TypeId),
                              string.Format("AreaId:{0}", this.AreaId), string.Format("EventNo:{0}", this.EventNo),
                              string.Format("ActionPoint:{0}", this.ActionPoint),
                              string.Format("BattleCount:{0}", this.BattleCount),
                              string.Format("QuestExp:{0}", this.QuestExp),
                              string.Format("QuestGold:{0}", this.QuestGold), string.Format("NeedTicketId:{0}", this.NeedTicketId.HasValue ? this.NeedTicketId.Value.ToString() : string.Empty),
                              string.Format("CanContinue:{0}", this.CanContinue),
                              string.Format("QuestBonusRateMaster:{0}", this.QuestBonusRateMaster),
                              string.Format("QuestMissionMasterDtos:{0}", questMissionMasterDtos),
                              "########### QuestMasterDto End ###########"};

            return string.Join(" ", list);
        }
    }

    public class QuestMissionMasterDto
    {
        public int StageId { get; set; }
        public int TypeId { get; set; }
        public int AreaId { get; set; }
        public int MissionId { get; set; }
        public string ClearConditionTitle { get; set; }
        public BattleConstBase.QuestMissionType ClearConditionType { get; set; }
        public int ClearConditionValue { get; set; }

        public override string ToString()
        {
            var list = new[] {"########### QuestMissionMasterDto Start ###########",
                              string.Format("StageId:{0}", this.StageId), string.Format("TypeId:{0}", this.TypeId),
                              string.Format("AreaId:{0}", this.AreaId),
                              string.Format("MissionId:{0}", this.MissionId),
                              string.Format("ClearConditionType:{0}", (int) this.ClearConditionType),
                              string.Format("ClearConditionValue:{0}", this.ClearConditionValue),
                              "########### QuestMissionMasterDto End ###########"};

            return string.Join(" ", list);
        }
    }
}
