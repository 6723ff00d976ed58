/*
 * Raid enemy attacks run only when the limit gimmick allows them and the base attack's own check
 * also passes.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidEnemyAttack : EnemyAttack
    {
        public override bool CanExecute
        {
            get
            {
                return BattleManager.Battle.LimitGimmick.CanExecuteEnemyAttack && base.CanExecute;
            }
        }
    }
}
