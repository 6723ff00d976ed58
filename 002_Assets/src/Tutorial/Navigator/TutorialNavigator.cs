/*
 * Provides the base every tutorial guide derives from. The constructor stores the controllers,
 * prefab, caller and tap stream in protected properties and hides the arrow, and subclasses build
 * their step chain from these in Navigate. State changes, input locking and event-system switching
 * are passed on to the TutorialStateManager singleton. The tutorial state is static, so it is
 * shared across every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;

namespace Tutorial.Navigator
{
    /// <summary>
    /// チュートリアル案内の基底クラス
    /// </summary>
    internal abstract class TutorialNavigator
    {
        /// <summary>
        /// ナビゲートする
        /// </summary>
        internal abstract void Navigate();

        /// <summary>
        /// クリックスキップしはじめるまでの猶予
        /// </summary>
        protected readonly TimeSpan SkipDelay = TimeSpan.FromSeconds(1);
        /// <summary>
        /// 矢印制御管理
        /// </summary>
        protected readonly List<TutorialArrowPrefabController> ArrowControllers = new List<TutorialArrowPrefabController>();

        /// <summary>
        /// 全TutorialNavigatorで共有するTutorialState
        /// </summary>
        protected static ClientTutorialState TutorialState { get; private set; }

        /// <summary>
        /// The MonoBehaviour that hosts coroutines started by subclasses, as the raid top guide
        /// does with StartCoroutineContinue.
        /// </summary>
        protected MonoBehaviour Caller { get; private set; }

        protected TutorialStartPrefabController StartController { get; private set; }
        
        protected TutorialArrowPrefabController ArrowController { get; private set; }

        protected TutorialBalloonPrefabController BalloonController { get; private set; }

        protected TutorialFramePrefabController FrameController { get; private set; }

        protected GameObject TutorialArrowPrefab { get; private set; }

        /// <summary>
        /// The tap stream that subclasses merge with the balloon's skip signal to start their step
        /// chains.
        /// </summary>
        protected IObservable<Unit> Click { get; private set; }

        /// <summary>
        /// 吹き出しをタップした時（進行の手順の一つ）
        /// </summary>
        protected IObservable<Unit> NextBalloonClickSubject { get { return BalloonController.ClickActionSubject; } }

        /// <summary>
        /// 開始パネルをタップした時（進行の手順の一つ）
        /// </summary>
        protected IObservable<Unit> NextPanelClickSubject { get { return BalloonController.ClickActionSubject; } }

        /// <summary>
        /// Requires arrowController to be non-null, because its game object is deactivated at the
        /// end of the constructor.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        internal TutorialNavigator(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
        {
            Caller = caller;
            // Overwrites the static state shared by every navigator, so the most recently
            // constructed one decides its value. For the raid tutorial case, the factory passes a
            // more specific raid state here.
            TutorialState = clientTutorialState;
            StartController = startController;
            ArrowController = arrowController;
            BalloonController = balloonController;
            FrameController = frameController;
            TutorialArrowPrefab = tutorialArrowPrefab;
            Click = click;
            // 矢印非表示
            ArrowController.gameObject.SetActive(false);
        }

        /// <summary>
        /// 進行中のチュートリアルステートの更新
        /// </summary>
        protected void NavigateTo(ClientTutorialState state)
        {
            // This and the two helpers below only forward to TutorialStateManager.Instance and
            // assume that singleton exists.
            TutorialStateManager.Instance.StartTutorial(state);
        }

        /// <summary>
        /// UIの操作知覚を変更する
        /// </summary>
        /// <param name="state"></param>
        protected void SwitchCanvasGroupInteractable(ClientTutorialState state)
        {
            TutorialStateManager.Instance.SwitchCanvasGroupInteractable(state);
        }

        /// <summary>
        /// イベントシステムの有効無効を切り替える
        /// </summary>
        protected void SwitchEventSystem(bool isEnabled)
        {
            // Every raid guide except the raid top guide calls this with true as its final step,
            // giving input back to the UI.
            TutorialStateManager.Instance.SwitchEventSystem(isEnabled);
        }
    }
}
