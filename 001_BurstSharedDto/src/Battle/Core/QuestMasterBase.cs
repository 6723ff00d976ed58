/*
 * Holds a quest's master data: its type, where it sits (stage, country, area, type and event), its
 * name, whether it can continue, the action points or ticket it used, and arrays of battle, aura
 * gimmick and mission masters. ToString turns all of this into one debug line. Each child array is
 * sorted and tagged so the output does not depend on the order the array was filled.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using System.Linq;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// クエストマスター情報
    /// </summary>
    public class QuestMasterBase
    {
        /// <summary>
        /// クエスト種別
        /// </summary>
        public QuestType QuestType { get; set; }

        /// <summary>
        /// ステージId
        /// </summary>
        public int StageId { get; set; }

        /// <summary>
        /// 国Id
        /// </summary>
        public int CountryId { get; set; }

        /// <summary>
        /// エリアId
        /// </summary>
        public int AreaId { get; set; }

        /// <summary>
        /// エリアが最終エリアかどうか
        /// </summary>
        public bool IsLastArea { get; set; }

        /// <summary>
        /// タイプId
        /// </summary>
        public int TypeId { get; set; }

        /// <summary>
        /// エリアイベントNo
        /// </summary>
        public int EventNo { get; set; }

        /// <summary>
        /// クエスト名
        /// </summary>
        public string QuestName { get; set; }

        /// <summary>
        /// 使用したアクションポイント
        /// </summary>
        public int UsedActionPoint { get; set; }

        /// <summary>
        /// 使用したチケットID(ランクマッチの場合)
        /// </summary>
        public int? UsedTicketId { get; set; }

        /// <summary>
        /// コンティニュー可能かどうか
        /// </summary>
        public bool CanContinue { get; set; }

        /// <summary>
        /// バトルマスター群
        /// </summary>
        public BattleMasterBase[] BattleMasters { get; set; }

        /// <summary>
        /// オーラギミックマスター群
        /// </summary>
        public AuraGimmickMasterDto[] AuraGimmickMasters { get; set; }

        /// <summary>
        /// クエストミッションマスター群
        /// </summary>
        public QuestMissionMasterDto[] QuestMissionMasterDtos { get; set; }

        /// <summary>
        /// String変換(デバッグ用)
        /// </summary>
        /// <returns>String変換したデータモデル</returns>
        public override string ToString()
        {
            // A null array becomes an empty string. Otherwise each battle master is sorted by
            // BattleCount and prefixed with a tag. OrderBy is stable, so entries with the same
            // count keep their array order. A null element throws when its key is read.
            var cBattleMasters = BattleMasters == null ? string.Empty :
                string.Join(" ",
                BattleMasters.OrderBy(x => x.BattleCount).Select(x => "[BattleMasters] " + x).ToArray()
                );
            // Aura gimmick masters are sorted by Id and printed through their own ToString. Each
            // entry is tagged so it can be told apart from battle masters in the same line.
            var cAuraGimmickMasters = AuraGimmickMasters == null ? string.Empty :
                string.Join(" ",
                AuraGimmickMasters.OrderBy(x => x.Id).Select(x => "[AuraGimmickMasters] " + x).ToArray()
                );
            // Missions are sorted by MissionId. Unlike the other two sections, no leading space is
            // added to this one when it is placed in the final line.
            var cMissionMasters = QuestMissionMasterDtos == null ? string.Empty :
                string.Join(" ",
                QuestMissionMasterDtos.OrderBy(x => x.MissionId).Select(x => "[QuestMissionMasterDtos] " + x).ToArray()
                );

            // A null UsedTicketId prints as -1, so "no ticket" stands apart from any real id.
            // EventNo and QuestName are not printed.
            return string.Join(" ",
                "########### QuestMasterBase Start ###########",
                $"QuestType:{(int)QuestType}",
                $"StageId:{StageId}",
                $"CountryId:{CountryId}",
                $"AreaId:{AreaId}",
                $"IsLastArea:{IsLastArea}",
                $"TypeId:{TypeId}",
                $"UsedActionPoint:{UsedActionPoint}",
                $"UsedTicketId:{(UsedTicketId.HasValue ? UsedTicketId.Value : -1)}",
                $"CanContinue:{CanContinue}",
                $"BattleMasters:{" " + cBattleMasters}",
                $"QuestMissionMasterDtos:{cMissionMasters}",
                $"AuraGimmickMasters:{" " + cAuraGimmickMasters}",
                "########### QuestMasterBase End ###########"
            );
        }
    }
}
