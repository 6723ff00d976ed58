/*
 * Character for tutorial battles whose shield-break and HP changes pass through the tutorial state
 * manager first. The manager can force a shield break, leave the break untouched, or hand the hit
 * back to the normal break logic. It also returns the HP change the base actually applies.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialCharacter : Character
    {
        public TutorialCharacter(BattleCharacterBase baseClass, BattleConstBase.PlayerType playerType)
            : base(baseClass, playerType)
        {
        }

        /// <summary>
        /// ブレイク閾値を更新する。
        /// </summary>
        /// <param name="weaponType">武器種</param>
        /// <param name="currentHitCount">Hit数</param>
        /// <param name="isCritical"></param>
        /// <param name="attackPosition">攻撃者PC位置</param>
        public override int DecrementShieldBreakRate(WeaponType weaponType, int currentHitCount, bool isCritical, DeckPosition attackPosition)
        {
            // 失敗時は通常のロジック.
            if (!SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryDecrementShieldBreakRate(attackPosition, out bool shouldBreakBeingAttacked))
            {
                return base.DecrementShieldBreakRate(weaponType, currentHitCount, isCritical, attackPosition);
            }

            // 強制的にブレイクシールド.
            if (shouldBreakBeingAttacked)
            {
                // A rate of 0 forces the break. When the manager succeeds but says no break, the
                // base decrement is skipped entirely, so this hit leaves ShieldBreakRate as it
                // was.
                ShieldBreakRate = 0;
            }

            return ShieldBreakRate;
        }

        /// <summary>
        /// HPを増減する。
        /// </summary>
        /// <param name="addHitPoint">増減量</param>
        /// <param name="isDied">死亡状態</param>
        /// <returns>残りHP</returns>
        public override int AddHitPoint(int addHitPoint, out bool isDied)
        {
            // The base receives whatever amount the manager returns. The remaining HP and isDied
            // therefore reflect the tutorial's value, not the raw addHitPoint.
            addHitPoint = SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.AddHitPoint(this, addHitPoint);
            return base.AddHitPoint(addHitPoint, out isDied);
        }
    }
}
