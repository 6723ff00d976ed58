/*
 * Enemy burst attacks start only when the limit gimmick permits them and the base checks also
 * pass.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstEnemyBurstAttack : EnemyBurstAttack
    {
        public override bool CanExecute
        {
            get
            {
                return BattleManager.Battle.LimitGimmick.CanExecuteEnemyBurstAttack  && base.CanExecute;
            }
        }
    }
}
