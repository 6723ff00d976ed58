/*
 * Result cut-ins for the second GvG round. Initialize prepares a hidden to-be-continued animation
 * beside the base lose animation and points both completion actions at the quest's OnAnimationEnd,
 * so either ending leads into the result flow. ExecuteLose and ExecuteToBeContinued only reveal
 * the matching animation after a delay. Initialize must run before either Execute method, since
 * both use objects it sets up.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public class GvGSecondBattleResultMotion : BattleResultMotion
    {
        public GvGSecondBattleResultMotion(BattleResultCutInController battleResultCutInController)
            : base(battleResultCutInController)
        {
        }

        BattleResultAnimationController ToBeContinued { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            var resourceManager = SingletonMonoBehaviour<BattleResourceManager>.Instance;

            // Spawned once under the rear result panel and kept inactive until
            // ExecuteToBeContinued shows it.
            ToBeContinued = resourceManager.Spawn<BattleResultAnimationController>(
                resourceManager.ToBeContinuedPrefab, resourceManager.GameResultRearPanel);
            ToBeContinued.gameObject.SetActive(false);

            ToBeContinued.CompleteAction = () => { BattleManager.Quest.OnAnimationEnd(); };

            //負けた時の演出
            LoseAction = () => { BattleManager.Quest.OnAnimationEnd(); };
            Lose.CompleteAction = LoseAction;

        }

        public override void ExecuteLose()
        {
            // The heart absorb coroutine comes first, followed by a 2.5-second wait before the
            // lose animation is shown.
            this.BattleResultCutInController.StartCoroutineContinue(
                new IEnumerator[]
                {
                    BattleManager.Heart.OnAbsorbeHeart(),
                    BattleResultCutInController.WaitCoroutine(
                        new WaitForSeconds(2.5f),
                        () =>
                        {
                            Lose.gameObject.SetActive(true);
                        }
                    )
                }
            );
        }

        public override void ExecuteToBeContinued()
        {
            //続きは次回の部分
            if (!BattleResultCutInController.gameObject.activeInHierarchy)
            {
                // Unity cannot start a coroutine on an inactive GameObject, so the controller is
                // activated before the 1-second wait is started on it.
                BattleResultCutInController.gameObject.SetActive(true);
            }
            BattleResultCutInController.StartCoroutine(BattleResultCutInController.WaitCoroutine(BattleYielders.WaitForSeconds(1.0f), () =>
            {
                ToBeContinued.gameObject.SetActive(true);
            }));
        }
    }
}
