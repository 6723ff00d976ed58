/*
 * Raid enemy skills are gated by the limit gimmick's enemy-attack flag, the same flag normal
 * attacks use, before the base draw runs.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidEnemySkill : EnemySkill
    {
        public override bool TryDrawExecuteSkill()
        {
            return BattleManager.Battle.LimitGimmick.CanExecuteEnemyAttack && base.TryDrawExecuteSkill();
        }

        protected override bool DrawExecuteSkill()
        {
            // Always reports a successful draw for raid enemies.
            return true;
        }
    }
}
