/*
 * Describes one aura gimmick: its color category, its id, display texts, the effect id and effect
 * type, a long effect value and a trigger rate. ToString gives a one-line debug dump of the
 * numeric fields.
 */
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// オーラマスター
    /// </summary>
    public class AuraGimmickMasterDto
    {
        /// <summary>
        /// オーラカテゴリー
        /// </summary>
        public BattleConstBase.AuraGimmickCategory Category { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// スライスタイトル
        /// </summary>
        public string SliceTitle { get; set; }

        /// <summary>
        /// 効果説明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 効果ID
        /// </summary>
        public int EffectId { get; set; }

        /// <summary>
        /// オーラギミック種別
        /// </summary>
        public BattleConstBase.AuraGimmickType AuraGimmickType { get; set; }

        /// <summary>
        /// 効果値
        /// </summary>
        public long EffectValue { get; set; }

        /// <summary>
        /// 発生確率
        /// </summary>
        public int Rate { get; set; }

        /// <summary>
        /// String変換(デバッグ用)
        /// </summary>
        /// <returns>String変換したデータモデル</returns>
        public override string ToString()
        {
            // Category and AuraGimmickType are printed as their numbers, not their names.
            // SliceTitle and Description are left out of the dump, so two auras that differ only
            // in text print the same.
            return string.Join(" ",
                "########### AuraGimmickMasterDto Start ###########",
                $"Category:{(int)Category}",
                $"Id:{Id}",
                $"EffectId:{EffectId}",
                $"AuraGimmickType:{(int)AuraGimmickType}",
                $"EffectValue:{EffectValue}",
                $"Rate:{Rate}",
                "########### AuraGimmickMasterDto End ###########"
            );
        }
    }
}
