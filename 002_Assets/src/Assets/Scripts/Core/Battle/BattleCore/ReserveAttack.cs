/*
 * Plain data record of a queued follow-up attack: attacker and target positions, the hit number it
 * belongs to, and whether it is a burst attack.
 */
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// A struct, so assignments copy it. Changing a property on a copy read from a collection does
    /// not change the stored value.
    /// </summary>
    public struct ReserveAttack
    {
        /// <summary>
        /// 攻撃者のデッキポジション
        /// </summary>
        public DeckPosition AttackDeckPosition { get; set; }

        /// <summary>
        /// 追撃対象者のデッキポジション
        /// </summary>
        public DeckPosition TargetDeckPosition { get; set; }

        /// <summary>
        /// 何Hit目の攻撃かを表すフラグ
        /// 但し、1Hit目を追撃とした場合、攻撃者に攻撃回数が発生する処理上、この値が1Hit多くなる。
        /// </summary>
        public int AttackCount { get; set; }

        public bool IsBurstAttack { get; set; }
    }
}
