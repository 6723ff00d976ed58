/*
 * Marks a subset of living enemies listed as stakeholders in the gimmick master with a sphere area
 * effect on each player turn. While an enemy is marked, every non-burst player hit on it that
 * lands and deals a non-zero effect adds self-damage to the attacker, scaled from the attacker's
 * base max HP and EffectValue1. The sum is applied once per attacker by a coroutine queued on that
 * attacker's AttackEndRoutines. Spheres are completed and cleared at enemy turn and chosen again
 * at the next player turn. Killing a marked enemy removes its sphere, and removing the last one
 * clears the gimmick. SphereEffects, _damagePoints, MasterCharacterControllers and _isClear carry
 * this state between the turn callbacks and the hit handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Sphere
{
    public class GimmickSphere : AbstractStageGimmick
    {
        /// <summary>
        /// Enemies currently carrying a sphere; reassigned on each player turn and set to an empty
        /// array when no sphere is placed.
        /// </summary>
        public AbstractCharacterController[] MasterCharacterControllers { get; protected set; }

        protected readonly StageGimmickMasterDto StageGimmickMaster;
        /// <summary>
        /// Live sphere effects keyed by the marked enemy's deck position; an empty dictionary after
        /// spheres existed is what marks the gimmick as cleared in Dead.
        /// </summary>
        protected readonly Dictionary<DeckPosition, BattleParticleController> SphereEffects;
        protected readonly CompositeDisposable Disposables;

        private readonly DeckPosition[] _stakeholders;
        /// <summary>
        /// Self-damage accumulated per attacking player deck position during the current turn; a
        /// key's first appearance is what queues that attacker's OnDamaged routine.
        /// </summary>
        private readonly Dictionary<DeckPosition, int> _damagePoints;
        private readonly StageGimmickSpawner _stageGimmickSpawner;

        private readonly int _areaEffectId;
        private readonly int _damageEffectId;
        private bool _isClear;

        protected readonly BattleManager BattleManager;

        /// <summary>
        /// Turns false once every sphere was destroyed through Dead or once OnExtinct ran.
        /// </summary>
        public override bool IsActivating => !_isClear && !IsExtinct;
        public override bool CanExecuteForSkillAttackCalculation => false;
        public override bool CanExecuteForSkillAttackResult => false;

        /// <summary>
        /// Passes only while the gimmick is not cleared and the position belongs to a currently
        /// marked enemy.
        /// </summary>
        protected bool CanExecute(DeckPosition deckPosition)
        {
            return
                !_isClear &&
                MasterCharacterControllers.Any(x => x.Character.DeckPosition == deckPosition);
        }

        protected int SphereCount
        {
            // With an ExecutionCount of 5 every living enemy gets a sphere; otherwise the count is
            // capped at ExecutionCount, or else one fewer than the living enemies. For
            // ExecutionCount 3: five alive gives 3, three alive gives 2, one alive gives 0.
            get
            {
                if (StageGimmickMaster.ExecutionCount == 5)
                {
                    return BattleManager.Enemies.Count(x => x.Character.IsAlive.Value);
                }
                var calcValue = BattleManager.Enemies.Count(x => x.Character.IsAlive.Value);
                if (calcValue > StageGimmickMaster.ExecutionCount)
                {
                    return StageGimmickMaster.ExecutionCount;
                }
                // Floors at zero so that an empty enemy list yields no spheres instead of a
                // negative Take count.
                return calcValue - 1 >= 0 ? calcValue - 1 : 0;
            }
        }

        public GimmickSphere(StageGimmickMasterDto stageGimmickMaster)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            _stageGimmickSpawner = SingletonMonoBehaviour<StageGimmickSpawner>.Instance;
            StageGimmickMaster = stageGimmickMaster;

            SphereEffects = new Dictionary<DeckPosition, BattleParticleController>();
            Disposables = new CompositeDisposable();
            _damagePoints = new Dictionary<DeckPosition, int>();
            _isClear = false;

            // Only deck positions whose member type is Stakeholder can ever receive a sphere.
            _stakeholders =
                stageGimmickMaster.MemberTypes
                    .Where(x => x.Value == StageGimmickMemberType.Stakeholder)
                    .Select(x => x.Key)
                    .ToArray();

            // Detail 1 selects the sphere area effect; when it is absent the id keeps its default
            // of 0.
            var areaEffectMaster =
                stageGimmickMaster.StageGimmickEffectMasters
                    .FirstOrDefault(x => x.DetailId == 1);
            if (areaEffectMaster != null)
            {
                _areaEffectId = areaEffectMaster.EffectId;
            }

            // Detail 2 selects the effect spawned on the hit enemy; when it is absent the id keeps
            // its default of 0.
            var damageEffectMaster =
                stageGimmickMaster.StageGimmickEffectMasters
                    .FirstOrDefault(x => x.DetailId == 2);
            if (damageEffectMaster != null)
            {
                _damageEffectId = damageEffectMaster.EffectId;
            }

            AttackResultAction = (attackResult, isAffected, isLastHit, attackType) =>
            {
                // Reacts only during the player's turn, only to hits on a marked enemy, and
                // ignores burst attacks and hits that did not affect the target.
                if (!BattleManager.Turn.IsPlayer.Value) return;
                if (!CanExecute(attackResult.TargetDeckPosition)) return;
                if(attackResult.IsBurstAttack) return;
                if (!isAffected) return;

                var enemy =
                    BattleManager.Enemies.FirstOrDefault(x =>
                    x.Character.DeckPosition == attackResult.TargetDeckPosition);
                var player =
                    BattleManager.Players.FirstOrDefault(x =>
                        x.Character.DeckPosition == attackResult.DeckPosition);
                if (enemy == null || player == null) return;

                // A passive skill on the attacker can exempt it from this gimmick entirely.
                if (player.Character.PassiveSkill != null && player.Character.PassiveSkill.ShouldInvalidStageGimmick(StageGimmickMaster)) return;
                if (attackResult.EffectPoint == 0) return;

                // EffectValue1 is negated, so a positive value produces a negative effect point;
                // the int cast truncates toward zero. Example: base max HP 1000 and EffectValue1
                // 0.1 give -100.
                var damage = (int)(player.Character.BaseMaxHitPoint.Get() * -StageGimmickMaster.EffectValue1);
                // Keeps a tiny ratio or low HP from rounding away the penalty, so each qualifying
                // hit costs at least one point.
                if (damage == 0)
                {
                    damage = -1;
                }

                // Repeated hits in the same turn only add to the total; the routine is queued
                // once, on the first hit, and later reads the final sum.
                if(_damagePoints.ContainsKey(player.Character.DeckPosition))                
                {
                    _damagePoints[player.Character.DeckPosition] += damage;
                }
                else
                {
                    _damagePoints[player.Character.DeckPosition] = damage;
                    player.AttackEndRoutines.Add(this.OnDamaged(player, enemy));
                }

                _stageGimmickSpawner.SpawnEffect(_damageEffectId, enemy, Vector3.zero);
            };
        }

        /// <summary>
        /// Applies the attacker's accumulated self-damage after its attack ends, then waits for the
        /// matching death or knockback animation so that the next routine does not overlap it.
        /// </summary>
        private IEnumerator OnDamaged(AbstractCharacterController attacker, AbstractCharacterController target)
        {
            // On the final battle, once every enemy is dead, the penalty is skipped entirely.
            if (BattleManager.Battle.IsLast)
            {
                if (BattleManager.Enemies.All(x => !x.Character.IsAlive.Value))
                {
                    yield break;
                }
            }
            this.OnExecutionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attacker.Character.CharacterId, attacker.Character.DeckPosition, false);
            // Builds a plain hit-point result against the attacker, using the total gathered in
            // _damagePoints for its deck position.
            var damageResult = new AttackResultDto(target.Character.DeckPosition, PlayerType.Enemy, 0, 1)
            {
                IsGuardShield = false,
                IsOverKill = false,
                IsCritical = false,
                IsShieldBreak = false,
                ElementAffinityType = ElementAffinityType.普通,
                EffectPoint = _damagePoints[attacker.Character.DeckPosition],
                EffectedStatus = StatusType.HitPoint,
            };

            // Stays null until the damage callback reports whether the attacker died; the loop
            // below waits on that change.
            bool? isDiedAnimation = null;
            damageResult.AddDamageAction(isDied =>
                {
                    isDiedAnimation = isDied;
                    if (isDied)
                    {
                        attacker.CharacterMotion.Died(target, CharacterAttackType.通常攻撃, true);
                    }
                    else
                    {
                        if (attacker.Character.IsAlive.Value)
                        {
                            attacker.CharacterMotion.DamageBackward();
                        }
                    }
                }
            );

            attacker.CharacterMotion.Damage(damageResult, CharacterAttackType.通常攻撃);
            while (isDiedAnimation == null)
            {
                yield return null;
            }

            if (isDiedAnimation.Value)
            {
                // Waits until the attacker's death handling has finished.
                while (attacker.IsDeadAction)
                {
                    yield return null;
                }
            }
            else if (attacker.Character.IsAlive.Value)
            {
                // A surviving attacker gets time for its long backward damage animation.
                yield return BattleYielders.WaitForSeconds(attacker.CharacterAnimation.DamageLongBackwardAnimationTime);
            }
        }

        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, PlayerType targetType, bool isMine)
        {
            // Only the death of a marked enemy that still holds a sphere matters here.
            if (targetType == PlayerType.Player) return;
            if (!this.CanExecute(targetDeckPosition)) return;
            if (!this.SphereEffects.ContainsKey(targetDeckPosition)) return;

            this.SphereEffects[targetDeckPosition].CompleteAction();
            this.SphereEffects.Remove(targetDeckPosition);

            // When the last sphere is removed this way the gimmick is cleared and its extinction
            // slice-in plays with the killer's details.
            if (!this.SphereEffects.Any())
            {
                OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, true, isMine);
                _isClear = true;
            }
        }

        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
        {
            return true;
        }

        public override bool CanExecuteSucceess => false;
        /// <summary>
        /// The opening placement prefers stakeholders with the largest base x position, up to
        /// SphereCount, then allows two seconds for the effects.
        /// </summary>
        public override IEnumerator OnBattleStart()
        {
            var enemies =
                this.BattleManager.Enemies
                    .Where(x => x.Character.IsAlive.Value)
                    .Where(x => this._stakeholders.Contains(x.Character.DeckPosition))
                    .OrderByDescending(x => x.BasePosition.x)
                    .Take(this.SphereCount)
                    .Select(x => x.Character.DeckPosition)
                    .ToArray();

            OnChangePalyerTurn(enemies);
            yield return BattleYielders.WaitForSeconds(2f);
        }

        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
        {
            // Spheres left over from an earlier turn are torn down first so that the new placement
            // starts from an empty dictionary.
            if (this.SphereEffects.Any())
            {
                yield return this.BattleManager.StartCoroutine(OnChangeEnemyTurn(this.StageGimmickMaster.Id));
                yield return BattleYielders.WaitForSeconds(.1f);
            }
            // Turn 1 takes stakeholders in enemy-list order; later turns shuffle them, so marked
            // enemies can change each turn.
            var masters =
                this.BattleManager.Turn.Count.Value == 1
                    ? this.BattleManager.Enemies
                        .Where(x => x.Character.IsAlive.Value)
                        .Where(x => this._stakeholders.Contains(x.Character.DeckPosition))
                        .Take(this.SphereCount)
                        .Select(x => x.Character.DeckPosition)
                        .ToArray()
                    : this.BattleManager.Enemies
                        .Where(x => x.Character.IsAlive.Value)
                        .Where(x => this._stakeholders.Contains(x.Character.DeckPosition))
                        .Shuffle()
                        .Take(this.SphereCount)
                        .Select(x => x.Character.DeckPosition)
                        .ToArray();

            if (!masters.Any())
            {
                // No living stakeholder means no sphere this turn; the empty array also makes
                // CanExecute fail.
                this.MasterCharacterControllers = new AbstractCharacterController[0];
                yield break;
            }

            OnChangePalyerTurn(masters);
            yield return BattleYielders.WaitForSeconds(2f);
        }

        protected void OnChangePalyerTurn(DeckPosition[] masterDeckPositions)
        {
            // Re-checks the current count, since enemies may have died after the positions were
            // chosen.
            if (this.SphereCount == 0)
            {
                this.MasterCharacterControllers = new AbstractCharacterController[0];
                return;
            }
            this.MasterCharacterControllers = this.BattleManager.Enemies
                .Where(x => masterDeckPositions.Contains(x.Character.DeckPosition))
                .ToArray();
            if (!this.MasterCharacterControllers.Any()) return;

            // Self-damage totals restart with each new placement.
            this._damagePoints.Clear();
            for (var i = 0; i < this.MasterCharacterControllers.Length; i++)
            {
                var effect = this._stageGimmickSpawner.SpawnEffect(this._areaEffectId, this.MasterCharacterControllers[i], Vector3.zero);
                // Keyed by deck position, so placing a sphere on a position again replaces the
                // stored effect.
                this.SphereEffects[this.MasterCharacterControllers[i].Character.DeckPosition] = effect;
                // Mirrors the marked enemy's render layer onto the effect and all its children
                // until the effect is disabled, so the sphere draws on the same layer as its
                // owner; errors are swallowed.
                this.MasterCharacterControllers[i].Layer
                    .TakeUntilDisable(effect)
                    .Subscribe(layer =>
                        {
                            effect.gameObject.layer = layer;
                            foreach (var effectChild in effect.gameObject.GetChildren(true))
                            {
                                effectChild.layer = layer;
                            }
                        },
                        ex =>
                        {
                        }
                    );
            }
        }

        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
        {
            if (!this.SphereEffects.Any()) yield break;
            // Completes every sphere that has a completion action, then disposes Disposables and
            // forgets all spheres.
            this.SphereEffects
                .Where(x => x.Value.CompleteAction != null)
                .ForEach(x => x.Value.CompleteAction());

            this.Disposables.Dispose();
            this.SphereEffects.Clear();
        }

        public override void OnExtinct(StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // Unlike Dead, forces extinction directly, which turns IsActivating false regardless
            // of the remaining spheres.
            IsExtinct = true;
            OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
        }

        public override Action AttackStartAction { get; protected set; }
        public override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }
        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType> AttackAddResultPredictAction { get; protected set; }
        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType> AttackResultAction { get; protected set; }

        /// <summary>
        /// This gimmick does nothing when a turn change is sent.
        /// </summary>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, PlayerType playerType)
        {
            yield break;
        }

        public override IEnumerator ReceiveExecuteTarget(StageGimmickExecution stageGimmickExecution)
        {
            yield break;
        }
    }
}
