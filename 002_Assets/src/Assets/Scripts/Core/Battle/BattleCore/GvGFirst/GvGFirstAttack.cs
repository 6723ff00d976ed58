/*
 * Changes attack animation events for a GvG battle so that the boss's events drive the other
 * enemies. Players and non-boss enemies keep the base behaviour. When this controller is the
 * battle's EntityBossController, compared by instance ID, execute and end events are forwarded to
 * every enemy whose Attack has a Motion. On the end event the boss's own AttackEnd animation is
 * called before forwarding.
 */
using System.Linq;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstAttack : Attack
    {
        public GvGFirstAttack(AbstractCharacterController characterController, CharacterAnimation characterAnimation, AttackMotion[] attackMotions) : base(characterController, characterAnimation, attackMotions) { }

        public override void OnExecuteAnimationEvent()
        {
            if (CharacterController.PlayerType == BattleConst.PlayerType.Player)
            {
                base.OnExecuteAnimationEvent();
                return;
            }

            if (CharacterController.GetInstanceID() == BattleManager.Battle.EntityBossController.GetInstanceID()) //全体攻撃の場合
            {
                // The ToArray snapshot is taken before any forwarded event runs. Only enemies
                // whose Attack has a Motion receive the event.
                foreach (var enemy in BattleManager.Enemies.Where(x => x.Attack.Motion != null).ToArray())
                {
                    enemy.Attack.OnExecuteAnimationEvent();
                }
            }
            else
            {
                base.OnExecuteAnimationEvent();
            }
        }

        public override void OnEndAnimationEvent()
        {
            if (CharacterController.PlayerType == BattleConst.PlayerType.Player)
            {
                base.OnEndAnimationEvent();
                return;
            }

            if (CharacterController.GetInstanceID() == BattleManager.Battle.EntityBossController.GetInstanceID()) //全体攻撃の場合
            {
                // The boss's own attack animation is ended first, and then every enemy with a
                // Motion gets the end event.
                CharacterAnimation.AttackEnd();

                foreach (var enemy in BattleManager.Enemies.Where(x => x.Attack.Motion != null).ToArray())
                {
                    enemy.Attack.OnEndAnimationEvent();
                }
            }
            else
            {
                base.OnEndAnimationEvent();
            }
        }
    }
}
