using System.Linq;
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Character
{
    /// <summary>
    /// スキルマスタ情報
    /// </summary>
    public class SkillMasterDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// 識別子
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// スキルレベル（スキル強化後のレベル）
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// スキル最大レベル（スキル強化時に使用する）
        /// </summary>
        public int MaxLevel { get; set; }

        /// <summary>
        /// スキル名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// カテゴリー
        /// </summary>
        public BattleConstBase.SkillCategory Category { get; set; }

        /// <summary>
        /// 詳細カテゴリー
        /// </summary>
        public int DetailCategory { get; set; }

        /// <summary>
        /// 詠唱ターン
        /// </summary>
        public int CastTurn { get; set; }

        /// <summary>
        /// 効果対象
        /// </summary>
        public BattleConstBase.TargetType TargetType { get; set; }

        /// <summary>
        /// 全体攻撃かどうか
        /// </summary>
        public bool IsAllTarget { get; set; }

        /// <summary>
        /// 効果値
        /// </summary>
        public int EffectValue { get; set; }

        /// <summary>
        /// 効果ターン
        /// </summary>
        public int EffectTurn { get; set; }

        /// <summary>
        /// 発動エフェクトID
        /// </summary>
        public int ExecutionEffectId { get; set; }

        /// <summary>
        /// トリガーエフェクトID
        /// </summary>
        public int TriggerEffectId { get; set; }

        /// <summary>
        /// スキルを重複して掛けられるか
        /// </summary>
        public bool CanOverlap { get; set; }

        /// <summary>
        /// 全体強化するか
        /// </summary>
        public bool IsAllParty { get; set; }

        /// <summary>
        /// 回復用の総量表記割合
        /// </summary>
        public int Percentage { get; set; }

        /// <summary>
        /// スキル発動時のサウンドエフェクト
        /// </summary>
        public int SoundEffectId { get; set; }

        /// <summary>
        /// 飾り文字表示インデックス
        /// </summary>
        public int DispOrder { get; set; }

        /// <summary>
        /// MaxLevel, Name and Description are not tokenized; Level is.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        /// <summary>
        /// Order is positional; the enums go in as ints and the bools as True or False.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[] {
                    Id,
                    Level,
                    (int)Category,
                    DetailCategory,
                    CastTurn,
                    (int)TargetType,
                    IsAllTarget,
                    EffectValue,
                    EffectTurn,
                    ExecutionEffectId,
                    TriggerEffectId,
                    CanOverlap,
                    IsAllParty,
                    Percentage,
                    SoundEffectId,
                    DispOrder
                };
        }
    }
}
