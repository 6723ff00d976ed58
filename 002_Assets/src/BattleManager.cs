/*
 * Builds a battle scene from the data handed over by BattleDataHolder and holds the shared battle
 * state that other scene code reaches through the singleton instance. Awake creates the quest
 * master, the player Character models and the battle subsystems through BattleActivator, then sets
 * IsReady. Start waits for the character loader, background, effects and sounds, creates the
 * player controllers and starts either the first battle or the one a restart resumes. The side
 * whose turn it is in Turn decides which array, Players or Enemies, counts as attacker or target
 * in the Get helpers and in target selection. LateUpdate drives the subsystems each frame once
 * IsReady is set, and OnDestroy releases their resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using AuraGimmicks = Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks;
using Yielder = Assets.Scripts.Core.Battle.BattleCore.Yielder;

public class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    #region GameObject

    /// <summary>
    /// プレイヤーの合計ダメージ表示プレハブ
    /// </summary>
    public GameObject DamagePointTotalPlayerParentObject;

    /// <summary>
    /// エネミーの合計ダメージ表示プレハブ
    /// </summary>
    public GameObject DamagePointTotalEnemyParentObject;

    /// <summary>
    /// 各プレイヤーのダメージ表示プレハブの親
    /// </summary>
    public GameObject DamagePointEachPlayerParentObject;

    /// <summary>
    /// 各エネミーのダメージ表示プレハブの親
    /// </summary>
    public GameObject DamagePointEachEnemyParentObject;

    /// <summary>
    /// バーストチェインのカットイン表示プレハブ
    /// </summary>
    public GameObject BurstChainCutInParentObject;

    /// <summary>
    /// <para>バーストチェインのカウントダウンテキスト</para>
    /// </summary>
    public BurstChainCountDownController BurstChainCountDown;

    /// <summary>
    /// <para>プレイヤーの親オブジェクト</para>
    /// <para>控えキャラを活性化する為</para>
    /// </summary>
    public GameObject[] PlayerParentObjects;

    /// <summary>
    /// <para>エネミーの親オブジェクト</para>
    /// <para>控えキャラがいた場合に活性化する為</para>
    /// </summary>
    public GameObject[] EnemyParentObjects;

    /// <summary>
    /// <para>戦況のターゲットカーソルのUI</para>
    /// <para>マネージャー生成後に生成しないと前面に移動したキャラクターが上に来てしまう為</para>
    /// </summary>
    public TargetController TargetController;

    /// <summary>
    /// イベントシステム(バーストマークを制御)
    /// </summary>
    public EventSystem EventSystem;

    #endregion

    /// <summary>
    /// <para>攻撃時点でのターゲット位置</para>
    /// </summary>
    public ReactiveProperty<DeckPosition> TargetDeckPosition;

    /// <summary>
    /// <para>攻撃時点でのターゲット位置</para>
    /// <para>戦況でキャラクターをタップしたら設定します(強制)</para>
    /// <para>チェインかの場合は現在の値を参照しません</para>
    /// </summary>
    public DeckPosition PlayerSettingsTargetDeckPosition { get; set; }

    /// <summary>
    /// <para>プレイヤーの画面座標と同じインデックス順</para>
    /// <para>PlayerManagerを軸に操作する場合はキャラクターの配置も考慮しないといけない</para>
    /// <para>特にプレイヤーのHPが0の場合を外す必要がある</para>
    /// </summary>
    public AbstractCharacterController[] Players { get; private set; }

    /// <summary>
    /// <para>エネミーの画面座標と同じインデックス順</para>
    /// <para>一歩目はマスタから生成する</para>
    /// <para>アタックフェイズ開始でAPIからもらった時点でマスタから生成したインスタンスのIDがかぶった場合は作らない</para>
    /// <para>キャプチャした施設の保険PLAYERのみAPIからもらう</para>
    /// </summary>
    public AbstractCharacterController[] Enemies { get; private set; }

    public IEnumerable<AbstractCharacterController> AllCharacterControllers
    {
        get
        {
            // Players come first, then Enemies. Concat is lazy but keeps the two arrays read at
            // the time of the get, so an enumerable already obtained does not see a later
            // reassignment through SetEnemyControllers or Start.
            return Players.Concat(Enemies);
        }
    }

    public BattleContinueApiController BattleContinueApiController { get; private set; }

    public BattleResultCutInController BattleResultCutInController { get; set; }

    public BattleActivator BattleActivator { get; private set;  }

    public BattleSortingLayer BattleSortingLayer { get; private set; }

    public QuestMaster QuestMaster { get; set; }

    public BurstChain BurstChain { get; private set; }

    public BurstAttackState BurstAttackState { get; private set; }

    public BurstChainState BurstChainState { get; private set; }

    public ChaseAction ChaseAction { get; private set; }

    public AuraGimmicks.AuraGimmick AuraGimmick { get; private set; }

    public Quest Quest { get; private set; }

    public Battle Battle { get; private set; }

    public Turn Turn { get; private set; }

    public Combo Combo { get; private set; }

    public EnemyAttack EnemyAttack { get; private set; }
    
    public EnemyBurstAttack EnemyBurstAttack { get; private set; }

    public EnemySkill EnemySkill { get; private set; }

    public Heart Heart { get; private set; }

    /// <summary>
    /// 現在のバトルの終了フラグ
    /// </summary>
    public IReactiveProperty<bool> IsEnd
    {
        // Battle is only created in Awake, so reading this before Awake has run on the singleton
        // throws a NullReferenceException.
        get { return Battle.IsEnd; }
    }

    /// <summary>
    /// <para>アーマチャー(ユーザー&エネミー)、3Dユニット(ユーザー&エネミー)の状態を評価します</para>
    /// </summary>
    public bool IsAttackEnd
    {
        get
        {
			// Only the side whose turn it is gets checked. All returns true for an empty array, so
			// before any controllers exist this reports the attack as ended.
			return GetAttackCharacterControllers().All(x=> x.IsAttackEnd);
        }
    }

    /// <summary>
    /// 自キャラクターの初期化完了フラグ
    /// </summary>
    public bool IsReadyPlayers { get; private set; }

    /// <summary>
    /// 初期化完了フラグ
    /// </summary>
    public bool IsReady { get; private set; }

    /// <summary>
    /// サウンドの初期化完了フラグ
    /// すべてが完了すればtrue
    /// </summary>
    public bool IsReadySounds { get; set; }

    /// <summary>
    /// エフェクトの初期化完了フラグ
    /// すべてが完了すればtrue
    /// </summary>
    public bool IsReadyEffects { get; set; }

    /// <summary>
    /// When true, UseApOrTicket skips consumption and only runs its completion action. Nothing in
    /// this class sets it.
    /// </summary>
    public bool IsUsedApOrTicket { get; set; }

    /// <summary>
    /// <para>一方のキャラクターが全て倒されたか</para>
    /// <para>キャラクター作成で不整合が発生した時の対処のため追加</para>
    /// </summary>
    public bool IsAnySideAllDead
    {
        // Where(x => x) uses Unity's object truth test to skip destroyed or missing controllers. A
        // side counts as wiped out only when none of its characters is alive and every remaining
        // controller has finished dying. The player side is tested first. For example, with one
        // player still alive the result depends only on whether the enemy side is wiped out.
        get
        {
            //プレイヤー側の全キャラクターが倒されているか
            if (Players.Count(x => x.Character.IsAlive.Value) > 0
                || !Players.Where(x => x).All(x => x.IsCompletedDead))
            {
                //エネミー側の全キャラクターが倒されているか
                return Enemies.Count(x => x.Character.IsAlive.Value) <= 0
                       && Enemies.Where(x => x).All(x => x.IsCompletedDead);
            }

            return true;
        }
    }

    public int LoadedResourceCount { get; set; }

    public int NeedTotalResourceCount { get; set; }

    public IObservable<Unit> InputObservable { get; private set; }

    /// <summary>
    /// 攻撃側が変わるたびにその側を流す（購読したときの攻撃側は流さないので、最初に流れるのはキャラクターが揃ったバトル中）
    /// </summary>
    public IObservable<BattleConstBase.PlayerType> PlayerTypeObservable
    {
        get { return Turn.TurnSide.SkipLatestValueOnSubscribe(); }
    }

    /// <summary>
    /// <para>前のシーンから引き継いだバトルデータからバトルを組み立てる</para>
    /// <para>シーンの各コントローラーが参照できるよう、Startより前に行う</para>
    /// </summary>
    private new void Awake()
    {
        // After base.Awake, any manager that is not the singleton Instance returns here without
        // building anything, so its IsReady stays false and LateUpdate does nothing for it.
        base.Awake();
        if (Instance != this)
        {
            return;
        }

        var battleDataHolder = SingletonMonoBehaviour<BattleDataHolder>.Instance;
        var apiModel = battleDataHolder.BattleApiModel;

        // The mode flags given here shape every CreateInstance call below, so the activator has to
        // exist before any subsystem is built.
        BattleActivator = new BattleActivator(battleDataHolder.IsMultiQuest, battleDataHolder.IsRaidBattle, battleDataHolder.IsArenaBattle,
            battleDataHolder.IsGvGFirst, battleDataHolder.IsGvGSecond, battleDataHolder.IsTutorial);
        // Empty arrays rather than null, so the Get helpers, IsAttackEnd and
        // AllCharacterControllers can run before Start creates the controllers.
        Players = new AbstractCharacterController[0];
        Enemies = new AbstractCharacterController[0];

        // 敵はクエストマスタ、味方はAPIの結果から作る（ローダー類はこの2つを待っている）
        QuestMaster = new QuestMaster(apiModel.QuestMaster);
        battleDataHolder.QuestMaster = QuestMaster;
        // The API player data becomes Character models here. Start later builds the player
        // controllers from this same array on the holder.
        battleDataHolder.Players = apiModel.Players
            .Select(x => (Character)BattleActivator.CreateInstance(BattleActivator.InstanceType.Character, x, BattleConstBase.PlayerType.Player))
            .ToArray();

        BattleSortingLayer = (BattleSortingLayer)BattleActivator.CreateInstance(BattleActivator.InstanceType.BattleSortingLayer);
        Quest = (Quest)BattleActivator.CreateInstance(BattleActivator.InstanceType.Quest);
        // 中断したバトルの再開時はターン数や記録を引き継ぐ
        Turn = (Turn)BattleActivator.CreateInstance(BattleActivator.InstanceType.Turn, battleDataHolder.TurnCount);
        Turn.CreateCutIn();
        Combo = new Combo(apiModel.MaxComboCount);
        BurstAttackState = (BurstAttackState)BattleActivator.CreateInstance(BattleActivator.InstanceType.BurstAttackState, this, apiModel.MaxBurstAttackContinueCount);
        BurstChainState = (BurstChainState)BattleActivator.CreateInstance(BattleActivator.InstanceType.BurstChainState,
            BurstChainCountDown.gameObject, apiModel.MaxBurstChainRollCount, apiModel.TotalBurstChainCount, apiModel.TotalFullBurstChainCount);
        BurstChain = (BurstChain)BattleActivator.CreateInstance(BattleActivator.InstanceType.BurstChain, BurstChainCutInParentObject);
        ChaseAction = (ChaseAction)BattleActivator.CreateInstance(BattleActivator.InstanceType.ChaseAction, apiModel.TotalPerfectChaseActionCount);
        AuraGimmick = (AuraGimmicks.AuraGimmick)BattleActivator.CreateInstance(BattleActivator.InstanceType.AuraGimmick,
            apiModel.AuraGimmickCurrentCastTurn, apiModel.AuraGimmickCurrentCastTurn, apiModel.AuraEffectCounts);
        Heart = (Heart)BattleActivator.CreateInstance(BattleActivator.InstanceType.Heart);
        EnemyAttack = (EnemyAttack)BattleActivator.CreateInstance(BattleActivator.InstanceType.EnemyAttack);
        EnemyBurstAttack = (EnemyBurstAttack)BattleActivator.CreateInstance(BattleActivator.InstanceType.EnemyBurstAttack);
        EnemySkill = (EnemySkill)BattleActivator.CreateInstance(BattleActivator.InstanceType.EnemySkill);
        // Battle is built after the other subsystems. Start then calls its CreateInstances,
        // Increment, Init and Start in that order.
        Battle = (Battle)BattleActivator.CreateInstance(BattleActivator.InstanceType.Battle);
        BattleContinueApiController = gameObject.AddComponent<BattleContinueApiController>();

        // 戦場のタップ
        InputObservable = Observable.EveryUpdate().Where(_ => Input.GetMouseButtonDown(0)).AsUnitObservable().Share();

        // IsReady is set only after all the subsystems above exist. LateUpdate checks it before
        // touching them.
        IsReady = true;
    }

    /// <summary>
    /// <para>リソースの読み込みが終わったら味方と1戦目の敵を生成してバトルを開始する</para>
    /// </summary>
    private IEnumerator Start()
    {
        var battleDataHolder = SingletonMonoBehaviour<BattleDataHolder>.Instance;
        var apiModel = battleDataHolder.BattleApiModel;

        // Sorting layer setup runs as its own coroutine, and Start does not wait for it to finish.
        StartCoroutine(BattleSortingLayer.Initialize());
        Quest.PlayBgm();
        // A null completion action is passed, so nothing further runs once consumption is done or
        // skipped.
        UseApOrTicket(Quest.ShouldUseApOrTicketByStartLoading, null);

        // Polls once per frame until all four report ready. IsReadyEffects and IsReadySounds are
        // not set in this class.
        while (!SingletonMonoBehaviour<CharacterLoader>.Instance.IsReady || !BackGroundController.Instance.IsReady
            || !IsReadyEffects || !IsReadySounds)
        {
            yield return null;
        }

        // IsReadyPlayers becomes true only after the controllers exist and Players has been
        // replaced.
        Players = Battle.CreateInstances(PlayerParentObjects, battleDataHolder.Players, BattleConstBase.PlayerType.Player);
        IsReadyPlayers = true;

        // 再開時は戦闘中のバトルから、それ以外は1戦目から
        var battleMaster = apiModel.IsReStartBattle
            ? QuestMaster.BattleMasters.FirstOrDefault(x => x.BattleStatus == BattleConstBase.BattleStatus.バトル中)
            : null;
        // For example, on a restart whose quest master marks battle 3 as in progress, battleCount
        // is 3 and Battle.Increment(2) is called. A fresh start, or a restart with no in-progress
        // entry, uses 1 and Increment(0).
        var battleCount = battleMaster != null ? battleMaster.BattleCount : 1;
        Battle.Increment(battleCount - 1);
        Battle.Init(battleCount, apiModel.IsReStartBattle);
        Battle.Start();
    }

    /// <summary>
    /// <para>PvPの部分的リソース更新専用</para>
    /// <para>FriendManagerをそのまま使う</para>
    /// </summary>
    /// <param name="enemies"></param>
    public void SetEnemyControllers(AbstractCharacterController[] enemies)
    {
        // Replaces the whole array. The Get helpers, AllCharacterControllers and target selection
        // read the new array on their next call.
        Enemies = enemies;
    }

    /// <summary>
    /// <para>ターゲットのデッキ位置条件を選択する関数</para>
    /// <para>LINQで選出したコンテナを受け取る</para>
    /// <para>call from: Editor, PlayerCharacterController, PartyStatusController, Turn.Set</para>
    /// </summary>
    public readonly Func<IEnumerable<AbstractCharacterController>, IEnumerable<AbstractCharacterController>> PlayerTargetSelector = targets => targets.Where(x => x.Character.IsAlive.Value && !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.ステルス)).OrderByDescending(x => x.BasePosition.x);

    /// <summary>
    /// <para>ターゲットのデッキ位置条件を選択する関数</para>
    /// <para>LINQで選出したコンテナを受け取る</para>
    /// <para>call from: Editor, FriendController, PartyStatusController, Turn.Set</para>
    /// </summary>
    public readonly Func<IEnumerable<AbstractCharacterController>, IEnumerable<AbstractCharacterController>> EnemyTargetSelector = targets => targets.Where(x => x.Character.IsAlive.Value && !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.ステルス)).OrderBy(x => x.BasePosition.x);

    /// <summary>
    /// <para>ターゲットのデッキ位置条件を選択する関数</para>
    /// <para>LINQで選出したコンテナを受け取る</para>
    /// <para>call from: BurstChain.cs(BurstAttackState)</para>
    /// </summary>
    public readonly Func<AbstractCharacterController[], bool, IEnumerable<AbstractCharacterController>> TargetSelector = (targets, isAllTarget) =>
    {
        // When isAllTarget is false and some living target has 注目, only those targets are
        // returned, so a decoy overrides normal targeting. Stealth is not checked on this branch.
        if (isAllTarget == false)
        {
            //囮(挑発スキル)は優先
            if (targets.Any(x => x.Character.IsAlive.Value 
                && x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.注目)))
            {
                return targets.Where(x => x.Character.IsAlive.Value && x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.注目));
            }
        }


        // Otherwise the result is every living target without ステルス, in array order.
        return targets.Where(x
                    => x.Character.IsAlive.Value
                       && !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.ステルス));
    };

    /// <summary>
    /// Accepts the position only if a character at it on the current target side passes
    /// TargetSelector(…, false) and is not IsDied. For example, while a living enemy elsewhere has
    /// 注目, any other position is rejected. TargetDeckPosition is created on the first success, so
    /// it stays null until then.
    /// </summary>
    public bool TrySetTargetDeckPosition(DeckPosition targetDeckPosition)
    {
        var targetControllers = TargetSelector(GetTargetCharacterController(), false);

        var targetController = targetControllers.FirstOrDefault(x => x.Character.DeckPosition == targetDeckPosition);

        if (targetController == null || targetController.IsDied) return false;

        if (TargetDeckPosition == null)
        {
            TargetDeckPosition = new ReactiveProperty<DeckPosition>
            {
                Value = targetDeckPosition
            };
        }
        else
        {
            TargetDeckPosition.Value = targetDeckPosition;
        }

        return true;
    }

    /// <summary>
    /// Picks a target automatically. It filters the target side with TargetSelector, then orders by
    /// BasePosition.x, descending on the player's turn and ascending otherwise, and hands the first
    /// result's deck position to the overload above.
    /// </summary>
    public bool TrySetTargetDeckPosition()
    {
        var targetControllers = TargetSelector(GetTargetCharacterController(), false);
        // フレンドマネージャーのため
        var results = (Turn.IsPlayer.Value) ? PlayerTargetSelector(targetControllers).ToArray() : EnemyTargetSelector(targetControllers).ToArray();

        if (!results.Any())
        {
            return false;
        }

        var targetDeckPosition = results.Select(x => x.Character.DeckPosition).First();

        var nextTarget = results.FirstOrDefault(x => x.Character.DeckPosition == targetDeckPosition);

        if (nextTarget == null)
        {
            return false;
        }

        TrySetTargetDeckPosition(nextTarget.Character.DeckPosition);
        
        return true;
    }

    /// <summary>
    /// カメラのレイアウト順序の制御
    /// </summary>
    private void LateUpdate()
    {
        try
        {
            // An exception thrown by any of the steps below is caught, which skips the remaining
            // steps for that frame only.
            if (!IsReady)
            {
                return;
            }

            Battle.LateUpdate();
            Turn.LateUpdate();
            ChaseAction.LateUpdate();
            EnemyAttack.LateUpdate();
            EnemyBurstAttack.LateUpdate();

            // The character sorting layers are reapplied only when BattleSortingLayer flags a
            // reset. The target cursor's layer is changed right after, so it keeps in step with
            // the characters.
            if (BattleSortingLayer.IsResetSortingLayer)
            {
                BattleSortingLayer.SetCharacterSortingLayer(isForced: false);

                TargetController.ChanageSortingLayer();
            }
        }
        catch (Exception)
        {
        }
    }

    public void OnDestroy()
    {
        if (Background.Instance)
        {
            Background.Instance.StartAnimation();
        }

        // Quest and BurstChain are null-checked because a duplicate manager that returned early
        // from Awake never created them.
        if (Quest != null)
        {
            Quest.OnDestroy();
        }

        if (BurstChain != null)
        {
            BurstChain.OnDestroy();
        }

        // The yielder release runs on every destroy, including for a duplicate manager.
        Yielder.BattleYielders.Release();

        base.OnDestroy();
    }

    /// <summary>
    /// Moves each character's parent transform, not the character itself, to the character's
    /// BasePosition. The array must not contain null entries.
    /// </summary>
    public void SetBasePosition(AbstractCharacterController[] characters)
    {
        for (int i = 0; i < characters.Length; i++)
        {
            characters[i].transform.parent.position = characters[i].BasePosition;
        }
    }

    /// <summary>
    /// 現在の攻撃ターン側のキャラクター
    /// </summary>
    /// <returns></returns>
    public AbstractCharacterController[] GetAttackCharacterControllers()
    {
        // Turn.IsPlayer picks the side. On the player's turn the attackers are Players and the
        // targets are Enemies, and it is the reverse on the enemy's turn. The other Get helpers
        // follow the same rule.
        return Turn.IsPlayer.Value ? Players : Enemies;
    }

    /// <summary>
    /// 現在の攻撃ターン側のキャラクター
    /// </summary>
    /// <returns></returns>
    public IEnumerable<AbstractCharacterController> GetAttackCharacterController(Func<AbstractCharacterController, bool> selector)
    {
        // The side is chosen at call time, but Where is lazy, so the selector only runs when the
        // result is enumerated.
        return Turn.IsPlayer.Value ? Players.Where(x => selector(x)) : Enemies.Where(x => selector(x));
    }

    /// <summary>
    /// 現在の攻撃ターン側のキャラクター
    /// </summary>
    /// <returns></returns>
    public AbstractCharacterController GetAttackCharacterController(DeckPosition deckPosition)
    {
        // FirstOrDefault returns null when no character on that side has the deck position.
        return Turn.IsPlayer.Value ? Players.FirstOrDefault(x => x.Character.DeckPosition == deckPosition) : Enemies.FirstOrDefault(x => x.Character.DeckPosition == deckPosition);
    }

    /// <summary>
    /// 現在の対象ターン側のキャラクター
    /// </summary>
    /// <returns></returns>
    public AbstractCharacterController[] GetTargetCharacterController()
    {
        return Turn.IsPlayer.Value ? Enemies : Players;
    }

    /// <summary>
    /// 現在の対象ターン側のキャラクター
    /// </summary>
    /// <returns></returns>
    public IEnumerable<AbstractCharacterController> GetTargetCharacterController(Func<AbstractCharacterController, bool> selector)
    {
        return Turn.IsPlayer.Value ? Enemies.Where(x => selector(x)) : Players.Where(x => selector(x));
    }

    /// <summary>
    /// 現在の対象ターン側のキャラクター
    /// </summary>
    /// <returns></returns>
    public AbstractCharacterController GetTargetCharacterController(DeckPosition deckPosition)
    {
        // Returns null when no character on the target side has the deck position.
        return Turn.IsPlayer.Value ? Enemies.FirstOrDefault(x => x.Character.DeckPosition == deckPosition) : Players.FirstOrDefault(x => x.Character.DeckPosition == deckPosition);
    }

    /// <summary>
    /// バトルを再開する処理
    /// </summary>
    public void ContinueBattle()
    {
        Turn.IsContinued = true;

        for (int i = 0; i < Enemies.Length; i++)
        {
            // Enemy attack motion queues, and any burst attack motions, are reset so that no
            // queued enemy action carries over into the continued battle.
            Enemies[i].Attack.ResetMotionQueue();

            if (Enemies[i].BurstAttack != null)
            {
                Enemies[i].BurstAttack.ResetMotion();
            }
        }

        for (int i = 0; i < Players.Length; i++)
        {
            bool isRecovered;
            // Adds each player's full maximum hit points and then revives them. The isRecovered
            // result is not read.
            Players[i].Character.AddHitPoint(Players[i].Character.MaxHitPoint.Get(), out isRecovered);

            Players[i].OnRevive(true, null);
        }

        Battle.BattleStatus.Value = BattleConstBase.BattleStatus.バトル中;
        
        // First throws if the quest master has no entry for the current battle count. The matching
        // entry is set back to in progress so it agrees with Battle.BattleStatus.
        var currentBattle = QuestMaster.BattleMasters.First(x => x.BattleCount == Battle.CurrentBattleCount);

        currentBattle.BattleStatus = Battle.BattleStatus.Value;

        // Burst attack is disabled and IsEnd is cleared before Turn.Change hands over the turn.
        BurstAttackState.CanExecute.Value = false;

        Battle.IsEnd.Value = false;

        //コンテニューした時
        Turn.Change();
    }

    /// <summary>
    /// アニメーションのスロー開始
    /// </summary>
    /// <param name="speed">スロー倍率</param>
    public void AnimationSlowStart(float speed)
    {
        // Time.timeScale is global in Unity, so this slows every time-scaled update, not only the
        // battle animations. For example, 0.5 halves their speed until AnimationSlowEnd restores
        // 1.
        Time.timeScale = speed;
    }

    /// <summary>
    /// アニメーションのスロー終了
    /// </summary>
    public void AnimationSlowEnd()
    {
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// アニメーション再生を中断
    /// </summary>
    public void AnimationPause()
    {
        // Players are paused first, then Enemies. Only controllers in the arrays at the time of
        // the call are affected, and AnimationResume undoes it the same way.
        for (int i = 0; i < Players.Length; i++)
        {
            Players[i].OnAnimationPause();
        }
        for (int i = 0; i < Enemies.Length; i++)
        {
            Enemies[i].OnAnimationPause();
        }
    }

    /// <summary>
    /// アニメーション再生を再開
    /// </summary>
    public void AnimationResume()
    {
        for (int i = 0; i < Players.Length; i++)
        {
            Players[i].OnAnimationResume();
        }
        for (int i = 0; i < Enemies.Length; i++)
        {
            Enemies[i].OnAnimationResume();
        }
    }

    /// <summary>
    /// APまたはチケット消費
    /// </summary>
    /// <param name="canUseApOrTicket"></param>
    public void UseApOrTicket(bool canUseApOrTicket, UnityEngine.Events.UnityAction completeAction)
    {
        // When consumption is not allowed or has already happened, completeAction runs right away
        // in this call. Otherwise Quest.UseApOrTicket receives it and decides when it runs.
        if (canUseApOrTicket == false || IsUsedApOrTicket == true)
        {
            if (completeAction != null)
            {
                completeAction();
            }

            return;
        }

        Quest.UseApOrTicket(completeAction);
    }
}
