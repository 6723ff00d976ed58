using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// バトルスキルマスター
    /// </summary>
    public class BattleSkillMasterDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// レベル
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 最大レベル
        /// </summary>
        public int MaxLevel { get; set; }

        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// カテゴリ
        /// </summary>
        public BattleConstBase.SkillCategory Category { get; set; }

        /// <summary>
        /// 詳細カテゴリ
        /// </summary>
        public int DetailCategory { get; set; }

        /// <summary>
        /// キャストターン
        /// </summary>
        public int CastTurn { get; set; }

        /// <summary>
        /// ターゲット種別
        /// </summary>
        public BattleConstBase.TargetType TargetType { get; set; }

        /// <summary>
        /// 全体攻撃スキルか
        /// </summary>
        public bool IsAllTarget { get; set; }

        /// <summary>
        /// 効果値
        /// </summary>
        public int EffectValue { get; set; }

        /// <summary>
        /// カテゴリ毎の効果ターン
        /// </summary>
        public int EffectTurn { get; set; }

        /// <summary>
        /// 実行時効果ID
        /// </summary>
        public int ExecutionEffectId { get; set; }

        /// <summary>
        /// 次のトリガー時効果ID
        /// </summary>
        public int TriggerEffectId { get; set; }

        /// <summary>
        /// 重複可能フラグ (主に状態異常付与スキルで使用)
        /// </summary>
        public bool CanOverlap { get; set; }

        /// <summary>
        /// 全体スキル判定(主に回復スキルで使用)
        /// </summary>
        public bool IsAllParty { get; set; }

        /// <summary>
        /// パーセンテージ(主に自傷スキルで使用)
        /// </summary>
        public int Percentage { get; set; }

        /// <summary>
        /// スキル発動時の効果音ID
        /// </summary>
        public int SoundEffectId { get; set; }

        /// <summary>
        /// 初回キャストターン
        /// </summary>
        public int FirstCastTurn { get; set; }

        /// <summary>
        /// String変換(デバッグ用)
        /// </summary>
        /// <returns>String変換したデータモデル</returns>
        public override string ToString()
        {
            // Name, Description and MaxLevel are left out, so the dump stays one line of numeric
            // settings. The enums print as integers, so they match the values shared with WebApp.
            return string.Join(" ",
                $"Id:{Id}",
                $"Level:{Level}",
                $"Category:{(int)Category}",
                $"DetailCategory:{DetailCategory}",
                $"CastTurn:{CastTurn}",
                $"TargetType:{(int)TargetType}",
                $"IsAllTarget:{IsAllTarget}",
                $"EffectValue:{EffectValue}",
                $"EffectTurn:{EffectTurn}",
                $"ExecutionEffectId:{ExecutionEffectId}",
                $"TriggerEffectId:{TriggerEffectId}",
                $"CanOverlap:{CanOverlap}",
                $"IsAllParty:{IsAllParty}",
                $"Percentage:{Percentage}",
                $"SoundEffectId:{SoundEffectId}",
                $"FirstCastTurn:{FirstCastTurn}"
            );
        }
    }
}
