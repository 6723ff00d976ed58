/*
 * Carries the battle outcome for one character, using a subset of BattleCharacterBase's fields.
 * These are identity, HP, boss flag and death count, deck position, skill, burst and critical
 * counts, overkill and killing attack type, abnormal state and cumulative damage dealt. It
 * implements IPostParameter and IApiResultDto, and TokenProperties exposes the values as a flat
 * array.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    public class BattleResultCharacter : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// UID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// ユニークID
        /// </summary>
        public long UniqueId { get; set; }

        /// <summary>
        /// キャラクターID
        /// </summary>
        public int CharacterId { get; set; }

        /// <summary>
        /// HP
        /// </summary>
        public int HitPoint { get; set; }

        /// <summary>
        /// HP上限
        /// </summary>
        public int MaxHitPoint { get; set; }

        /// <summary>
        /// ボスフラグ
        /// </summary>
        public bool IsBoss { get; set; }

        public int DeadCount { get; set; }

        public DeckPosition DeckPosition { get; set; }

        /// <summary>
        /// スキル実行回数
        /// </summary>
        public int SkillExecutionCount { get; set; }

        /// <summary>
        /// バースト実行回数
        /// </summary>
        public int BurstAttackExecutionCount { get; set; }

        /// <summary>
        /// クリティカル回数
        /// </summary>
        public int CriticalCount { get; set; }

        /// <summary>
        /// オーバーキル
        /// </summary>
        public bool IsOverKilled { get; set; }

        /// <summary>
        /// 殺した攻撃方法
        /// </summary>
        public BattleConstBase.CharacterAttackType KilledType { get; set; }

        /// <summary>
        /// 状態異常
        /// </summary>
        public BattleConstBase.CharacterAbnormalState AbnormalState { get; set; }

        /// <summary>
        /// 累積付与ダメージ値
        /// </summary>
        public int TotalAddDamagePoint { get; set; }

        /// <summary>
        /// Returns the fields in a fixed positional order with no names, so a value's position is
        /// the only thing that identifies it. Reordering or inserting entries changes what each
        /// slot means to whatever reads the array. Enums go out as their int values.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[]
            {
                this.Uid,
                this.UniqueId,
                this.CharacterId,
                this.HitPoint,
                this.MaxHitPoint,
                this.IsBoss,
                this.DeadCount,
                (int)this.DeckPosition,
                this.SkillExecutionCount,
                this.BurstAttackExecutionCount,
                this.CriticalCount,
                this.IsOverKilled,
                (int)this.KilledType,
                (int)this.AbnormalState,
                this.TotalAddDamagePoint
            };
        }
    }
}
