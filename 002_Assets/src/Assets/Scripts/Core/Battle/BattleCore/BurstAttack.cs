/*
 * Runs one character's burst attack from gating through cleanup. PrepareExecute checks the
 * cast-turn countdown, status conditions and the shared cancel flag, picks and reserves targets,
 * charges the burst gauge and subscribes once to the end-animation event. Execute then queues the
 * motion, shows the cut-in and pauses other characters. After PrepareMotion moves the queued
 * motion into Motion, each hit's animation event calls Calculate and AddResult, which passes every
 * result through gimmicks, passive skills and abnormal states before applying damage and gauge
 * bonuses. OnEndAnimationEvent resumes all characters, restarts the countdown and clears Motion
 * and the shared IsExecuting flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    ///     バーストアタック（挙動関連）
    /// </summary>
    public class BurstAttack : IAttack
    {
        // バーストアタック実行回数ごとに消費するバーストゲージの量
        protected const float DecreaseBurstgaugeForBurstattack = -20f;

        /// <summary>
        /// Attacker's controller; its PlayerType decides which side's cut-in, execute list and
        /// gauge cost are used.
        /// </summary>
        protected readonly AbstractCharacterController CharacterController;
        /// <summary>
        /// Read from the controller once in the constructor; status checks, deck position and
        /// counters all use this cached reference.
        /// </summary>
        protected readonly Character Character;
        private readonly CharacterAnimation _characterAnimation;

        /// <summary>
        /// Singleton instance read once at construction and used for every lookup of targets, gauge
        /// and turn state.
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// Deck positions of the latest hit's targets, replaced by each hit handler rather than
        /// accumulated.
        /// </summary>
        public List<DeckPosition> LastTargetDeckPositions = new List<DeckPosition>();

        /// <summary>
        /// Configured motion for this attack; PrepareExecute writes its TargetCharacters, so the
        /// targets live on this shared object and change with every preparation.
        /// </summary>
        protected BurstAttackMotion _burstAttackMotion;

        /// <summary>
        /// Motion starts null and the queue empty, so IsExecuting depends only on the animation
        /// until Execute queues a motion.
        /// </summary>
        public BurstAttack(AbstractCharacterController characterController, CharacterAnimation characterAnimation, BurstAttackMotion burstAttackMotion)
        {
            CharacterController = characterController;
            Character = CharacterController.Character;
            _characterAnimation = characterAnimation;
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            _burstAttackMotion = burstAttackMotion;
            MotionExecuteQueue = new Queue<BurstAttackMotion>();
            // The countdown starts from FirstCastTurn, while InitializeCastTurn later restarts it
            // from CastTurn, so the first use and later uses can wait different numbers of turns.
            CastTurn = new ReactiveProperty<int>(_burstAttackMotion.FirstCastTurn);
            Result = new List<AttackResultDto>();
        }

        /// <summary>
        ///     攻撃モーションを返す
        /// </summary>
        public BurstAttackMotion Motion { get; protected set; }

        /// <summary>
        ///     攻撃モーションリスト
        /// </summary>
        public Queue<BurstAttackMotion> MotionExecuteQueue { get; protected set; }

        /// <summary>
        ///     現在のヒット数を返す
        /// </summary>
        public int CurrentHitCount { get; protected set; }

        /// <summary>
        ///     実行済み
        /// </summary>
        private bool IsAlreadyExecuted { get; set; }

        /// <summary>
        ///     発動ターンであるか
        /// </summary>
        public bool IsCastTurn
        {
            // True while the countdown is running, which blocks CanExecute. A player character is
            // blocked only while CastTurn is above 0, e.g. a value of 2 blocks until two
            // decrements reach 0. An enemy is also treated as in its cast turn when it has no
            // motion or its motion's CastTurn is 0.
            get
            {
                if (CharacterController.PlayerType == BattleConstBase.PlayerType.Player)
                {
                    return CastTurn.Value > 0;
                }

                return _burstAttackMotion == null || _burstAttackMotion.CastTurn == 0 || CastTurn.Value > 0;
            }
        }

        /// <summary>
        ///     実行可能か
        /// </summary>
        public bool CanExecute
        {
            // Every condition must hold: not executed since the last InitializeResult, alive,
            // countdown finished, not guarding, and none of 麻痺, バースト封印 or 沈黙.
            get
            {
                return !IsAlreadyExecuted &&
                       Character.IsAlive.Value &&
                       !IsCastTurn &&
                       !CharacterController.IsGuard &&
                       !Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺) &&
                       !Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.バースト封印) &&
                       !Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙);
            }
        }

        /// <summary>
        ///     ターンカウントが減るか
        /// </summary>
        public bool CanDecrementCastTurn
        {
            // The countdown advances only while running and while neither バースト封印 nor 沈黙 is
            // present; 麻痺 blocks execution but not the countdown.
            get
            {
                return IsCastTurn &&
                       !Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.バースト封印) &&
                       !Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙);
            }
        }

        /// <summary>
        ///     攻撃の結果を返す
        /// </summary>
        public List<AttackResultDto> Result { get; protected set; }

        /// <summary>
        /// Turn number of the last countdown change, used by DecrementCastTurn to allow at most one
        /// unforced decrement per turn.
        /// </summary>
        public int UpdatedCastTurn { get; private set; }
        public ReactiveProperty<int> CastTurn { get; protected set; }

        /// <summary>
        ///     後ろに控えたキャラクターが攻撃判定処理を発動する時間
        ///     （攻撃アニメーションの時間及びダメージ表記の表示までの時間）
        /// </summary>
        public float LastAttackTime { get; protected set; }

        /// <summary>
        /// True while a motion is queued, a motion is held in Motion, or the animation reports a
        /// burst attack; OnEndAnimationEvent clears Motion.
        /// </summary>
        public bool IsExecuting => MotionExecuteQueue.Count > 0 || _characterAnimation.IsBurstAttack || Motion != null;

        /// <summary>
        ///     コマンドインプットを行ったかどうか
        /// </summary>
        public bool IsInputCommand { get; protected set; }

        /// <summary>
        ///     バーストアタック
        /// </summary>
        public BurstAttackMotion BurstAttackMotion
        {
            get
            {
                return _burstAttackMotion;
            }
        }

        /// <summary>
        ///     アタックを準備する
        /// </summary>
        /// <param name="isForced">強制的に発動させるか</param>
        public bool PrepareExecute(bool isForced = false)
        {
            // A cancelled burst phase or a dead attacker is rejected before any target is touched,
            // so no reservations or gauge changes happen.
            if (BattleManager.BurstAttackState.IsCancelBurstAttack.Value ||
                CharacterController.IsDied)
            {
                return false;
            }

            if (!CanExecute)
            {
                return false;
            }


            // Unforced preparation needs at least one target that is alive and not in its death
            // action; forced preparation skips this check.
            if (!isForced)
            {
                if (!BattleManager.GetTargetCharacterController(x => x.Character.IsAlive.Value && !x.IsDeadAction).Any())
                {
                    return false;
                }
            }

            AbstractCharacterController[] targetCharacterControllers;

            // Forced mode takes every target-side controller not completely dead, including ones
            // the unforced filters drop for being dead or in their death action.
            if (isForced)
            {
                targetCharacterControllers =
                    BattleManager.GetTargetCharacterController()
                                 .Where(x => !x.IsCompletedDead)
                                 .ToArray();
            }
            else
            {
                // An all-target motion hits every living target not in its death action or
                // completely dead; otherwise TargetSelector's list is narrowed to those at the
                // selected TargetDeckPosition, so a selection with no match yields no target.
                targetCharacterControllers =
                    _burstAttackMotion.IsAllTarget
                        ? BattleManager.GetTargetCharacterController()
                                       .Where(x => x.Character.IsAlive.Value && !x.IsDeadAction && !x.IsCompletedDead)
                                       .ToArray()
                        : BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), true)
                                       .Where(x => x.Character.DeckPosition == BattleManager.TargetDeckPosition.Value)
                                       .ToArray();
            }

            // An empty list here means nothing is reserved and the attack does not proceed.
            if (targetCharacterControllers == null || !targetCharacterControllers.Any())
            {
                return false;
            }


            // Each target gets one reservation keyed by this attacker's deck position; AddResult
            // removes it with the same arguments on the last hit.
            for (int i = 0; i < targetCharacterControllers.Length; i++)
            {
                // 予約状態で攻撃対象に設定する
                targetCharacterControllers[i].AddReserveTarget(
                    isBurst: true,
                    deckPosition: Character.DeckPosition,
                    hitCount: 1
                );
            }

            // Delegates with command input enabled, which is what lets Execute run afterwards.
            return PrepareExecute(targetCharacterControllers, true);
        }

        /// <summary>
        ///     アタックを準備する
        /// </summary>
        /// <param name="targetCharacters">攻撃対象</param>
        /// <param name="isEnableIsInputCommand">コマンドインプット情報を有効にするか</param>
        public bool PrepareExecute(AbstractCharacterController[] targetCharacters, bool isEnableIsInputCommand)
        {
            // 攻撃対象が存在しない場合
            if (targetCharacters == null || !targetCharacters.Any())
            {
                // Returns before setting anything, so IsInputCommand and the shared IsExecuting
                // flag stay as they were.
                return false;
            }

            // 攻撃対象の設定
            _burstAttackMotion.TargetCharacters = targetCharacters;

            // コマンドインプットあり
            if (isEnableIsInputCommand)
            {
                // Without this flag Execute returns false, so a call passing false only sets
                // targets, gauge and the end subscription.
                IsInputCommand = true;
            }
            // バーストアタック実行中にする
            BattleManager.BurstAttackState.IsExecuting.Value = true;
            // プレイヤーの場合
            if (CharacterController.PlayerType == BattleConstBase.PlayerType.Player)
            {
                // The charge is DecreaseBurstgaugeForBurstattack times BurstAttackExecuteCount as
                // read after this registration, so a count of 1 adds -20 points and a count of 3
                // adds -60.
                BattleManager.BurstAttackState.AddBurstAttackExecuteList(Character.DeckPosition);

                BattleManager.BurstAttackState.BurstGauge.AddBurstPoint(
                    DecreaseBurstgaugeForBurstattack * BattleManager.BurstAttackState.BurstAttackExecuteCount
                );
            }
            else
            {
                // Enemy bursts go in the separate enemy list and add 0 points to the shared gauge.
                BattleManager.EnemyBurstAttack.AddBurstAttackExecuteList(Character.DeckPosition);

                BattleManager.BurstAttackState.BurstGauge.AddBurstPoint(0f);
            }

            // First ends the subscription after one end-animation event, so each successful
            // preparation wires one OnEndAnimationEvent call; an error from the stream is ignored.
            CharacterController.OnBurstAttackEndAnimationEventAsObservable()
                               .Select(x => x)
                               .First()
                               .Subscribe(
                                   x =>
                                   {
                                       // エンドアニメーション再生
                                       OnEndAnimationEvent();
                                   }, ex =>
                                   {
                                       return;
                                   });

            return true;
        }

        /// <summary>
        ///     コマンド入力済みのバーストアタックを実行する（カットインを出し、モーションを積む）
        /// </summary>
        public virtual bool Execute()
        {
            // Only a preparation with command input enables this; the flag is cleared at once, so
            // a second call without a new preparation returns false.
            if (!IsInputCommand)
            {
                return false;
            }

            IsInputCommand = false;
            // Blocks CanExecute until InitializeResult clears it, so the same character cannot
            // burst twice in between.
            IsAlreadyExecuted = true;
            Character.BurstAttackExecutionCount++;
            // The motion becomes the active Motion only when PrepareMotion dequeues it; until then
            // OnExecuteAnimationEvent does nothing.
            MotionExecuteQueue.Enqueue(_burstAttackMotion);

            BattleManager.BurstAttackState.BurstAttackCutIns[CharacterController.PlayerType].SetCharacter(
                Character, Character.DeckPosition, _burstAttackMotion.Name, BattleConstBase.CharacterAttackType.バーストアタック);
            OnAnimationPause();
            return true;
        }

        public virtual bool SendExecute(bool isForced = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     攻撃モーションを準備する
        /// </summary>
        public void PrepareMotion()
        {
            // Queue.Dequeue throws InvalidOperationException on an empty queue, so this must
            // follow Execute.
            Motion = MotionExecuteQueue.Dequeue();
        }

        /// <summary>
        ///     計算するする
        /// </summary>
        public AttackResultDto[] Calculate()
        {
            // Fires the configured motion, not Motion, passing it as its own argument; its
            // TargetCharacters were set by PrepareExecute.
            var result = _burstAttackMotion.Fire(CharacterController, _burstAttackMotion);
            return result;
        }

        /// <summary>
        ///     攻撃結果を直接追加する
        /// </summary>
        public void AddResult(AttackResultDto[] attackResults)
        {
            // 最終ヒットかどうか
            bool isLastHit = BurstAttackMotion.HitCount == attackResults.First().CurrentHitCount;

            // ギミック処理のリザルト置換
            attackResults = attackResults.Select(x => BattleManager.Battle.StageGimmick.ExecuteAttackResultAction(x, true, isLastHit, BattleConstBase.CharacterAttackType.バーストアタック))
                                         .ToArray();

            // リザルト登録
            Result.AddRange(attackResults);

            // 最終ヒットの場合
            if (isLastHit)
            {
                // DpS
                int attackPoint = Result.Sum(x => x.EffectPoint) / attackResults.Length;

                // ログ生成
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogBurstAttack(
                    Character.CharacterName, _burstAttackMotion.Name, -attackPoint, BattleManager.Turn.IsPlayer.Value
                );
            }

            // 取得した攻撃結果を1つ1つ調整する
            int i = 0;
            // By this point Result already holds this hit's results. The last hit is the one whose
            // first result's CurrentHitCount equals the motion's HitCount, and its log figure is
            // Result's total EffectPoint divided by this hit's result count, e.g. three hits on
            // two targets at 100 each give 600 / 2 = 300, logged as -300.
            AbstractCharacterController targetCharacterController;
            // Each result is adjusted in a fixed order: target passive, attacker passive, element
            // barrier, perfect defense, reflection or absorption, then the aura gimmick; each step
            // receives the previous step's output.
            for (i = 0; i < attackResults.Length; i++)
            {
                // The target is looked up from each result's deck position, not taken from
                // Motion.TargetCharacters.
                targetCharacterController = BattleManager.GetTargetCharacterController(attackResults[i].TargetDeckPosition);
                // 攻撃結果に影響する対象側のパッシブスキル処理
                if (targetCharacterController.Character.PassiveSkill != null && targetCharacterController.Character.PassiveSkill.ShouldExeucteAttackResultEffect)
                {
                    // The target's passive runs before the attacker's, so the attacker's passive
                    // sees the already adjusted result.
                    attackResults[i] = targetCharacterController.Character.PassiveSkill.ExeucteAttackResultEffect(attackResults[i]);
                }

                // 攻撃結果に影響する自分側のパッシブスキル処理
                if (Character.PassiveSkill != null && Character.PassiveSkill.ShouldExeucteAttackResultEffect)
                {
                    attackResults[i] = Character.PassiveSkill.ExeucteAttackResultEffect(attackResults[i]);
                }

                // <summary>
                // --------------------------------------------
                // 対象キャラクターが受ける効果（異常状態）
                // （threatは除外する）
                // --------------------------------------------
                // 属性防壁
                // 完全防御
                // 反射（何かの特殊効果に置き換えて検討）
                // 吸収（何かの特殊効果に置き換えて検討）
                // （絶対逃走はスルー）
                // </summary>
                if (targetCharacterController.Character.HasAbnormalState(
                                BattleConstBase.CharacterAbnormalState.属性バリア))
                {
                    // The barrier is given the attacker's controller, while perfect defense below
                    // gets the target's own.
                    attackResults[i] = targetCharacterController.Character.ExecuteElementBarrier(
                        attackResults[i], CharacterController);
                }

                if (targetCharacterController.Character.HasAbnormalState(
                                BattleConstBase.CharacterAbnormalState.絶対防御))
                {
                    attackResults[i] = targetCharacterController.Character.ExecutePerfectDefense(
                        attackResults[i], targetCharacterController);
                }

                // NOTE: 反射と吸収は同時効果が出ていたら、反射が優先
                if (targetCharacterController.Character.HasAbnormalState(
                                BattleConstBase.CharacterAbnormalState.バーストダメージ反射))
                {
                    attackResults[i] = targetCharacterController.Character.ExecuteReflection(BattleConstBase.CharacterAbnormalState.バーストダメージ反射, attackResults[i]);
                }
                else if (targetCharacterController.Character.HasAbnormalState(
                               BattleConstBase.CharacterAbnormalState.バーストダメージ吸収))
                {
                    attackResults[i] = targetCharacterController.Character.ExecuteAbsorption(BattleConstBase.CharacterAbnormalState.バーストダメージ吸収, attackResults[i]);
                }

                // Combo rises by one per result whose target is shield-broken, so one hit on three
                // broken targets adds three.
                if (targetCharacterController.Character.IsShieldBreak.Value)
                {
                    BattleManager.Combo.Increment(1);
                }

                // 演出ギミック
                attackResults[i] = BattleManager.AuraGimmick.OnExeucteAttackResultEffect(
                                                                CharacterController, targetCharacterController, attackResults[i], isLastHit
                                                            );

                // Reservations from PrepareExecute are released only on the last hit, so targets
                // stay reserved through the earlier hits.
                if (isLastHit)
                {
                    targetCharacterController.RemoveReserveTarget(
                        isBurst: true,
                        deckPosition: Character.DeckPosition,
                        hitCount: 1
                    );
                }

                // エフェクト表示増加
                targetCharacterController.CharacterMotion.BurstDamage(attackResults[i]);

                // The damage motion and OnBurstDamage both receive the fully adjusted result, the
                // latter also getting isLastHit.
                targetCharacterController.OnBurstDamage(attackResults[i], isLastHit, true);

                // ボーナスによるバーストゲージ増加
                if (attackResults[i].ElementAffinityType == BattleConstBase.ElementAffinityType.有利)
                {
                    // Elemental advantage, overkill and critical each trigger their own gauge
                    // bonus per result, so a multi-target hit can trigger one bonus several times.
                    BattleManager.BurstAttackState.BurstGauge.IncrementElementBonus(0f);
                }

                if (attackResults[i].IsOverKill)
                {
                    BattleManager.BurstAttackState.BurstGauge.IncrementOverKillBonus(0f);
                }

                if (attackResults[i].IsCritical)
                {
                    BattleManager.BurstAttackState.BurstGauge.IncrementCriticalBonus(0f);

                    // Counts criticals on the character itself; nothing in this class resets it.
                    ++Character.CriticalCount;
                }
            }

            // The extra gauge is spread by integer division and added once per hit, e.g. 50 over 3
            // hits gives 16 per hit and 48 in total; a HitCount of 0 raises DivideByZeroException.
            int decrementPoint = _burstAttackMotion.AdditionalBurstGauge / _burstAttackMotion.HitCount;
            BattleManager.BurstAttackState.BurstGauge.AddBurstPoint(decrementPoint);
            // Applied once per hit, however many targets the hit struck.
            BattleManager.BurstAttackState.BurstGauge.IncrementHitCountBonus(0f);
        }

        /// <summary>
        ///     攻撃アニメーションを一時停止する
        /// </summary>
        public void OnAnimationPause()
        {
            // Only the IsOriginal attacker pauses others; any other participant returns without
            // effect.
            if (BurstAttackMotion.IsOriginal)
            {
                // Every attacking-side character except this one is paused, leaving this attacker
                // animating.
                var otherCharacters = BattleManager.GetAttackCharacterController(
                    x => x.Character.DeckPosition != Character.DeckPosition
                ).ToArray();

                foreach (var otherCharacter in otherCharacters)
                {
                    otherCharacter.OnAnimationPause();
                }

                // For an all-target burst every target keeps animating; otherwise targets other
                // than the selected TargetDeckPosition are also paused.
                if (BurstAttackMotion.IsAllTarget)
                {
                    return;
                }

                var nonTargetCharacters = BattleManager.GetTargetCharacterController(
                    x => x.Character.DeckPosition != BattleManager.TargetDeckPosition.Value
                ).ToArray();

                foreach (var nonTargetCharacter in nonTargetCharacters)
                {
                    nonTargetCharacter.OnAnimationPause();
                }
            }
        }

        /// <summary>
        ///     AnimationEvent時のアタックの実行
        /// </summary>
        public virtual void OnExecuteAnimationEvent()
        {
            // With no dequeued motion no hit is processed, so events before PrepareMotion or after
            // OnEndAnimationEvent are ignored.
            if (Motion == null)
            {
                return;
            }

            // バーストアタックのオリジナル攻撃者の場合
            if (_burstAttackMotion.IsOriginal)
            {
                // Incremented before calculation, so during the first hit the counter reads 1.
                ++CurrentHitCount;
                var attackResults = Calculate();
                // Only the first result's AttackFrameCount is kept, even when the hit produced
                // several results.
                LastAttackTime = attackResults.First().AttackFrameCount;
                LastTargetDeckPositions = Motion.TargetCharacters.Select(x => x.Character.DeckPosition)
                                                .ToList();
                AddResult(attackResults);
            }
            else
            {
                // A participant that is not IsOriginal computes nothing here; it spawns the damage
                // effect at Position5 on the side opposite its own, passing
                // OnBurstDamageAnimationEvent as the callback that computes the hit.
                var spawnPosition = Character.PlayerType != BattleConstBase.PlayerType.Player
                                        ? BattleConst.PlayerSidePositions[DeckPosition.Position5]
                                        : BattleConst.EnemySidePositions[DeckPosition.Position5];

                SingletonMonoBehaviour<DamageEffectSpawner>.Instance.SpawnBurstDamageEffect(
                    CharacterController,
                    _burstAttackMotion.DamageEffectId,
                    _burstAttackMotion.SoundEffectId,
                    spawnPosition,
                    OnBurstDamageAnimationEvent
                );
            }
        }

        /// <summary>
        ///     AnimationEvent時のダメージエフェクト実行
        /// </summary>
        public virtual void OnBurstDamageAnimationEvent()
        {
            // Same calculation as the IsOriginal path, but without the Motion null check and with
            // targets read from the configured motion.
            ++CurrentHitCount;
            var attackResults = Calculate();
            LastAttackTime = attackResults.First().AttackFrameCount;
            LastTargetDeckPositions = _burstAttackMotion.TargetCharacters
                .Select(x => x.Character.DeckPosition)
                .ToList();
            AddResult(attackResults);
        }

        /// <summary>
        ///     AnimationEvent時のエンドアニメーションの実行
        /// </summary>
        public void OnEndAnimationEvent()
        {
            // バーストアタックのオリジナル攻撃者の場合
            // エンドアニメーション実行前にフラッシュ非表示
            if (_burstAttackMotion.IsOriginal)
            {
                // The IsOriginal attacker restores the base background and hides shield-break text
                // on living broken targets before the end animation.
                SingletonMonoBehaviour<BackGroundController>.Instance.OnChangeColor(BattleConst.BackGroundColorType.基本);

                var targetCharacters = BattleManager.GetTargetCharacterController(
                    x => x.Character.IsAlive.Value && x.Character.IsShieldBreak.Value
                ).ToArray();

                foreach (var targetCharacter in targetCharacters)
                {
                    targetCharacter.CharacterMotion.ShowShieldBreakText(false);
                }
            }

            _characterAnimation.BurstAttackEnd();

            // 全ての演出を再開する
            var allCharacterControllers = BattleManager.AllCharacterControllers.ToArray();
            // Every controller resumes, including those paused by OnAnimationPause, but renderers
            // are re-enabled only for characters not completely dead.
            for (var i = 0; i < allCharacterControllers.Length; i++)
            {
                allCharacterControllers[i].OnAnimationResume();
                if (!allCharacterControllers[i].IsCompletedDead)
                {
                    allCharacterControllers[i].OnEnableRenderer();
                }
            }

            // Reads Motion, so Motion must still be set when the end event arrives; it is cleared
            // only at the end of this method.
            BattleManager.SetBasePosition(Motion.TargetCharacters);
            // The countdown restarts from the motion's CastTurn, so for a player IsCastTurn blocks
            // the next burst until decrements bring it back to 0.
            InitializeCastTurn();

            if (Motion.IsOriginal)
            {
                // History is kept when the gauge is full or at least two bursts ran; otherwise it
                // is reset.
                if (!BattleManager.BurstAttackState.BurstGauge.IsMaxBurstGauge.Value &&
                    BattleManager.BurstAttackState.BurstAttackExecuteCount < 2)
                {
                    // 履歴のリセット
                    BattleManager.BurstAttackState.ResetHistory();
                }

                // 終了
                BattleManager.BurstAttackState.IsExecuting.Value = false;

                // Only the IsOriginal attacker closes the burst phase and resets its hit count;
                // other participants keep their CurrentHitCount here.
                ResetCurrentHitCount();
            }

            Motion = null;
            // The attacker's parent transform is moved back to the controller's BasePosition.
            CharacterController.transform.parent.position = CharacterController.BasePosition;
        }

        /// <summary>
        ///     ターンカウントを減らす
        /// </summary>
        /// <param name="isForced"></param>
        public void DecrementCastTurn(bool isForced = false, int decrementCount = 1)
        {
            // 強制的に実行しない且つ、ターンが同じ場合
            //（複数キャラクターを減算する処理が走る為、1ターン1回のみに制限する）
            if (!isForced && UpdatedCastTurn == BattleManager.Turn.Count.Value)
            {
                // E.g. two unforced calls in turn 4 lower the countdown once; a forced call
                // applies anyway and also re-stamps the turn.
                return;
            }

            // Clamped at 0, e.g. 3 minus 1 gives 2 while 3 minus 5 gives 0.
            CastTurn.Value = (CastTurn.Value - decrementCount > 0) ? CastTurn.Value - decrementCount : 0;
            UpdatedCastTurn = BattleManager.Turn.Count.Value;
        }

        /// <summary>
        ///     ターンカウントをリセットする
        /// </summary>
        public void ResetCastTurn()
        {
            CastTurn.Value = 0;
            // Stamping the turn makes any unforced DecrementCastTurn later in the same turn do
            // nothing.
            UpdatedCastTurn = BattleManager.Turn.Count.Value;
        }

        /// <summary>
        ///     攻撃モーションをリセットする
        /// </summary>
        public void ResetMotion()
        {
            // Clears only Motion, leaving the queue, hit count and CastTurn as they are.
            Motion = null;
        }

        /// <summary>
        ///     現在のヒット数を初期化する
        /// </summary>
        public void ResetCurrentHitCount()
        {
            CurrentHitCount = 0;
        }

        /// <summary>
        ///     キャスト前のターン数を初期化する
        /// </summary>
        public void InitializeCastTurn()
        {
            CastTurn.Value = _burstAttackMotion.CastTurn;
            // Same stamp as ResetCastTurn, so the fresh countdown is not also decremented by an
            // unforced call in the turn it restarts.
            UpdatedCastTurn = BattleManager.Turn.Count.Value;
        }

        /// <summary>
        ///     リザルトを初期化する
        /// </summary>
        public void InitializeResult()
        {
            // Re-enables CanExecute and empties Result, whose total AddResult sums for the log, so
            // this must run between bursts for the figure to cover only one burst.
            IsAlreadyExecuted = false;
            Result.Clear();
        }

        public virtual void ReceiveExecute(AbstractCharacterController[] targetCharacters)
        {
            throw new NotImplementedException();
        }

        public virtual void SendCalculate()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveCalculate(AttackResultDto[] attackResults)
        {
            throw new NotImplementedException();
        }
    }
}
