/*
 * Describes one stage gimmick effect row: category, effect type, detail id and effect id, all held
 * as plain ints rather than enums. ToString prints them on one debug line.
 */
namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>ステージギミック効果マスター</summary>
    public class StageGimmickEffectMasterDto
    {
        /// <summary>ギミック種別</summary>
        public int GimmickCategory { get; set; }

        /// <summary>ギミック効果種別</summary>
        public int GimmickEffectType { get; set; }

        /// <summary>エリアギミック詳細ID</summary>
        public int DetailId { get; set; }

        /// <summary>効果ID</summary>
        public int EffectId { get; set; }

        /// <summary>
        /// String変換(デバッグ用)
        /// </summary>
        /// <returns>String変換したデータモデル</returns>
        public override string ToString()
        {
            // Because the fields are ints, the raw numbers are printed directly. A value that
            // matches no enum member still prints as given.
            return string.Join(" ",
                "########### StageGimmickEffectMasterDto Start ###########",
                $"GimmickCategory:{GimmickCategory}",
                $"GimmickEffectType:{GimmickEffectType}",
                $"DetailId:{DetailId}",
                $"EffectId:{EffectId}",
                "########### StageGimmickEffectMasterDto End ###########"
            );
        }
    }
}
