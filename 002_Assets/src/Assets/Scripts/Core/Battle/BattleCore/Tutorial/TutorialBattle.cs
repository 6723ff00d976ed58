/*
 * Starts a tutorial battle. It hides the menu and command UI, plays the screen transition, and
 * lets enemies appear. After that it plays the player cut-in, turns the UI back on and creates the
 * TutorialManager object holding BattleTutorialStateManager, which the other tutorial classes
 * consult. NextStart then always sends the next battle's turn start to that state manager.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialBattle : Battle
    {
        public TutorialBattle()
        {
        }
        public override void Start()
        {
            var uiRootManager = UIRootManager.Instance;
            uiRootManager.OnMenuDisable(false);
            uiRootManager.OnChangeCommand(false);
            uiRootManager.FullScreenForeGrand.SetActive(false);

            // コルーチン内でコルーチンを呼ばないための先行処理
            var cutIn = this.BattleManager.WaitCoroutine(
                BattleYielders.WaitForEndOfFrame(),
                () => this.BattleManager.Turn.OnShowCutInAnimation(Turn.CutInType.Player));
            var transitionEndAction = new Action(() =>
            {
                this.BattleManager.StartCoroutineContinue(
                    cutIn,
                    this.BattleManager.ConvertToCoroutine(
                        () =>
                        {
                            uiRootManager.OnMenuEnable();
                            uiRootManager.OnChangeCommand(true);
                            // BattleTutorialStateManager exists only from this point on. Several
                            // tutorial classes check Exists or the instance before relying on it.
                            var tutorialManager = new GameObject("TutorialManager");
                            tutorialManager.AddComponent<BattleTutorialStateManager>();
                        }));
            });

            PrepareEnemyEncount();

            // トランジション演出
            var battleResourceManager = BattleResourceManager.Instance;
            var transitionPrefab = battleResourceManager.TransitionPrefab;
            var gameResultFrontPanel = BattleResourceManager.Instance.GameResultFrontPanel;
            var transitionController = battleResourceManager.Spawn(transitionPrefab, gameResultFrontPanel);
            // As the first sibling, the transition is drawn beneath the panel's other children.
            transitionController.transform.SetAsFirstSibling();
            transitionController.gameObject.SetActive(true);
            // The destroy step is appended after the coroutine start. The combined delegate that
            // EnemyEncount receives therefore continues the cut-in coroutine first and destroys
            // this transition object second.
            transitionEndAction += () => UnityEngine.Object.Destroy(transitionController.gameObject);

            UIRootManager.Instance.TransitionController.AnimationActive(() =>
            {
                // 敵出現
                this.BattleManager.StartCoroutine(EnemyEncount(transitionEndAction));
            });
        }

        /// <summary>
        /// 次のバトル開始 .
        /// </summary>
        /// <param name="turnInitCompleteAction">ターン開始後のアクション</param>
        public override void NextStart(Action turnInitCompleteAction = null)
        {
            // The caller's turnInitCompleteAction is ignored; the base always receives the state
            // manager's ExecuteNextBattleStart instead.
            base.NextStart(() => SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.ExecuteNextBattleStart());
        }
    }
}
