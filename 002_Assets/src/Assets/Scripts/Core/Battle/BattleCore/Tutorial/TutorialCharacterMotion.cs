/*
 * Character motion for tutorial battles that shows the shield and shield-break effects only when
 * the tutorial state manager allows them. A refused call does nothing, so the character's current
 * visual state is left as it was.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialCharacterMotion : CharacterMotion
    {
        public TutorialCharacterMotion(AbstractCharacterController characterController, CharacterAnimation characterAnimation)
            : base(characterController, characterAnimation)
        {
        }

        /// <summary>
        /// シールド状態
        /// シールドブレイクされた直後の防御シールドが復活しているので対策として追加
        /// </summary>
        public override void Shield()
        {
            // The check is made per deck position, so the manager can allow the shield for one
            // character and refuse it for another.
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryShowShield(Character.DeckPosition))
            {
                base.Shield();
            }
        }

        /// <summary>
        /// シールドブレイク状態
        /// 辻褄の合う表示になるまでは表示させない
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="attackType"></param>
        public override void ShieldBreak(AbstractCharacterController attacker, BattleConstBase.CharacterAttackType attackType)
        {
            // Unlike Shield, this check takes no position or attacker, so the manager's answer
            // applies to whichever character is being broken.
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryShowShieldBreak())
            {
                base.ShieldBreak(attacker, attackType);
            }
        }
    }
}
