/*
 * Arena AutoCommand whose CanExecute always returns false.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.Arena
{
    public class ArenaAutoCommand : AutoCommand
    {
        public override bool CanExecute => false;
    }
}
