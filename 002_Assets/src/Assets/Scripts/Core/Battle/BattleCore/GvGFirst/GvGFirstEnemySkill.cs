/*
 * Enemy skills are drawn only while the limit gimmick permits enemy attacks; the overridden draw
 * check itself always returns true.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstEnemySkill : EnemySkill
    {
        public override bool TryDrawExecuteSkill()
        {
            return  BattleManager.Battle.LimitGimmick.CanExecuteEnemyAttack && base.TryDrawExecuteSkill();
        }

        protected override bool DrawExecuteSkill()
        {
            return true;
        }
    }
}
