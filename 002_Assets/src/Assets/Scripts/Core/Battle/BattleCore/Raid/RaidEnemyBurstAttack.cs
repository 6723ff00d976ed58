/*
 * Raid enemy burst attacks need the limit gimmick's burst permission first, and then the base
 * CanExecute check.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidEnemyBurstAttack : EnemyBurstAttack
    {
        public override bool CanExecute
        {
            get
            {
                return BattleManager.Battle.LimitGimmick.CanExecuteEnemyBurstAttack && base.CanExecute;
            }
        }
    }
}
