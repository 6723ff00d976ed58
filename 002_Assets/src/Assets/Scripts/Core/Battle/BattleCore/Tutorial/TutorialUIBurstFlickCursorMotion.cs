/*
 * Burst flick cursor motion for tutorial battles that lets the tutorial state manager keep the
 * flick cursor on screen.
 */
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialUIBurstFlickCursorMotion : UIBurstFlickCursorMotion
    {
        public TutorialUIBurstFlickCursorMotion(UIBurstFlickCursorController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// フリック範囲
        /// </summary>
        /// <param name="isForce"></param>
        public override void DisabledFlick(bool isForce = false)
        {
            // With no state manager present, the cursor hides as in a normal battle, so this class
            // also works before the tutorial manager is created.
            if (!SingletonMonoBehaviour<BattleTutorialStateManager>.Exists)
            {
                base.DisabledFlick(isForce);
                return;
            }

            // When CanDisabledBurstFlick is false, the call is ignored even with isForce set to
            // true.
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.CanDisabledBurstFlick)
            {
                base.DisabledFlick(isForce);
            }
        }
    }
}
