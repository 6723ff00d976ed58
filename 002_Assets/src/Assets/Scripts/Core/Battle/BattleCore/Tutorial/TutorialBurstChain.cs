/*
 * Burst chain for tutorial battles. The tutorial state manager decides when a chain may run and is
 * told when the chain's end animation has finished.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialBurstChain : BurstChain
    {
        public TutorialBurstChain(GameObject parentObject)
            : base(parentObject)
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <returns>実行成功</returns>
        public override bool Execute()
        {
            // Short-circuit: base.Execute runs only when TryExecuteBurstChain returns true.
            // Otherwise false is returned and no chain starts.
            return SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryExecuteBurstChain() && base.Execute();
        }

        /// <summary>
        /// 終了アニメーションイベント
        /// </summary>
        public override void OnEndAnimationEvent()
        {
            base.OnEndAnimationEvent();
            // OnBurstChainEnd is called after the base end handling, so the state manager sees the
            // chain already finished.
            SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.OnBurstChainEnd();
        }
    }
}
