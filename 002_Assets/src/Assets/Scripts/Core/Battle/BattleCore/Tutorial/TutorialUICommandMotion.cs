/*
 * Command button motion for tutorial battles. The tutorial state manager decides whether a tap
 * attacks, whether a burst attack starts and whether a guard runs. A long press opens the burst or
 * guard flick cursor only when the manager permits it, and a successful burst attack is reported
 * back to the manager.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialUICommandMotion : UICommandMotion
    {
        public TutorialUICommandMotion(UICommandController commandController, UICommandAnimation uiAnimation)
            : base(commandController, uiAnimation)
        {
        }

        /// <summary>
        /// ボタンが押下された時の処理。(単押下)
        /// </summary>
        public override void OnClick()
        {
            // Unity's bool conversion of Instance is false when no live manager exists, so taps
            // are ignored then. Otherwise TryExecuteAttack is asked for this character's deck
            // position.
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance && SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryExecuteAttack(Character.DeckPosition))
            {
                base.OnClick();
            }
        }

        public override IEnumerator OnPointerDown()
        {
            IsPointerDown = true;
            // If IsPointerDown is cleared elsewhere, for example when the press ends, the loop
            // stops and no cursor opens.
            while (IsPointerDown)
            {
                PointerDownTime += Time.deltaTime;
                // Long-press threshold: at 60 fps each frame adds about 0.0167 seconds, so the
                // press crosses 0.5 seconds after roughly 30 frames.
                if (PointerDownTime > 0.5f)
                {
                    // Cleared so the coroutine handles the long press once; PointerDownTime is not
                    // reset here.
                    IsPointerDown = false;

                    // バーストフリック.
                    if (this.BattleManager.BurstAttackState.CanExecute.Value && SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.CanShowBurstFlickCursor && UiAnimation.IsNormal)
                    {
                        // Requires that a burst can execute, that the manager allows the burst
                        // cursor and that the button animation is in its normal state.
                        UiRootManager.BurstFlickCursor.OnEnabledFlick(CommandController.DeckPosition);
                    }

                    // 防御アシストフリック
                    if (CharacterController != null && !IsShield && CommandController.AttackMaxCount == CharacterController.Attack.RestCount.Value && SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.CanShowGuardFlickCursor && UiAnimation.IsNormal)
                    {
                        // Shown only when the character is not shielding, its rest attack count
                        // still equals AttackMaxCount, the manager allows it and the animation is
                        // normal. The two checks are independent, so both cursors can open on the
                        // same press.
                        UiRootManager.GuardFlickCursor.OnEnabledFlick(CommandController.DeckPosition);
                    }
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// バーストアクダック押下成功.
        /// </summary>
        public override void BurstAttackStart()
        {
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryBurstAttackStartButton())
            {
                base.BurstAttackStart();
            }
        }

        /// <summary>
        /// バーストアタック実行
        /// </summary>
        /// <returns>実行成功</returns>
        public override bool TryExecuteBurstAttack()
        {
            bool result = base.TryExecuteBurstAttack();
            if (result)
            {
                // The manager is told only after the base reports success, so a failed burst
                // attack leaves the tutorial state untouched.
                SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.ExecuteBurstAttack();
            }

            return result;
        }

        /// <summary>
        /// ガードを実行|アクションを待機する。
        /// </summary>
        public override void ExecuteGuard()
        {
            // TryExeucteGuard gates the guard; when it returns false the base guard is skipped
            // entirely.
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryExeucteGuard())
            {
                base.ExecuteGuard();
            }
        }
    }
}
