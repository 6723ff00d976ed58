using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// This is a value type, so copies taken from collections are changed independently of the
    /// original.
    /// </summary>
    public struct PredictRestHitPoint
    {
        /// <summary>
        /// 攻撃キャラクタの位置
        /// </summary>
        public DeckPosition AttackDeckPosition { get; set; }

        /// <summary>
        /// 攻撃予定回数
        /// </summary>
        public int AttackCount { get; set; }

        /// <summary>
        /// 攻撃後の残りHP
        /// </summary>
        public int RestHitPoint { get; set; }
    }
}
