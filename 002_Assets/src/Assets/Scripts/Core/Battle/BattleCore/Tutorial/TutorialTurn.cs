/*
 * Turn for tutorial battles. The player cut-in always plays, while the enemy cut-in and the
 * turn-count increase happen only when the tutorial state manager allows them.
 */
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialTurn : Turn
    {
        public TutorialTurn(int turnCount)
            : base(turnCount)
        {
        }

        /// <summary>
        /// ターン開始時に画面演出を表示する。
        /// </summary>
        /// <param name="isPlayer">true:プレイヤーのターン、false:エネミーのターン</param>
        protected override void OnTurnChangeAnimation(bool isPlayer)
        {
            if (isPlayer)
            {
                this.BattleManager.Turn.OnShowCutInAnimation(CutInType.Player);
            }
            else if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryChangeEnemyTurn())
            {
                // When TryChangeEnemyTurn returns false, no enemy cut-in is shown for this turn
                // change.
                this.BattleManager.Turn.OnShowCutInAnimation(CutInType.Enemy);
            }
        }
        
        /// <summary>
        /// ターン数の加算処理 .
        /// </summary>
        public override void Increment(int count = 1)
        {
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryIncrementTurnCount())
            {
                // When refused, the turn count stays where it is and count is discarded; nothing
                // is held over for later.
                base.Increment(count);
            }
        }
    }
}
