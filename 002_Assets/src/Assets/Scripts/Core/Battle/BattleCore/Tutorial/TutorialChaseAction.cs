/*
 * Chase action for tutorial battles whose chance draw never wins. TryDrawChanceChaseAction always
 * returns false, regardless of totalPerfectCount.
 */
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialChaseAction : ChaseAction
    {
        public TutorialChaseAction(int totalPerfectCount)
            : base(totalPerfectCount)
        {
        }

        /// <summary>
        /// チャンスに抽選されたかの判定 .
        /// </summary>
        /// <returns>当選したか</returns>
        public override bool TryDrawChanceChaseAction()
        {
            return false;
        }
    }
}
