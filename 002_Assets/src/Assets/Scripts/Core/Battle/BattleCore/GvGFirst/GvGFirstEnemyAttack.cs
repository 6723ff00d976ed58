/*
 * Enemy attacks run only when the limit gimmick allows them. Each successful start also plays the
 * boss attack animation, and an enemy spends all its remaining attacks on one player.
 */
using System.Linq;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstEnemyAttack : EnemyAttack
    {
        public override bool CanExecute
        {
            get
            {
                return BattleManager.Battle.LimitGimmick.CanExecuteEnemyAttack  && base.CanExecute;
            }
        }


        public override bool TryExecute()
        {
            if (!base.TryExecute()) return false;
            // The boss animation starts with 1 no matter which part attacked.
            BattleManager.Battle.EntityBossController.CharacterAnimation.AttackStart(1);
            return true;
        }

        public override void OnExecuteEnemyAttack(AbstractCharacterController enemy)
        {
            // 生存しているキャラクターがいないか、ロックオンの確定ができない場合は何もしない
            if (!BattleManager.Players.Any(x => x.Character.IsAlive.Value) || !BattleManager.TrySetTargetDeckPosition())
            {
                // Without a living player or a settled target, the enemy leaves the attack phase
                // without attacking.
                BattleManager.EnemyAttack.Exit(enemy.Character.DeckPosition);
                return;
            }

            AbstractCharacterController targetPlayer;
            if (!TryGetTargetPlayer(out targetPlayer)) return;

            // RestCount.Value is re-read on each pass. The target is re-pinned to the same player
            // before each Execute, which runs only while motions remain queued.
            for (int i = 0; i < enemy.Attack.RestCount.Value; i++)
            {
                BattleManager.TrySetTargetDeckPosition(targetPlayer.Character.DeckPosition);
                if (enemy.Attack.MotionQueue.Count > 0) enemy.Attack.Execute();
            }

            enemy.Attack.PrepareMotion();
            BattleManager.EnemyAttack.Exit(enemy.Character.DeckPosition);
            IsExecuting = false;

            AttackResults.Clear();
        }
    }
}
