/*
 * Auto command for tutorial battles that can never run, because CanExecute is fixed at false.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialAutoCommand : AutoCommand
    {
        public TutorialAutoCommand()
        {
        }

        /// <summary>
        /// 実行するか .
        /// </summary>
        public override bool CanExecute { get; } = false;
    }
}
