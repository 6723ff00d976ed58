/*
 * Reports one character's total damage and whether it died. ToString prints these on one line for
 * debugging, with Character shown through its own ToString.
 */
using Burst.Shared.Dto.Common;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// 合計ダメージ量の報告用Dto  
    /// </summary>
    public class DamagePointSummaryDto
    {
        /// <summary>
        /// キャラ情報
        /// </summary>
        public ItemDto Character { get; set; }

        /// <summary>
        /// 死亡したか
        /// </summary>
        public bool IsDied { get; set; }

        /// <summary>
        /// 合計ダメージ量
        /// </summary>
        public int TotalDamagePoint { get; set; }

        /// <summary>
        /// String変換(デバッグ用)
        /// </summary>
        /// <returns>String変換したデータモデル</returns>
        public override string ToString()
        {
            // A null Character prints as an empty string because that is how interpolation treats
            // null.
            return string.Join(" ",
                "########### DamagePointSummaryDto Start ###########",
                $"Character:{Character}",
                $"IsDied:{IsDied}",
                $"TotalDamagePoint:{TotalDamagePoint}",
                "########### DamagePointSummaryDto End ###########"
            );
        }
    }
}
