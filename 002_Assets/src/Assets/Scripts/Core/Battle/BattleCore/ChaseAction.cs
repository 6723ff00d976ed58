/*
 * Runs the chase-attack chance in battle. At each player turn change,
 * ExecutePlayerTurnChangeRoutine resets state and may draw a 20% chance that marks a random
 * selectable enemy with an exclamation and starts a five-second RestChanceTime, which callers
 * count down through DecrementRestTime. Once ChangeChanceSucceed sets the succeeded flag,
 * LateUpdate calls Execute as soon as every battle-state gate in CanExecute passes. Execute pauses
 * animations and seeds a result per living attacker, and SetChaseActionResult then updates those
 * results. Exit turns the Good and Great results into attacks through CalculateChaseAttack and
 * ExecuteChaseAttack, and it always finishes in ExitChaseAttack, which clears the succeeded flag
 * and IsExecuting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class ChaseAction
    {
        protected readonly BattleManager BattleManager;
        protected readonly UIRootManager RootManager;

        /// <summary>
        /// Percent chance: Random.Range(1, 101) with int arguments returns 1 to 100, so only rolls
        /// 1 to 20 win.
        /// </summary>
        private const int WonRate = 20;
        /// <summary>
        /// Both offsets are added to the target's parent position, so the exclamation sits 1 unit
        /// up and the success mark 0.7 up.
        /// </summary>
        private readonly Vector3 _chaseExclamationOffset = new Vector3(0f, 1f);
        private readonly Vector3 _chaseSuccessOffset = new Vector3(0f, 0.7f);

        /// <summary>
        /// Keyed by ally deck position. Execute replaces it with a fresh map, and both
        /// CalculateChaseAttack overloads read it.
        /// </summary>
        public Dictionary<DeckPosition, BattleConst.ChaseActionResultType> ChaseActionResult = new Dictionary
            <DeckPosition, BattleConst.ChaseActionResultType>();

        /// <summary>
        /// Added to AttackPowerBuff by the parameter overload of CalculateChaseAttack. Only Great
        /// adds anything: a buff of 0.2 becomes 0.7.
        /// </summary>
        public Dictionary<BattleConst.ChaseActionResultType, double> ChaseAttackBuff = new Dictionary
            <BattleConst.ChaseActionResultType, double>()
            {
                {BattleConst.ChaseActionResultType.None, 0},
                {BattleConst.ChaseActionResultType.Bad, 0},
                {BattleConst.ChaseActionResultType.Good, 0},
                {BattleConst.ChaseActionResultType.Great, 0.50}
            };

        /// <summary>
        /// Writable backing for IsChanceSucceed. ChangeChanceSucceed sets it, and Initialize,
        /// Execute's abort branch and ExitChaseAttack reset it to false.
        /// </summary>
        private readonly IReactiveProperty<bool> _isChanceSucceed;

        /// <summary>
        /// Reads both singletons here, so their instances must already exist; totalPerfectCount
        /// seeds the running perfect tally.
        /// </summary>
        public ChaseAction(int totalPerfectCount)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            RootManager = SingletonMonoBehaviour<UIRootManager>.Instance;
            TotalPerfectCount = totalPerfectCount;
            _isChanceSucceed = new ReactiveProperty<bool>(false);
            IsChanceSucceed = _isChanceSucceed.ToReadOnlyReactiveProperty();
        }

        public AbstractCharacterController TargetCharacterController { get; protected set; }
        protected ChaseExclamationController ChaseExclamationController { get; set; }

        public bool IsExecuting { get; set; }
        public bool IsChanceChaseAction { get; set; }

        public IReadOnlyReactiveProperty<bool> IsChanceSucceed { get; set; }

        /// <summary>
        /// Set to 5 when the exclamation is shown, reduced by DecrementRestTime and zeroed by Exit.
        /// Nothing here clamps it at zero.
        /// </summary>
        public float RestChanceTime { get; protected set; }

        public int ExecutionCount { get; private set; }

        public int TotalPerfectCount { get; private set; }

        /// <summary>
        /// Every condition must hold: not already executing, chance succeeded, at least one living
        /// enemy, every living character idle at its base position, a burst attack that allows the
        /// turn change and is not running, a burst chain neither available nor running, and either
        /// the attack has ended or no target is selectable.
        /// </summary>
        public bool CanExecute
        {
            get
            {
                return !IsExecuting
                       && IsChanceSucceed.Value
                       && BattleManager.Enemies.Any(x => x.Character.IsAlive.Value)
                       && BattleManager.AllCharacterControllers.Where(x => x.Character.IsAlive.Value)
                           .All(x => x.IsIdle && x.IsBasePosition)
                       && BattleManager.BurstAttackState.CanTurnChange
                       && !BattleManager.BurstAttackState.IsExecuting.Value
                       && !BattleManager.BurstChainState.CanExecute.Value
                       && !BattleManager.BurstChainState.IsExecuting.Value
                       && (BattleManager.IsAttackEnd || !BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), false).Any());
            }
        }

        public virtual void ChangeChanceSucceed(bool isChanceSucceed)
        {
            _isChanceSucceed.Value = isChanceSucceed;
        }

        /// <summary>
        /// Polled each frame. Execute sets IsExecuting, or on abort clears the succeeded flag, so
        /// the next frame's CanExecute fails and Execute does not run again.
        /// </summary>
        public void LateUpdate()
        {
            if (CanExecute)
            {
                Execute();
            }
        }

        public void Initialize()
        {
            _isChanceSucceed.Value = false;
            IsExecuting = false;
        }

        /// <summary>
        /// A draw happens only when some attacker lacks the 麻痺 state and the aura gimmick is
        /// inactive. Any exclamation still shown from an earlier turn is hidden first.
        /// </summary>
        public virtual IEnumerator ExecutePlayerTurnChangeRoutine()
        {
            Initialize();

            var existNormalStateCharacter = BattleManager.GetAttackCharacterController(x => !x.Character.HasAbnormalState(BattleConst.CharacterAbnormalState.麻痺)).Any();

            if ((ChaseExclamationController != null) && ChaseExclamationController.gameObject.activeSelf)
            {
                ChaseExclamationController.gameObject.SetActive(false);
            }

            if (existNormalStateCharacter && !BattleManager.AuraGimmick.IsActivating && TryDrawChanceChaseAction())
            {
                yield return BattleManager.StartCoroutine(OnShowChaseExclamation());
            }
            yield return null;
        }

        /// <summary>
        /// True only while a chance is active and the given position equals the drawn target's deck
        /// position.
        /// </summary>
        public bool JudgeChanceSucceed(DeckPosition deckPosition)
        {
            return IsChanceChaseAction && TargetCharacterController.Character.DeckPosition == deckPosition;
        }

        /// <summary>
        /// Needs at least two living attackers before rolling. Only a failed roll clears
        /// IsChanceChaseAction; the other false returns leave its previous value.
        /// </summary>
        public virtual bool TryDrawChanceChaseAction()
        {
            if (BattleManager.GetAttackCharacterControllers().Count(x => x.Character.IsAlive.Value) < 2)
            {
                return false;
            }

            var isChance = Random.Range(1, 101) <= WonRate;

            if (!isChance)
            {
                IsChanceChaseAction = false;
                return false;
            }

            if (!BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), false).Any())
            {
                return false;
            }

            var targetCharacters = BattleManager.TargetSelector(BattleManager.Enemies, false).ToArray();

            if (!targetCharacters.Any())
            {
                return false;
            }

            // Every candidate has weight 1, so each selectable enemy is equally likely.
            TargetCharacterController = targetCharacters.Length == 1
                ? targetCharacters.First()
                : targetCharacters.WeightedSample(x => 1).First();
            IsChanceChaseAction = true;
            return true;
        }

        protected virtual Vector3 ExclamationPosition(AbstractCharacterController characterController)
        {
            return characterController.transform.parent.position + _chaseExclamationOffset;
        }

        protected virtual Vector3 SuccessPosition(AbstractCharacterController characterController)
        {
            return characterController.transform.parent.position + _chaseSuccessOffset;
        }

        /// <summary>
        /// Expects TargetCharacterController from a successful draw. It restarts the timer at 5 and
        /// waits until the spawned exclamation finishes showing.
        /// </summary>
        public IEnumerator OnShowChaseExclamation()
        {
            RestChanceTime = 5f;

            ChaseExclamationController = SingletonMonoBehaviour<ChaseActionSpawner>.Instance.SpawnExclamation(TargetCharacterController,
                ExclamationPosition(TargetCharacterController));
            yield return BattleManager.StartCoroutine(ChaseExclamationController.OnShow());
        }

        /// <summary>
        /// Starts the exclamation's hide coroutine and passes it a callback that clears
        /// IsChanceChaseAction. The coroutine is cut off if the exclamation is disabled, and its
        /// errors are ignored. The first true value of IsChanceSucceed disposes that hide
        /// subscription and spawns the success mark over the target.
        /// </summary>
        public IEnumerator OnHideChaseExclamation()
        {
            if (!IsChanceChaseAction)
            {
                yield break;
            }

            var dispose = Observable.FromCoroutine<Unit>(
                        (x, token) => ChaseExclamationController.OnHideAsync(x, token, () => IsChanceChaseAction = false))
                    .TakeUntilDisable(ChaseExclamationController)
                    .Subscribe(
                        _ => { },
                        ex => { });


            IsChanceSucceed
                .Where(x => x)
                .DistinctUntilChanged()
                .Subscribe(
                    x =>
                    {
                        dispose.Dispose();
                        var chaseSuccess = SingletonMonoBehaviour<ChaseActionSpawner>.Instance.SpawnSuccess(TargetCharacterController,
                            SuccessPosition(TargetCharacterController));
                        chaseSuccess.OnShow();
                    },
                    ex =>
                    {
                    });
        }

        public void DecrementRestTime(float decrementTime)
        {
            RestChanceTime -= decrementTime;
        }

        /// <summary>
        /// Aborts and drops the succeeded flag if every player is dead, every enemy is dead or auto
        /// command is active. Otherwise it marks executing, seeds results, pauses animation,
        /// updates the UI and counts the execution.
        /// </summary>
        public virtual void Execute()
        {
            if (BattleManager.Players.All(x => !x.Character.IsAlive.Value)
                || BattleManager.Enemies.All(x => !x.Character.IsAlive.Value)
                || RootManager.AutoCommand.IsActivating.Value)
            {
                _isChanceSucceed.Value = false;
                return;
            }

            IsExecuting = true;

            // Every living attacker starts at None. Any ally that SetChaseActionResult never
            // updates therefore gets no attack later.
            ChaseActionResult = BattleManager.GetAttackCharacterController(x => x.Character.IsAlive.Value)
                .ToDictionary(x => x.Character.DeckPosition, y => BattleConst.ChaseActionResultType.None);

            BattleManager.AnimationPause();

            RootManager.OnExecuteChaseAction();
            RootManager.OnChangeCommand(false, false);

            ExecutionCount++;
        }

        /// <summary>
        /// Clears the timer and the chance before resolving. A null result, from no Good or Great
        /// entry or no enemy left to retarget, skips the attacks and only restores state through
        /// ExitChaseAttack.
        /// </summary>
        public virtual void Exit()
        {
            BattleManager.AnimationResume();

            RestChanceTime = 0;
            IsChanceChaseAction = false;

            var results = CalculateChaseAttack(ChaseActionResult);

            if (results == null)
            {
                BattleManager.StartCoroutine(ExitChaseAttack());
                return;
            }
            ExecuteChaseAttack(results);
        }

        public void SetChaseActionResult(DeckPosition deckPosition, BattleConst.ChaseActionResultType chaseActionResultType)
        {
            if (ChaseActionResult.ContainsKey(deckPosition))
            {
                ChaseActionResult[deckPosition] = chaseActionResultType;
            }
            else
            {
                ChaseActionResult.Add(deckPosition, chaseActionResultType);
            }
        }

        /// <summary>
        /// Returns null when no position is Good or Great, or when the target has died and no enemy
        /// is selectable. Otherwise each qualifying ally fires its first attack motion once at the
        /// target, and the result passes through ExecutePerfectDefense if the target has 絶対防御.
        /// </summary>
        public AttackResultDto[] CalculateChaseAttack(Dictionary<DeckPosition, BattleConst.ChaseActionResultType> chaseResults)
        {
            var positions = chaseResults.Where(x => (x.Value == BattleConst.ChaseActionResultType.Good)
                                                    || (x.Value == BattleConst.ChaseActionResultType.Great))
                .ToArray();

            if (!positions.Any())
            {
                return null;
            }

            // Allies in an abnormal state or guarding are not counted
            if (BattleManager.Players.Where(x => (x.Character.IsAlive.Value) && (x.IsGuard == false) && !x.Character.HasAbnormalState(BattleConst.CharacterAbnormalState.麻痺))
                .All(x => chaseResults.ContainsKey(x.Character.DeckPosition) && chaseResults.All(result => result.Value == BattleConst.ChaseActionResultType.Great)))
            {
                // Counts as perfect only when each eligible ally has an entry and every entry in
                // the map is Great. For example, {A: Great, B: Good} fails even if B is guarding.
                // With no eligible ally, the outer All is vacuously true and the count still
                // rises.
                TotalPerfectCount++;
            }

            // A dead original target is replaced by the first selectable enemy, so the stored
            // target changes for later steps.
            if (!TargetCharacterController.Character.IsAlive.Value)
            {
                var target = BattleManager.TargetSelector(BattleManager.Enemies, false).FirstOrDefault();
                if (target == null)
                {
                    return null;
                }
                else
                {
                    TargetCharacterController = target;
                }
            }

            var results = new List<AttackResultDto>();


            foreach (var result in positions)
            {
                var characterController = BattleManager.GetAttackCharacterController(result.Key);

                var motion = new AttackMotion(characterController.Attack.AttackMotions[0], 1)
                {
                    TargetCharacters = new[] { TargetCharacterController }
                };

                var attackResult = motion.Fire(characterController, motion, 1, true).First();

                if (TargetCharacterController.Character.HasAbnormalState(BattleConst.CharacterAbnormalState.絶対防御))
                {
                    attackResult = TargetCharacterController.Character.ExecutePerfectDefense(attackResult, TargetCharacterController);
                }

                results.Add(attackResult);


            }
            return results.ToArray();
        }

        /// <summary>
        /// Builds a coroutine list: a 0.8 s wait, each attacker's forward run, another 0.8 s wait,
        /// the return runs, then ExitChaseAttack. The slice-in and background color change happen
        /// at once, when this method is called. attackResults must be non-empty, since First throws
        /// otherwise; a non-null result from CalculateChaseAttack always has at least one entry.
        /// </summary>
        public void ExecuteChaseAttack(AttackResultDto[] attackResults)
        {
            var executeCharacterControllers = new List<AbstractCharacterController>();

            var coroutines = new List<IEnumerator>()
            {
                BattleManager.WaitCoroutine(BattleYielders.WaitForSeconds(0.8f))
            };

            for (var i = 0; i < attackResults.Length; i++)
            {
                var attackCharacterController = BattleManager.GetAttackCharacterController(attackResults[i].DeckPosition);
                coroutines.Add(attackCharacterController.CharacterMotion.RunChaseActionForward(TargetCharacterController.BasePosition, attackResults[i]));

                // Snaps the attacker to its base position and idles it before the queued
                // coroutines are started.
                attackCharacterController.transform.parent.position = attackCharacterController.BasePosition;
                attackCharacterController.CharacterAnimation.Idle();

                executeCharacterControllers.Add(attackCharacterController);
            }

            // The slice-in shows the attacker with the lowest EffectPoint. With 120 and 80, the 80
            // one is chosen, and ties keep result order because OrderBy is stable.
            var sliceCharacterDeckPosition = attackResults.OrderBy(result => result.EffectPoint)
                .First().DeckPosition;

            var sliceCharacter = BattleManager.GetAttackCharacterControllers()
                .First(x => x.Character.DeckPosition == sliceCharacterDeckPosition)
                .Character;

            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(
                BattleConst.PlayerType.Player, "追撃", null, sliceCharacter.CharacterId, sliceCharacter.DeckPosition, true, true, true);

            SingletonMonoBehaviour<BackGroundController>.Instance.OnChangeColor(BattleConst.BackGroundColorType.ChaseAction);

            coroutines.Add(BattleManager.WaitCoroutine(BattleYielders.WaitForSeconds(0.8f)));
            coroutines.AddRange(executeCharacterControllers.Select(x => x.CharacterMotion.RunChaseActionBasePosition()));
            coroutines.Add(ExitChaseAttack());

            BattleManager.StartCoroutineContinue(coroutines.ToArray());
        }

        /// <summary>
        /// Throws KeyNotFoundException if the parameter's deck position has no entry in
        /// ChaseActionResult.
        /// </summary>
        public virtual BattleArithmeticParameter CalculateChaseAttack(BattleArithmeticParameter parameter)
        {
            var result = ChaseActionResult[parameter.DeckPosition];
            parameter.AttackPowerBuff += ChaseAttackBuff[result];
            return parameter;
        }

        /// <summary>
        /// Plays the chase damage on the hit target and raises the combo only if that target's
        /// shield is broken afterwards.
        /// </summary>
        public void AddResult(AttackResultDto attackResult)
        {
            var targetCharacterController = BattleManager.GetTargetCharacterController(attackResult.TargetDeckPosition);
            targetCharacterController.CharacterMotion.ChaseDamage(attackResult);

            if (targetCharacterController.Character.IsShieldBreak.Value)
            {
                BattleManager.Combo.Increment();
            }
        }

        /// <summary>
        /// Restores the background, waits 0.15 s, then clears both flags and re-enables commands. A
        /// new chase therefore needs a fresh success.
        /// </summary>
        protected IEnumerator ExitChaseAttack()
        {
            SingletonMonoBehaviour<BackGroundController>.Instance.OnChangeColor(BattleConst.BackGroundColorType.基本);
            yield return BattleYielders.WaitForSeconds(0.15f);
            _isChanceSucceed.Value = false;
            IsExecuting = false;
            RootManager.OnChangeCommand(true, false);
            yield return null;
        }

        // *************************************************
        // Multiplay Virtual Area
        // *************************************************

        #region "Virtual"

        public virtual bool IsPreparingReady { get; set; }
        public virtual bool IsPreparingReadyExit { get; set; }

        #endregion

        public virtual void SendChaseChanceSucceed()
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveChaseChanceSucceed()
        {
            throw new System.NotImplementedException();
        }

        public virtual void SendDrawChaseAction()
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveDrawedChaseAction(DeckPosition? deckPosition)
        {
            throw new System.NotImplementedException();
        }

        public virtual void SendReadySelfChaseChance()
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveReadySelfChaseChance(int readyUserId)
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveReadySelfChaseChance()
        {
            throw new System.NotImplementedException();
        }

        public virtual void SendReadyChaseChance()
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveReadyChaseChance()
        {
            throw new System.NotImplementedException();
        }

        public virtual void SendExitChaseAction()
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveExitChaseAction(int readyUserId, Dictionary<DeckPosition, BattleConst.ChaseActionResultType> chaseResults)
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveExitChaseAction()
        {
            throw new System.NotImplementedException();
        }

        public virtual void SendExecuteChaseAttack(AttackResultDto[] attackResults)
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveExecuteChaseAttack(AttackResultDto[] attackResults)
        {
            throw new System.NotImplementedException();
        }
    }
}
