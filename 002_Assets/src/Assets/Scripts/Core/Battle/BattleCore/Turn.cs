/*
 * Runs the battle's turn cycle: it keeps the turn count and the acting side, decides each frame
 * whether the current turn has finished, and then switches sides. LateUpdate is the entry point.
 * Once IsEnd holds, it first runs any queued attack-end routines, then either hands off to the
 * battle's own end judgement or calls Change, which calls Init. Init queues a list of coroutines
 * around InitCoroutine and InitEndRoutine. The first of these raises IsChanging and InitEndRoutine
 * lowers it again, and while it is raised LateUpdate and Change do nothing. The virtual session
 * and result members at the bottom throw NotImplementedException in this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Raid;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Skills;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using PlayerType = Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// Captures the BattleManager singleton once in the constructor and reaches all battle state
    /// through that field, and implements ICount over Count.
    /// </summary>
    public class Turn : ICount
    {
        /// <summary>
        /// Keys of CutIns. CreateCutIn fills only Player and Enemy, and OnShowCutInAnimation
        /// ignores Friend.
        /// </summary>
        public enum CutInType
        {
            Player = 0,
            Enemy = 1,
            Friend = 2,
        }

        protected readonly BattleManager BattleManager;
        /// <summary>
        /// True from the first queued step of Init until InitEndRoutine finishes. While set,
        /// LateUpdate skips all judging and Change returns without starting another Init.
        /// </summary>
        public readonly ReactiveProperty<bool> IsChanging;
        /// <summary>
        /// True only when TurnSide is PlayerType.Player. It flips when InitCoroutine calls
        /// SetTurnSide, partway through a change, not when Init is called.
        /// </summary>
        public readonly IReadOnlyReactiveProperty<bool> IsPlayer;
        /// <summary>
        /// Spawned cut-in objects by type, filled by CreateCutIn and read by OnShowCutInAnimation.
        /// </summary>
        public readonly Dictionary<CutInType, GameObject> CutIns = new Dictionary<CutInType, GameObject>();

        bool _isShow;
        bool _isAttackStart;

        public Turn(int turnCount)
        {
            this.BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;

            // TurnSide has to exist before IsPlayer is built from it with Select, because the
            // projection subscribes to it immediately.
            this.TurnSide = new ReactiveProperty<PlayerType>();
            this.IsPlayer = this.TurnSide.Select(x => x == PlayerType.Player).ToReadOnlyReactiveProperty();

            // A turn count of zero or below is clamped to 1: 0 gives 1, while 4 stays 4.
            var count = (turnCount > 0) ? turnCount : 1;
            this.Count = new ReactiveProperty<int>(count);

            this.IsChanging = new ReactiveProperty<bool>();
            this.IsChanging.Value = false;
        }

        public IReactiveProperty<int> Count { get; private set; }
        public IReactiveProperty<PlayerType> TurnSide { get; private set; }
        /// <summary>
        /// Read by Init to force the next side to Player whichever side is ending. The first queued
        /// step of Init clears it, so it affects a single change.
        /// </summary>
        public bool IsContinued { get; set; }

        public bool IsShow
        {
            get { return this._isShow; }
            set
            {
                // Assigning the current value does nothing, so OnShow or OnHide runs only on a
                // real change. Increment sets this to true at each player turn start, which calls
                // OnShow only if something set it to false in between.
                if (this._isShow == value) return;

                this._isShow = value;
                if (this._isShow)
                {
                    OnShow();
                }
                else
                {
                    OnHide();
                }
            }
        }

        public bool IsAttackStart
        {
            get { return this._isAttackStart; }
            set
            {
                if (this._isAttackStart == value) return;

                this._isAttackStart = value;

                // Only a change to true triggers the actions below. Increment resets this to false
                // at every player turn start so that the next true runs them again.
                if (!this._isAttackStart) return;

                // On the player side, the shield-break labels that InitCoroutine showed at turn
                // start are hidden once attacking begins, for living attackers whose shield is
                // broken.
                if (this.IsPlayer.Value)
                {
                    this.BattleManager.GetAttackCharacterController(x => x.Character.IsAlive.Value && x.Character.IsShieldBreak.Value)
                        .ForEach(x =>
                        {
                            x.CharacterMotion.HideShieldBreakText();
                        });
                }

                this.BattleManager.Battle.StageGimmick.ExecuteAttackStartAction();
            }
        }

        public bool IsEnd
        {
            get
            {
                // When either side has no living characters, the turn counts as ended as soon as
                // the scene settles, skipping the chase, gimmick, preparation and target checks of
                // JudgeEnd. The x test drops null or destroyed controllers.
                if (this.BattleManager.Players.Count(x => x.Character.IsAlive.Value) <= 0 ||
                    this.BattleManager.Enemies.Count(x => x.Character.IsAlive.Value) <= 0)
                {
                    return ((this.BattleManager.AllCharacterControllers
                                .Where(x => x && x.Character.IsAlive.Value)
                                .All(x => x.IsIdle && x.IsBasePosition) &&
                            this.BattleManager.AllCharacterControllers
                                .Where(x => x && !x.Character.IsAlive.Value)
                                .All(x => x.IsCompletedDead) &&
                            !this.BattleManager.BurstAttackState.IsExecuting.Value) &&
                            !this.BattleManager.BurstChainState.IsExecuting.Value);
                }

                // With both sides still standing, the turn ends only when every JudgeEnd condition
                // holds and the battle is not already marked as ended.
                return JudgeEnd() && !this.BattleManager.Battle.IsEnd.Value;
            }
        }

        public void SetTurnSide(PlayerType turnSide)
        {
            this.TurnSide.Value = turnSide;
        }

        /// <summary>
        /// All of these must hold: no chase chance and no chase running; the enemy burst and both
        /// burst states allow a turn change and are not executing; no next battle being prepared;
        /// living characters idle at their base position; dead ones finished dying. In addition,
        /// either the attack has ended or TargetSelector returns no target, so a turn with nothing
        /// left to hit ends without IsAttackEnd.
        /// </summary>
        protected bool JudgeEnd()
        {
            return !this.BattleManager.ChaseAction.IsChanceSucceed.Value &&
                   !this.BattleManager.ChaseAction.IsExecuting &&
                   this.BattleManager.EnemyBurstAttack.CanTurnChange &&
                   !this.BattleManager.Battle.IsPreparingNextBattle.Value &&
                   this.BattleManager.AllCharacterControllers.Where(x => x.Character.IsAlive.Value)
                       .All(x => x.IsIdle && x.IsBasePosition) &&
                   this.BattleManager.AllCharacterControllers.Where(x => !x.Character.IsAlive.Value)
                       .All(x => x.IsCompletedDead) &&
                   this.BattleManager.BurstAttackState.CanTurnChange &&
                   !this.BattleManager.BurstAttackState.IsExecuting.Value &&
                   this.BattleManager.BurstChainState.CanTurnChange &&
                   !this.BattleManager.BurstChainState.IsExecuting.Value &&
                   (this.BattleManager.IsAttackEnd || !this.BattleManager.TargetSelector(this.BattleManager.GetTargetCharacterController(), false).Any());
        }

        public void Initialize()
        {
            // Restarts numbering at 1 without touching IsShow or IsAttackStart.
            this.Count.Value = 1;
        }

        /// <summary>
        /// Called by InitCoroutine only when a player turn starts, so Count goes from 3 to 4 there
        /// and is unchanged by enemy turns. It also shows the turn UI through IsShow and re-arms
        /// IsAttackStart.
        /// </summary>
        public virtual void Increment(int count = 1)
        {
            this.Count.Value += count;
            this.IsShow = true;
            this.IsAttackStart = false;
        }

        /// <summary>
        /// isPlayer names the side that is ending, and the other side is entered. isShowCutIn gates
        /// the turn cut-in. On the player side, isBattleStart picks the stage gimmick's
        /// battle-start routine instead of its turn-change routine. completeAction runs near the
        /// end of InitCoroutine.
        /// </summary>
        public virtual void Init(bool isPlayer, bool isShowCutIn, bool isBattleStart, bool isRestart,
            Action completeAction = null)
        {
            // The sides are swapped: isPlayer true enters the Enemy turn and false enters the
            // Player turn. IsContinued overrides this to Player even when the player side just
            // ended.
            var playerType = (isPlayer) ? PlayerType.Enemy : PlayerType.Player;
            if (this.IsContinued)
            {
                playerType = PlayerType.Player;
            }

            // Burst histories are reset on every change. EnemySkill is reinitialized only when the
            // enemy side is the one ending.
            this.BattleManager.BurstAttackState.ResetHistory();
            this.BattleManager.EnemyBurstAttack.ResetHistory();
            if (!isPlayer)
            {
                this.BattleManager.EnemySkill.Initialize();
            }

            // The steps are collected here and started together by StartCoroutineContinue at the
            // end. The first step raises IsChanging and clears IsContinued, which has already been
            // read above.
            var commandList = new List<IEnumerator>
            {
                this.BattleManager.ConvertToCoroutine(() =>
                {
                    this.IsChanging.Value = true;
                    this.IsContinued = false;
                }),
                InitCoroutine(playerType, isShowCutIn, completeAction)
            };

            // Entering the player turn queues the limit gimmick's player-turn step, the stage
            // gimmick routine chosen by isBattleStart, then the aura and chase turn-change
            // routines.
            if (playerType == PlayerType.Player)
            {
                // 制約モード処理
                commandList.Add(this.BattleManager.Battle.LimitGimmick.ExecuteChangePalyerTurn());

                commandList.Add((isBattleStart)
                    ? this.BattleManager.Battle.StageGimmick.BattleStartRoutine()
                    : this.BattleManager.Battle.StageGimmick.ExecuteTurnChangeRoutine(PlayerType.Player));
                commandList.Add(this.BattleManager.AuraGimmick.ExecutePlayerTurnChangeRoutine());
                commandList.Add(this.BattleManager.ChaseAction.ExecutePlayerTurnChangeRoutine());
            }
            else
            {
                // 制約モード処理
                commandList.Add(this.BattleManager.Battle.LimitGimmick.ExecuteDecrementCastTurn());

                // Entering the enemy turn counts down limit-gimmick cast turns, runs the stage
                // gimmick's enemy turn change and disables the menu.
                commandList.Add(
                    this.BattleManager.Battle.StageGimmick.ExecuteTurnChangeRoutine(BattleConstBase.PlayerType.Enemy));

                // The menu stays disabled through the enemy turn. InitEndRoutine re-enables it on
                // the player side only when some character is free of 麻痺.
                commandList.Add(
                    this.BattleManager.ConvertToCoroutine(() =>
                    {
                        SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuDisable(false);
                    }));
            }

            commandList
                .Add(this.BattleManager.ConvertToCoroutine(() =>
                {
                    // Queued after InitCoroutine, this turns on the UI state icons for every
                    // player carrying 麻痺 or 毒, on either side's turn.
                    this.BattleManager.Players
                        .Where(
                            x => x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺))
                        .ForEach(x =>
                            SingletonMonoBehaviour<UIRootManager>.Instance.OnAbnormalState(x.Character.DeckPosition,
                                BattleConstBase.CharacterAbnormalState.麻痺, true));

                    this.BattleManager.Players
                        .Where(x => x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.毒))
                        .ForEach(x =>
                            SingletonMonoBehaviour<UIRootManager>.Instance.OnAbnormalState(x.Character.DeckPosition,
                                BattleConstBase.CharacterAbnormalState.毒, true));
                }));

            commandList.Add(this.BattleManager.ConvertToCoroutine(() =>
            {
                // playerType is fixed before the queue starts, so the cut-in matches the side
                // being entered even though TurnSide changes later.
                if (isShowCutIn)
                {
                    OnTurnChangeAnimation(playerType == PlayerType.Player);
                }
            }));

            if (playerType == PlayerType.Enemy)
            {
                // Enemy turns pause 1.5 seconds, presumably for the cut-in, before the limit
                // gimmick's enemy step and the enemy skill turn-change routine.
                commandList.Add(
                    this.BattleManager.WaitCoroutine(BattleYielders.WaitForSeconds(1.5f)));
                commandList.Add(this.BattleManager.Battle.LimitGimmick.ExecuteChangeEnemyTurn());
                commandList.Add(
                    this.BattleManager.EnemySkill.ExecuteTurnChangeRoutine());
            }

            // A short pause before InitEndRoutine releases IsChanging.
            commandList.Add(this.BattleManager.WaitCoroutine(BattleYielders.WaitForSeconds(0.3f)));

            commandList.Add(InitEndRoutine(playerType));

            if (playerType == PlayerType.Player)
            {
                // Player turns hide the chase exclamation only after InitEndRoutine has re-enabled
                // the menu.
                commandList.Add(this.BattleManager.WaitCoroutine(BattleYielders.WaitForSeconds(0.1f)));
                commandList.Add(BattleManager.ChaseAction.OnHideChaseExclamation());
            }

            this.BattleManager.StartCoroutineContinue(commandList);
        }

        /// <summary>
        /// Does the shared turn-start cleanup, waits for heart absorption on enemy turns and for
        /// guards to finish, then runs the side-specific turn-start effects. After that it sets the
        /// new TurnSide, resets per-attacker attack state and shield labels, re-initializes burst
        /// gauge and combo, calls completeAction, and settles the target.
        /// </summary>
        protected IEnumerator InitCoroutine(PlayerType playerType, bool isShowCutIn, Action completeAction)
        {
            this.BattleManager.TargetController.OnDisableTargetIcon();

            this.BattleManager.GetAttackCharacterControllers().ForEach(x => x.Attack.ResetMotionQueue());

            if (playerType == PlayerType.Enemy)
            {
                // On enemy turns, the attack count parts are hidden on the UI commands of living
                // characters.
                SingletonMonoBehaviour<UIRootManager>.Instance.GetUiCommandControllers(x => x.Character != null && x.Character.IsAlive.Value)
                    .ForEach(x => { x.UiCommandMotion.DisableAttackNumParts(); });
            }

            this.BattleManager.AllCharacterControllers.Where(x => x).ForEach(x => x.CharacterAnimation.Idle());

            // One frame passes after the idle commands before the heart absorption and the guard
            // wait.
            yield return null;

            if (playerType == PlayerType.Enemy)
            {
                yield return this.BattleManager.StartCoroutine(this.BattleManager.Heart.OnAbsorbeHeart());
            }

            // Polls every frame while any target's guard object is still active. If one never
            // deactivates, the change stalls here and IsChanging stays true.
            while (this.BattleManager.GetTargetCharacterController().Any(
                x => x.CharacterMotion.GuardController.gameObject.activeSelf))
            {
                yield return null;
            }

            // Player turn start: chase reset, count increment, player status reset, damage point
            // clear, buffs, turn-change skill effects for living players, the state countdown,
            // per-turn state effects, and finally the cast-turn countdown.
            if (playerType == PlayerType.Player)
            {
                SingletonMonoBehaviour<BattleManager>.Instance.ChaseAction.Initialize();

                Increment();

                for (var i = 0; i < this.BattleManager.Players.Length; i++)
                {
                    this.BattleManager.Players[i].Character.ResetStatus();
                }

                // TurnAddDamagePoint is cleared for every controller, dead ones included, while
                // buffs apply only to living ones.
                this.BattleManager.AllCharacterControllers
                    .ForEach(x =>
                    {
                        x.Character.TurnAddDamagePoint = 0;
                        if (x.Character.IsAlive.Value)
                        {
                            x.Character.ExecuteBuffEffect(playerType);
                        }
                    });

                SkillEffectFactory.ExecuteTurnChangeAction(this.BattleManager.Players
                    .Where(x => x.Character.IsAlive.Value).ToArray());

                // The same thirteen states are counted down on both sides' turn starts, for every
                // controller, with playerType passed to DecrementAbnormalStateEffect.
                var abnormalStates = new[]
                {
                    BattleConstBase.CharacterAbnormalState.バースト封印,
                    BattleConstBase.CharacterAbnormalState.クリティカルUp,
                    BattleConstBase.CharacterAbnormalState.沈黙,
                    BattleConstBase.CharacterAbnormalState.絶対防御,
                    BattleConstBase.CharacterAbnormalState.ステルス,
                    BattleConstBase.CharacterAbnormalState.スキル封印,
                    BattleConstBase.CharacterAbnormalState.注目,
                    BattleConstBase.CharacterAbnormalState.反射,
                    BattleConstBase.CharacterAbnormalState.属性バリア,
                    BattleConstBase.CharacterAbnormalState.バーストダメージ吸収,
                    BattleConstBase.CharacterAbnormalState.攻撃スキル反射,
                    BattleConstBase.CharacterAbnormalState.バーストダメージ反射,
                    BattleConstBase.CharacterAbnormalState.攻撃スキル吸収,
                };

                this.BattleManager.AllCharacterControllers
                    .ForEach(x => x.Character.DecrementAbnormalStateEffect(abnormalStates, playerType));

                var healers = this.BattleManager.Players
                    .Where(x => x.Character.IsAlive.Value && x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.毎ターン回復)).ToArray();
                // Each effect runs on the character's own coroutine and is not awaited. A fixed
                // 1.5 second wait follows, and only if at least one character qualifies, so with
                // healing, 毒 and 麻痺 all present the turn start waits 4.5 seconds across these
                // blocks.
                if (healers.Any())
                {
                    healers.ForEach(
                        x => x.StartCoroutine(
                            x.CharacterMotion.ExecuteAbnormalStateEffect(BattleConstBase.CharacterAbnormalState.毎ターン回復,
                                playerType)));

                    yield return BattleYielders.WaitForSeconds(1.5f);
                }

                {
                    var poisoners = this.BattleManager.Players.Where(x => x.Character.IsAlive.Value &&
                                                                          x.Character.HasAbnormalState(
                                                                              BattleConstBase.CharacterAbnormalState
                                                                                  .毒)).ToArray();
                    if (poisoners.Any())
                    {
                        poisoners.ForEach(
                            x => x.StartCoroutine(
                                x.CharacterMotion.ExecuteAbnormalStateEffect(
                                    BattleConstBase.CharacterAbnormalState.毒, PlayerType.Enemy)));

                        yield return BattleYielders.WaitForSeconds(1.5f);
                    }
                }

                {
                    var poisoners = this.BattleManager.Players.Where(x => x.Character.IsAlive.Value &&
                                                                          x.Character.HasAbnormalState(
                                                                              BattleConstBase.CharacterAbnormalState
                                                                                  .麻痺)).ToArray();
                    if (poisoners.Any())
                    {
                        poisoners.ForEach(
                            x => x.StartCoroutine(
                                x.CharacterMotion.ExecuteAbnormalStateEffect(
                                    BattleConstBase.CharacterAbnormalState.麻痺, PlayerType.Enemy)));

                        yield return BattleYielders.WaitForSeconds(1.5f);
                    }
                }

                // Skill and burst cast turns are counted down only at the player turn start, once
                // per round, for living characters whose skill or burst attack reports
                // CanDecrementCastTurn.
                SingletonMonoBehaviour<CameraController>.Instance.OnHomePosition();
                this.BattleManager.AllCharacterControllers
                    .Where(x => x && x.Character.IsAlive.Value)
                    .ForEach(x =>
                    {
                        x.CharacterAnimation.Idle();

                        if (x.Skill != null && x.Skill.CanDecrementCastTurn)
                        {
                            x.Skill.DecrementCastTurn();
                        }

                        if (x.BurstAttack != null && x.BurstAttack.CanDecrementCastTurn)
                        {
                            x.BurstAttack.DecrementCastTurn();
                        }
                    });
            }
            else
            {
                // Enemy turn start has no count increment, status reset, damage point clear or
                // cast-turn countdown. Buffs still apply to every living controller.
                this.BattleManager.AllCharacterControllers
                    .Where(x => x.Character.IsAlive.Value)
                    .ForEach(x => x.Character.ExecuteBuffEffect(playerType));

                SkillEffectFactory.ExecuteTurnChangeAction(this.BattleManager.Enemies
                    .Where(x => x.Character.IsAlive.Value).ToArray());

                var abnormalStates = new[]
                {
                    BattleConstBase.CharacterAbnormalState.バースト封印,
                    BattleConstBase.CharacterAbnormalState.クリティカルUp,
                    BattleConstBase.CharacterAbnormalState.沈黙,
                    BattleConstBase.CharacterAbnormalState.絶対防御,
                    BattleConstBase.CharacterAbnormalState.ステルス,
                    BattleConstBase.CharacterAbnormalState.スキル封印,
                    BattleConstBase.CharacterAbnormalState.注目,
                    BattleConstBase.CharacterAbnormalState.反射,
                    BattleConstBase.CharacterAbnormalState.属性バリア,
                    BattleConstBase.CharacterAbnormalState.バーストダメージ吸収,
                    BattleConstBase.CharacterAbnormalState.攻撃スキル反射,
                    BattleConstBase.CharacterAbnormalState.バーストダメージ反射,
                    BattleConstBase.CharacterAbnormalState.攻撃スキル吸収,
                };

                this.BattleManager.AllCharacterControllers
                    .ForEach(x => x.Character.DecrementAbnormalStateEffect(abnormalStates, playerType));

                // Enemy healing, 毒 and 麻痺 effects follow the same pattern, with a 1.5 second wait
                // per non-empty group.
                var healers = this.BattleManager.Enemies.Where(x => x.Character.IsAlive.Value &&
                                                                    x.Character.HasAbnormalState(
                                                                        BattleConstBase.CharacterAbnormalState.毎ターン回復))
                    .ToArray();
                if (healers.Any())
                {
                    healers.ForEach(
                        x => x.StartCoroutine(
                            x.CharacterMotion.ExecuteAbnormalStateEffect(BattleConstBase.CharacterAbnormalState.毎ターン回復,
                                playerType)));

                    yield return BattleYielders.WaitForSeconds(1.5f);
                }

                {
                    var poisoners = this.BattleManager.Enemies.Where(x => x.Character.IsAlive.Value &&
                                                                          x.Character.HasAbnormalState(
                                                                              BattleConstBase.CharacterAbnormalState
                                                                                  .毒)).ToArray();
                    if (poisoners.Any())
                    {

                        poisoners.ForEach(
                            x => x.StartCoroutine(
                                x.CharacterMotion.ExecuteAbnormalStateEffect(
                                    BattleConstBase.CharacterAbnormalState.毒, PlayerType.Player)));

                        yield return BattleYielders.WaitForSeconds(1.5f);
                    }
                }

                {
                    var poisoners = this.BattleManager.Enemies.Where(x => x.Character.IsAlive.Value &&
                                                                   x.Character.HasAbnormalState(
                                                                       BattleConstBase.CharacterAbnormalState.麻痺)).ToArray();

                    if (poisoners.Any())
                    {
                        poisoners.ForEach(
                            x => x.StartCoroutine(
                                x.CharacterMotion.ExecuteAbnormalStateEffect(
                                    BattleConstBase.CharacterAbnormalState.麻痺, PlayerType.Player)));

                        yield return BattleYielders.WaitForSeconds(1.5f);
                    }
                }

                SingletonMonoBehaviour<CameraController>.Instance.OnHomePosition();
            }

            // The side flips only here, after the turn-start effects, so IsPlayer in the loop
            // below already reflects the new side.
            SetTurnSide(playerType);

            // Clears each attacker's count, results, queue and guard flag for the new turn.
            this.BattleManager
                .GetAttackCharacterControllers()
                .Where(x => x)
                .ForEach(x =>
                {
                    x.CharacterMotion.HideShieldBreakText();
                    x.Attack.InitializeCount();
                    x.Attack.Result.Clear();
                    x.Attack.InitializeQueue();

                    if (x.BurstAttack != null)
                    {
                        x.BurstAttack.InitializeResult();
                    }

                    x.IsGuard = false;

                    x.CharacterAnimation.Idle();

                    // Dead or 麻痺 attackers also have their motion queue emptied, on top of
                    // InitializeQueue.
                    if (!x.Character.IsAlive.Value || x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺))
                    {
                        x.Attack.ResetMotionQueue();
                    }

                    // Shield-break labels are shown on attackers only on the player side, and on
                    // targets and players regardless of side. IsAttackStart hides the attacker
                    // labels again.
                    if (this.IsPlayer.Value && x.Character.IsAlive.Value && x.Character.IsShieldBreak.Value)
                    {
                        x.CharacterMotion.ShowShieldBreakText();
                    }
                });

            this.BattleManager.GetTargetCharacterController().ForEach(x =>
            {
                if (x.Character.IsAlive.Value && x.Character.IsShieldBreak.Value)
                {
                    x.CharacterMotion.ShowShieldBreakText();
                }
            });

            this.BattleManager.Players.ForEach(x =>
            {
                if (x.Character.IsAlive.Value && x.Character.IsShieldBreak.Value)
                {
                    x.CharacterMotion.ShowShieldBreakText();
                }
            });

            // Burst gauge, burst cancel flag and combo are reset on every turn start.
            this.BattleManager.BurstAttackState.BurstGauge.Initialize();
            this.BattleManager.BurstAttackState.SetCancelBurstAttack(false);
            this.BattleManager.Combo.Initialize();

            // Runs after all resets but before target selection.
            if (completeAction != null)
            {
                completeAction();
            }

            if (playerType == PlayerType.Player)
            {
                // Entering the player turn restores the target the player last had and falls back
                // to TrySetTargetDeckPosition's default when that position cannot be set. Entering
                // the enemy turn saves the current target for this restore.
                if (!this.BattleManager.TrySetTargetDeckPosition(this.BattleManager.PlayerSettingsTargetDeckPosition))
                {
                    this.BattleManager.TrySetTargetDeckPosition();
                }
            }
            else
            {
                this.BattleManager.PlayerSettingsTargetDeckPosition = this.BattleManager.TargetDeckPosition.Value;
            }
        }

        /// <summary>
        /// The last queued step except for the player-side chase cleanup. It releases IsChanging so
        /// that LateUpdate resumes judging.
        /// </summary>
        protected virtual IEnumerator InitEndRoutine(PlayerType playerType)
        {
            if (playerType == PlayerType.Player)
            {
                // Enables the menu if any attacker lacks 麻痺, while the UI turn init receives only
                // the living attackers without 麻痺.
                var existNormalStateCharacter =
                    this.BattleManager
                    .GetAttackCharacterController(x => !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺)).Any();

                var deckPositions = this.BattleManager.GetAttackCharacterController(x =>
                    x.Character.IsAlive.Value && !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺))
                    .Select(x => x.Character.DeckPosition).ToArray();
                SingletonMonoBehaviour<UIRootManager>.Instance.OnInitTurn(deckPositions);

                if (existNormalStateCharacter)
                {
                    SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuEnable();
                }
            }

            // Lowering this is what lets LateUpdate and Change act again.
            this.IsChanging.Value = false;
            yield break;
        }

        /// <summary>
        /// True while LateUpdate's batch of attack-end routines runs, and set back to false by
        /// StartCoroutineContinue's completion callback.
        /// </summary>
        public bool IsExecutingAttackEndRoutines { get; private set; }

        /// <summary>
        /// 毎フレーム：ターンが終わったら、攻撃後に予約された処理を流し、勝敗を判定し、
        /// 決着していなければターンを切り替える
        /// </summary>
        public virtual void LateUpdate()
        {
            // Nothing to judge before the battle's characters are made.
            if (!this.BattleManager.IsReadyPlayers || this.IsChanging.Value || this.IsExecutingAttackEndRoutines ||
                this.BattleManager.Battle.IsEnd.Value || this.BattleManager.Battle.IsPreparingNextBattle.Value)
            {
                return;
            }

            // Each frame does at most one of: nothing, start attack-end routines, ask the battle
            // to judge its end, or change the turn.
            if (!this.IsEnd)
            {
                return;
            }

            var controllers = this.BattleManager.AllCharacterControllers.Where(x => x).ToArray();
            // Attack-end routines from all live controllers are gathered into one batch.
            var routines = controllers.SelectMany(x => x.AttackEndRoutines).ToList();
            if (routines.Any())
            {
                // The lists are cleared before the batch starts so the same routines are not
                // collected again on later frames. Routines added meanwhile are picked up on a
                // later frame once IsEnd holds again.
                controllers.ForEach(x => x.AttackEndRoutines.Clear());
                this.IsExecutingAttackEndRoutines = true;
                this.BattleManager.StartCoroutineContinue(routines, () => this.IsExecutingAttackEndRoutines = false);
                return;
            }

            // When the battle reports IsJudgeEnd, its end judgement takes priority and no turn
            // change happens this frame.
            if (this.BattleManager.Battle.IsJudgeEnd)
            {
                this.BattleManager.Battle.JudgeEnd();
                return;
            }

            Change();
        }

        public void OnShow()
        {
            // Turn UI and drop UI are swapped: showing the turn hides the drop UI, and OnHide does
            // the reverse.
            SingletonMonoBehaviour<UIRootManager>.Instance.UiDropController.OnHide();
            SingletonMonoBehaviour<UIRootManager>.Instance.UiTurnController.OnShow();
        }

        public void OnHide()
        {
            SingletonMonoBehaviour<UIRootManager>.Instance.UiTurnController.OnHide();
            SingletonMonoBehaviour<UIRootManager>.Instance.UiDropController.OnShow();
        }

        public virtual void Change()
        {
            // Passes the current side as the ending one, so Init enters the opposite side.
            this.Change(this.IsPlayer.Value);
        }

        protected void Change(bool isPlayer)
        {
            // A change already in progress is not restarted. Init runs with the cut-in shown, not
            // as battle start.
            if (this.IsChanging.Value)
            {
                return;
            }

            this.Init(isPlayer, true, false, false);
        }

        protected virtual void OnTurnChangeAnimation(bool isPlayer)
        {
            // Maps the entered side to its cut-in, so Friend is never chosen here.
            OnShowCutInAnimation(isPlayer ? CutInType.Player : CutInType.Enemy);
        }

        /// <summary>
        /// ターンの表示演出作成
        /// </summary>
        public virtual void CreateCutIn()
        {
            var resourceManager = SingletonMonoBehaviour<BattleResourceManager>.Instance;

            // Replaces any earlier entries. This must run before OnShowCutInAnimation, whose
            // dictionary indexer throws KeyNotFoundException for a missing key.
            this.CutIns[CutInType.Player] = resourceManager.Spawn(resourceManager.PlayerTurnPrefab,
                resourceManager.TurnCutInParent);
            this.CutIns[CutInType.Enemy] = resourceManager.Spawn(resourceManager.EnemyTurnPrefab,
                resourceManager.TurnCutInParent);
        }

        /// <summary>
        /// ターンの表示演出する
        /// </summary>
        public virtual void OnShowCutInAnimation(CutInType cutInType)
        {
            // Only activates the object. Friend and any other value do nothing.
            switch (cutInType)
            {
                case CutInType.Player:
                    this.CutIns[CutInType.Player].gameObject.SetActive(true);
                    break;
                case CutInType.Enemy:
                    this.CutIns[CutInType.Enemy].gameObject.SetActive(true);
                    break;
            }
        }

        public virtual void SendTurnResult(Action complete, bool isContinue = false)
        {
            // Calling this on a plain Turn throws, as do the other members below whose bodies
            // throw NotImplementedException.
            throw new NotImplementedException();
        }

        public virtual int PlayUserId
        {
            get { throw new NotImplementedException(); }
        }

        public virtual int OrderNumber
        {
            get { throw new NotImplementedException(); }
        }

        public virtual float RestPlayTime
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool IsMine
        {
            // A plain Turn always reports that the turn belongs to the local user.
            get { return true; }
        }

        /// <summary>
        /// Auto-property with no reads or writes in this class.
        /// </summary>
        public virtual bool IsPreparingReadyChange { get; set; }

        public virtual void ChangePlayUser()
        {
            throw new NotImplementedException();
        }

        public virtual void SetPlayerUserId(int playerUserId, int orderNumber)
        {
            throw new NotImplementedException();
        }

        public virtual void ResetRestPlayTime(bool isExecuteCountDown)
        {
            throw new NotImplementedException();
        }

        public virtual void SendReadyChangeTurn()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadyChangeTurn()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadyChangeTurn(int readyUid)
        {
            throw new NotImplementedException();
        }

        public virtual void SendChangeTurn(bool isPlayer)
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveChangeTurn(bool isPlayer, int playUid, int orderNumber)
        {
            throw new NotImplementedException();
        }

        public virtual void SendCompletedChangeTurn()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveCompletedChangeTurn(int completedUserId)
        {
            throw new NotImplementedException();
        }

        public virtual void SendExecuteAuto()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveExecuteAuto()
        {
            throw new NotImplementedException();
        }

        public virtual void AddAllPartySkillExecution(RaidRoomUserDto roomUser, BattleSkillMasterDto skillMaster, bool canExecute)
        {
            throw new NotImplementedException();
        }

        public virtual void AddAllPartySkillExecution(GvGFirstRoundRoomUserDto roomUser, BattleSkillMasterDto skillMaster, bool canExecute)
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveRaidEnemyTurnResult(int leaderCharacterId, string userName, Dictionary<DeckPosition,
            int> playerTurnResult, List<string> playerLogList, long raidTimeStamp)
        {
            throw new NotImplementedException();
        }

        public virtual long GetGvGSecondTimeStamp()
        {
            throw new NotImplementedException();
        }

        public virtual bool IsSendTurnResult(int turnCount)
        {
            throw new NotImplementedException();
        }
    }
}
