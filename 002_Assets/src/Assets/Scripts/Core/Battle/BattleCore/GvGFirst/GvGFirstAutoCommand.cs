/*
 * Turns off auto command by making CanExecute always return false.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstAutoCommand : AutoCommand
    {
        public override bool CanExecute
        {
            get { return false; }
        }
    }
}
