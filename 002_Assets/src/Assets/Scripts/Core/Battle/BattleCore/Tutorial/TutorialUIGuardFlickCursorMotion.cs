/*
 * Guard-assist flick cursor motion for tutorial battles that lets the tutorial state manager keep
 * the guard cursor visible.
 */
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialUIGuardFlickCursorMotion : UIGuardFlickCursorMotion
    {
        public TutorialUIGuardFlickCursorMotion(UIGuardFlickCursorController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// ガードアシストフリックカーソル非表示 .
        /// </summary>
        public override void DisabledFlick()
        {
            // チュートリアル起動前にバトルだったシェファはYieldでコントローラーが破棄されないため対策
            if (!SingletonMonoBehaviour<BattleTutorialStateManager>.Exists)
            {
                base.DisabledFlick();
                return;
            }

            // When CanDisabledGuardFlick is false the cursor stays up; otherwise it hides as in a
            // normal battle.
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.CanDisabledGuardFlick)
            {
                base.DisabledFlick();
            }
        }
    }
}
