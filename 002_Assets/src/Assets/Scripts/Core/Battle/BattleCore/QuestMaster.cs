/*
 * Client-side form of the shared quest master DTO. The constructor copies each field from a
 * QuestMasterBase and wraps every battle master in the client BattleMaster type. ConvertToShared
 * does the reverse: it builds a plain QuestMasterBase and converts each wrapper back.
 * AuraGimmickMasters and QuestMissionMasterDtos are passed along as the same references both ways.
 */
using System.Linq;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class QuestMaster : Burst.Shared.Dto.Battle.Core.QuestMasterBase
    {
        public QuestMaster(Burst.Shared.Dto.Battle.Core.QuestMasterBase baseClass)
        {
            QuestType = baseClass.QuestType;
            StageId = baseClass.StageId;
            CountryId = baseClass.CountryId;
            AreaId = baseClass.AreaId;
            IsLastArea = baseClass.IsLastArea;
            TypeId = baseClass.TypeId;
            EventNo = baseClass.EventNo;
            QuestName = baseClass.QuestName;
            CanContinue = baseClass.CanContinue;
            AuraGimmickMasters = baseClass.AuraGimmickMasters;
            BattleMasters = baseClass.BattleMasters.Select(x => new BattleMaster(x)).ToArray();
            QuestMissionMasterDtos = baseClass.QuestMissionMasterDtos;
        }

        /// <summary>
        /// Declared here, so it hides the base member of the same name. The constructor fills only
        /// this one, and ConvertToShared copies it into the base-typed result.
        /// </summary>
        public BattleMaster[] BattleMasters { get; set; }

        public Burst.Shared.Dto.Battle.Core.QuestMasterBase ConvertToShared()
        {
            var battleMasters = BattleMasters.Select(x => x.ConvertToShared()).ToArray();
            return new Burst.Shared.Dto.Battle.Core.QuestMasterBase
            {
                QuestType = QuestType,
                StageId = StageId,
                CountryId = CountryId,
                AreaId = AreaId,
                IsLastArea = IsLastArea,
                TypeId = TypeId,
                EventNo = EventNo,
                QuestName = QuestName,
                CanContinue = CanContinue,
                BattleMasters = battleMasters,
                AuraGimmickMasters = AuraGimmickMasters,
                QuestMissionMasterDtos = QuestMissionMasterDtos
            };
        }
    }
}
