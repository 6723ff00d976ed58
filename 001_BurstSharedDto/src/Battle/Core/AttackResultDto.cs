/*
 * The result of one attack hit, exposed as an IActionResult. The attacker's deck position,
 * attacker side, attack count and current hit count are fixed at construction. Damage, rewards,
 * drops, combo, affinity, shield and outcome flags are filled in later through setters. Callers
 * can attach damage callbacks with AddDamageAction; they build up in one multicast delegate that
 * is read through DamageAction and invoked with a bool.
 */
using System;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    public class AttackResultDto : IActionResult
    {
        /// <summary>
        /// These readonly backing fields hold the four constructor values, which cannot change
        /// after creation, unlike the settable properties below.
        /// </summary>
        private readonly BattleConstBase.PlayerType _attackerType;
        private readonly DeckPosition _deckPosition;
        private readonly int _attackCount;
        private readonly int _currentHitCount;

        /// <summary>
        /// Values are stored exactly as given, with no range checks, so a zero or negative attack
        /// count or hit count is accepted.
        /// </summary>
        public AttackResultDto(
            DeckPosition deckPosition,
            BattleConstBase.PlayerType attackerType,
            int attackCount,
            int hitCount)
        {
            _deckPosition = deckPosition;

            _attackerType = attackerType;

            _attackCount = attackCount;

            _currentHitCount = hitCount;
        }

        /// <summary>
        /// ダメージ演出
        /// </summary>
        public Action<bool> DamageAction { get; private set; }

        public int DamageEffectId { get; set; }

        public int EffectPoint { get; set; }

        public BattleConstBase.StatusType EffectedStatus { get; set; }

        public BattleConstBase.PlayerType AttackerType
        {
            get
            {
                return _attackerType;
            }
        }

        public DeckPosition DeckPosition
        {
            get
            {
                return _deckPosition;
            }
        }

        public int AttackCount
        {
            get
            {
                return _attackCount;
            }
        }

        public int CurrentHitCount
        {
            get
            {
                return _currentHitCount;
            }
        }

        /// <summary>
        /// ターゲットになったキャラのデッキポジション
        /// </summary>
        public DeckPosition TargetDeckPosition { get; set; }

        /// <summary>
        /// 加算される経験値
        /// </summary>
        public int Exp { get; set; }

        /// <summary>
        /// 加算される金貨
        /// </summary>
        public int Gold { get; set; }

        /// <summary>
        /// ドロップしたハートの数
        /// </summary>
        public int DropHeartCount { get; set; }

        /// <summary>
        /// ドロップした金塊の数
        /// </summary>
        public int DropGoldCount { get; set; }

        /// <summary>
        /// コンボ数
        /// </summary>
        public int ComboCount { get; set; }

        /// <summary>
        /// 属性相性
        /// </summary>
        public BattleConstBase.ElementAffinityType ElementAffinityType { get; set; }

        /// <summary>
        /// シールド破壊ゲージの上昇レート
        /// 10%とかの場合、10と返す
        /// </summary>
        public int ShieldBreakRate { get; set; }

        /// <summary>
        /// レンジ攻撃
        /// </summary>
        public bool IsRanged { get; set; }

        /// <summary>
        /// クリティカル発動
        /// </summary>
        public bool IsCritical { get; set; }

        /// <summary>
        /// 回避ミス発生により攻撃が無効になったことを示します
        /// </summary>
        public bool IsMiss { get; set; }

        /// <summary>
        /// 防御シールド
        /// </summary>
        public bool IsGuardShield { get; set; }

        /// <summary>
        /// シールド破壊
        /// </summary>
        public bool IsShieldBreak { get; set; }

        /// <summary>
        /// オーバーキル
        /// </summary>
        public bool IsOverKill { get; set; }

        /// <summary>
        /// バーストアタック
        /// </summary>
        public bool IsBurstAttack { get; set; }

        /// <summary>
        /// 攻撃モーションに登録した時間 / 60f * 1000f(単位をミリ秒に変換)
        /// </summary>
        public int AttackFrameCount { get; set; }

        public int[] WonPassiveSkillIds { get; set; }

        public int SoundEffectId { get; set; }

        /// <summary>
        /// Handlers are combined with +=, so each call adds to the delegate instead of replacing
        /// it. DamageAction starts null, and the first call makes it that single handler. Later
        /// handlers run in the order they were added, and the same handler added twice runs twice.
        /// The private setter means outside code can only add handlers, not clear them.
        /// </summary>
        public void AddDamageAction(Action<bool> damageAction)
        {
            DamageAction += damageAction;
        }
    }
}
