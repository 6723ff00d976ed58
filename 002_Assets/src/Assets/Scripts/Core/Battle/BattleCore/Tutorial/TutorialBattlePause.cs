/*
 * Pause for tutorial battles. CaneExecute is fixed at false, and Initialize is empty, so the base
 * initialization does not run.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialBattlePause : BattlePause
    {
        public TutorialBattlePause(UIPauseController controller)
            : base(controller)
        {
        }

        public override bool CaneExecute { get; } = false;

        /// <summary>
        /// 初期化処理 .
        /// </summary>
        public override void Initialize()
        {
        }
    }
}
