using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// スキル計算結果を表すモデル
    /// </summary>
    public class SkillResultDto : IActionResult
    {
        /// <summary>
        /// スキルの種別
        /// </summary>
        public BattleConstBase.SkillCategory SkillType { get; set; }

        /// <summary>
        /// 計算結果
        /// </summary>
        public int EffectPoint { get; set; }

        /// <summary>
        /// 影響を及ぼすステータス
        /// </summary>
        public BattleConstBase.StatusType EffectedStatus { get; set; }

        /// <summary>
        /// 影響を及ぼすキャラクターインデックス
        /// </summary>
        public DeckPosition DeckPosition { get; set; }

        /// <summary>
        /// 現在の効果ターン
        /// </summary>
        public int EffectedTurn { get; set; }
    }
}
