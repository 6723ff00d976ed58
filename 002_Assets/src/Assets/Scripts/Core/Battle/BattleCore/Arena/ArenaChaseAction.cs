/*
 * Arena ChaseAction that passes the perfect count to the base and never draws a chance chase
 * action.
 */
using Assets.Scripts.EnumValues;

namespace Assets.Scripts.Core.Battle.BattleCore.Arena
{
    public class ArenaChaseAction : ChaseAction
    {
        public ArenaChaseAction(int totalPerfectCount) : base(totalPerfectCount)
        {
        }

        public override bool TryDrawChanceChaseAction()
        {
            return false;
        }
    }
}
