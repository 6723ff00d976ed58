/*
 * Singleton hub for the battle screen UI. It holds the inspector-assigned controllers, the mode
 * flags read by the menu buttons, and the objects built for the current battle. Start waits for
 * BattleManager to be ready, then creates the auto command, battle log, stamp view and loading
 * text. It subscribes to the battle's turn, burst and end streams, mirrors them into flags and
 * ends burst effects on the command controllers, and sets IsReady last, which other controllers
 * poll before they initialise. The public methods fan a single call out to the command controllers
 * or the menu buttons.
 */
using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Extensions;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using Burst.Shared.Dto.Battle.Const;

public class UIRootManager : SingletonMonoBehaviour<UIRootManager>
{
    #region アクセサ

    #region UI

    /// <summary>
    /// Set as soon as AutoCommand has been created, earlier in Start than IsReady.
    /// </summary>
    [HideInInspector]
    public bool IsReadyAutoCommand;

    /// <summary>
    /// Set at the very end of Start, after every subscription; UIMenuController and
    /// UIPauseController both wait for it.
    /// </summary>
    [HideInInspector]
    public bool IsReady;

    /// <summary>
    /// OnAbnormalState looks up a controller here by DeckPosition with First, which throws if no
    /// entry has that position.
    /// </summary>
    public UICommandController[] CommandControllers;

    public UITargetController UiTargetController;

    public UIStatusControlller UiStatusControlller;

    public UIMenuController UiMenuController;

    public UISkillController UiSkillController;

    public UISkillViewController UiSkillViewController;

    public UIOrderController UiOrderController;

    public UIRaidOrderController UiRaidOrderController;

    public UIRaidGaugeController UiRaidGaugeController;

    public UIBattleLogViewController UiBattleLogViewController;

    public UIChaseActionController UiChaseViewController;

    public UIGoldCountController UiGoldCountController;

    public UIDropRewardCountController UiDropRewardCountController;

    public UITurnController UiTurnController;

    public UIDropController UiDropController;

    public UIComboController UiComboController;

    public UIDamageController UiDamageController;

    public UISliceInController UiSliceInController;

    public UIAutoController UiAutoController;

    public UIBurstFlickCursorController BurstFlickCursor;

    public UIGuardFlickCursorController GuardFlickCursor;

    public UIStageProgressController UIStageProgress;

    public UIBurstAlertController UiBurstAlert;

    public UIBurstRingController UiBurstRing;

    public UISettingsController UiSettings;

    public GameObject FullScreenForeGrand;

    public GameObject StampLogViewContents;

    public GameObject UiCommandButton;

    private TipsController _tipsController;

    #endregion UI

    #region リソース

    /// <summary>
    /// バトルリソースマネージャー
    /// </summary>
    public BattleResourceManager BattleResource { get; private set; }

    public AutoCommand AutoCommand { get; private set; }

    public UIStampViewController StampView { get; private set; }

    public UIMultiStayPrefabController MultiStayAlert { get; private set; }

    #endregion リソース

    #region アクション系

    /// <summary>
    /// トランジション操作コントローラー
    /// </summary>
    public TransitionController TransitionController { get; private set; }

    public bool IsAttackMode { get; set; }

    public bool IsTargetMode { get; set; }

    public bool IsStatusMode { get; set; }

    public bool IsMenuMode { get; set; }

    public bool IsSkillMode { get; set; }

    public bool IsSkillTargetAlly { get; set; }

    public bool IsSkillAllTarget { get; set; }

    /// <summary>
    /// コマンドメニュー中かフラグ
    /// </summary>
    public bool IsOptionMode
    {
        // True while any of the target, status, menu or skill selections is open; attack mode and
        // the skill target flags do not count.
        get { return IsTargetMode || IsStatusMode || IsMenuMode || IsSkillMode; }
    }

    /// <summary>
    /// スタンプ機能が有効かフラグ
    /// </summary>
    public bool IsEnabledStamp
    {
        get
        {
            // Stamps are built in Start only when this is true, so StampView stays null in other
            // kinds of battle.
            return SingletonMonoBehaviour<BattleDataHolder>.Instance.IsMultiQuest ||
                   SingletonMonoBehaviour<BattleDataHolder>.Instance.IsRaidBattle ||
                   SingletonMonoBehaviour<BattleDataHolder>.Instance.IsGvGFirst;
        }
    }

    public DeckPosition BurstAtkPostion { get; set; }

    #endregion アクション系

    public UIBattleLog BattleLog { get; private set; }

    public bool IsEndFlg { get; set; }

    public bool IsBurstCancelFlg { get; set; }

    public bool IsExecutingFlg { get; set; }

    public bool IsPlayerTurnFlg { get; set; }

    #endregion アクセサ

    #region イベント

    /// <summary>
    /// (Unity) 初回フレーム更新前に呼ばれる
    /// </summary>
    private IEnumerator Start()
    {
        // 画像リソースの事前読み込みと動的生成を行うマネージャーの初期化待ち
        while (!SingletonMonoBehaviour<BattleManager>.Exists || !SingletonMonoBehaviour<BattleManager>.Instance.IsReady)
        {
            yield return null;
        }

        // The resources, the auto command, the battle log, the stamps and the transition come
        // with the ready battle manager, as its battle kind makes them.
        BattleResource = SingletonMonoBehaviour<BattleResourceManager>.Instance;
        // The activator supplies battle-specific instances, and each result is cast to the type
        // that was asked for.
        var activator = SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator;
        AutoCommand = (AutoCommand)activator.CreateInstance(BattleActivator.InstanceType.AutoCommand, UiAutoController);
        // Flagged straight after creation, before the rest of Start, so code waiting on this flag
        // can proceed before IsReady.
        IsReadyAutoCommand = true;
        BattleLog = (UIBattleLog)activator.CreateInstance(BattleActivator.InstanceType.UIBattleLog);
        if (IsEnabledStamp) StampView = BattleResource.Spawn<UIStampViewController>(BattleResource.UIStampViewPrefab, BattleResource.FrontCanvas);
        // The stamp view is spawned under FrontCanvas and then filled by its own coroutine, which
        // keeps running after Start moves on.
        if (IsEnabledStamp) StartCoroutine(StampView.Create());
        // Passing true also finds the controller on an inactive child; the result can still be
        // null, which the StartImage call checks.
        TransitionController = GetComponentInChildren<TransitionController>(true);

        var text = BattleResource.Spawn<Text>(BattleResource.UILoadedResource, FullScreenForeGrand.transform);
        // Reset to unit scale after being parented under the foreground.
        text.transform.localScale = Vector3.one;

        // ロード状況に応じて表示文字列を決定
        this.UpdateAsObservable()
            .TakeWhile(
                _ =>
                    (SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount <
                     SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount))
            .Subscribe(__ =>
            {
                // Rebuilt every frame while the loaded count is below the total. With 200 needed,
                // 179 loaded shows the 179/200 text with the notice on a new line, and 180 or more
                // (90 percent) shows the short starting message. TakeWhile ends the stream once
                // the loaded count reaches the total, so the text then keeps its last value.
                var result = (SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount >=
                              SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount *
                              0.9)
                    ? @"まもなくバトルスタート"
                    : string.Format(@"{0}/{1}{2}※初めて挑戦するクエストは{3}読み込みに時間がかかる場合がございます。",
                        SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount,
                        SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount, System.Environment.NewLine, System.Environment.NewLine);
                // Assigns only when the text changes, avoiding a text update every frame.
                if (!text.text.Equals(result)) text.text = result;
            }, ex => { });

        // トランジション操作コントローラーが設定されているならトランジションを終了する
        if (TransitionController) TransitionController.StartImage();

        // プレイヤーのターンかフラグ
        SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsPlayer.Subscribe(isPlayer =>
        {
            // Mirrors each emitted value into a plain flag; the empty error handlers here and
            // below drop stream errors.
            IsPlayerTurnFlg = isPlayer;
        }, ex => { });

        // バトル演出の実行中フラグ
        SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.IsExecuting.Subscribe(isExecuting =>
        {
            IsExecutingFlg = isExecuting;
        }, ex => { });

        // バーストの中止フラグ
        SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.IsCancelBurstAttack.Subscribe(isCancel =>
        {
            // The controller pass runs for every emitted value. For each controller that has a
            // character and a showing burst effect, it ends the burst motion, and it re-enables
            // commands only where AttackNum is not 0.
            IsBurstCancelFlg = isCancel;

            CommandControllers.Where(x => x.CharacterController != null).ForEach(x =>
            {
                if (!x.UiAnimation.IsBurstEffect) return;
                x.UiCommandMotion.BurstAttackEnd();
                if (x.UiCommandMotion.AttackNum != 0)
                    x.OnChangeCommandEnabled(); // バースト中止になれば、攻撃回数0以外はコマンドを有効にする
            });
        }, ex => { });

        // バトルの終了フラグ
        SingletonMonoBehaviour<BattleManager>.Instance.IsEnd.Subscribe(isEnd =>
        {
            IsEndFlg = isEnd;

            // バトルの終了時にバースト関係の演出があれば終了させる
            if (!isEnd) return;
            // When the battle ends, every controller with a character has its burst effect ended
            // and hidden and its commands disabled.
            CommandControllers.Where(x => x.CharacterController != null).ForEach(x =>
            {
                x.UiAnimation.BurstEffectEnd();
                x.BurstEffectGameObject.SetActive(false);
                x.OnChangeCommandDisabled();
            });
        }, ex => { });

        IsReady = true;
    }

    /// <summary>
    /// Only controllers whose DeckPosition is in the given array are reset; an empty array resets
    /// none.
    /// </summary>
    public void OnInitTurn(DeckPosition[] deckPositions)
    {
        // ターンの開始時、指定した位置のコマンドを初期化
        CommandControllers.Where(x => deckPositions.Contains(x.DeckPosition)).ForEach(x => x.OnInitTurn());
    }

    public void OnBattleEnd()
    {
        // ターン表示などが残っていたら非表示
        if (UiOrderController.gameObject.activeSelf) UiOrderController.gameObject.SetActive(false);
        if (UiRaidOrderController.gameObject.activeSelf) UiRaidOrderController.gameObject.SetActive(false);
        if (UiRaidGaugeController.gameObject.activeSelf) UiRaidGaugeController.gameObject.SetActive(false);
        // The turn display is always told to hide, unlike the objects above, which are switched
        // off only if they are active.
        UiTurnController.OnHide();
    }

    #endregion イベント

    #region メソッド

    public IEnumerable<UICommandController> GetUiCommandControllers(Func<UICommandController, bool> selector)
    {
        // Where is lazy: the selector runs again each time the result is enumerated, so it sees
        // the controllers' state at that moment.
        return CommandControllers.Where(selector);
    }

    /// <summary>
    /// コマンドの有効を変更する
    /// </summary>
    public void OnChangeCommand(bool isEnabled, bool isForced = false)
    {
        // isForced is passed to each controller unchanged.
        if (isEnabled)
        {
            CommandControllers.ForEach(x => x.OnChangeCommandEnabled(isForced));
        }
        else
        {
            CommandControllers.ForEach(x => x.OnChangeCommandDisabled(isForced));
        }
    }

    /// <summary>
    /// コマンドメニューを無効にする
    /// </summary>
    public void OnMenuDisable(bool isForced = false)
    {
        // 戻るボタンを無効にする
        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;

        // IsAttackMode makes the menu and skill buttons' OnDisableEnd return early, so they stay
        // disabled until OnMenuEnable clears it.
        IsAttackMode = true;
        UiSkillController.OnDisableStart();

        // Without isForced, only the skill button is disabled. Forced also disables the menu
        // button, and the status and target buttons unless this is a multi quest and it is not the
        // player's own turn.
        if (!isForced) return;
        UiMenuController.OnDisableStart();

        if (!SingletonMonoBehaviour<BattleDataHolder>.Instance.IsMultiQuest)
        {
            UiStatusControlller.OnDisableStart();
            UiTargetController.OnDisableStart();
        }
        else
        {
            // マルチであり、(自分のターンでない場合) 何もしない
            if (!SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsMine) return;

            UiStatusControlller.OnDisableStart();
            UiTargetController.OnDisableStart();
        }
    }

    /// <summary>
    /// コマンドメニューを有効にする
    /// </summary>
    public void OnMenuEnable()
    {
        // 戻るボタンを有効にする
        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = true;

        // Cleared before the OnDisableEnd calls below, which would otherwise return early and
        // leave the menu and skill buttons disabled.
        IsAttackMode = false;
        UiMenuController.OnDisableEnd();
        UiSkillController.OnDisableEnd();
        UiStatusControlller.OnDisableEnd();
        UiTargetController.OnDisableEnd();
    }

    public void OnExecuteChaseAction()
    {
        UiChaseViewController.ChaseActionStart();
    }

    /// <summary>
    /// 指定した異常状態を表示する
    /// </summary>
    public void OnAbnormalState(DeckPosition deckPosition, BattleConstBase.CharacterAbnormalState abnormalState, bool addFlg)
    {
        // First throws if no controller has this deck position.
        var controller = CommandControllers.First(x => x.DeckPosition == deckPosition);
        // A controller that is not yet ready gets the change through its coroutine instead of at
        // once.
        if (controller.IsReady) controller.OnChangeState(abnormalState, addFlg);
        else StartCoroutine(controller.OnChangeStateCoroutine(abnormalState, addFlg));
    }

    /// <summary>
    /// ユーザーIDと現在のレイドバトルの総合ポイントを表示する
    /// </summary>
    public void OnRaidRankingOrder(int userId, int nowTotalPoint)
    {
        // The raid order controller is optional; without one, the call does nothing.
        if (!UiRaidOrderController) return;
        UiRaidOrderController.CreateUiOrder(userId, nowTotalPoint);
    }

    /// <summary>
    /// マルチ放置アラートを生成する
    /// </summary>
    public void CreateMultiStayAlert()
    {
        // プレハブから生成する
        MultiStayAlert =
            BattleResource.Spawn<UIMultiStayPrefabController>(BattleResource.UIMultiStayPrefab, BattleResource.FrontCanvas);

        // インスタンスの取得エラー時は通知しない
        if (!MultiStayAlert) return;

        // A new alert is spawned on each call and the field holds only the latest one, so
        // DestroyMultiStayAlert removes only that one.
        MultiStayAlert.gameObject.SetActive(true);

        // アラートを表示するアニメーションを呼ぶ
        MultiStayAlert.StartAnimation();
    }

    /// <summary>
    /// マルチ放置アラートを削除する
    /// </summary>
    public void DestroyMultiStayAlert()
    {
        // インスタンスの取得エラー時は削除しない
        if (!MultiStayAlert) return;

        // The stop coroutine runs on this manager, not on the alert; the alert is then hidden at
        // once and destroyed 0.1 s later.
        StartCoroutine(MultiStayAlert.StopAnimation());

        // アニメーションが完了してしまうので直接消す
        MultiStayAlert.gameObject.SetActive(false);
        Destroy(MultiStayAlert.gameObject, 0.1f);
    }

    #endregion メソッド
}
