/*
 * Builds and resolves a skill attack whose success is drawn by chance. The two-argument
 * constructor makes a template instance that rolls success with DrawExecution and chooses or
 * checks targets. Fire then builds one effect per target through the four-argument constructor.
 * Each of those effects carries a SpawnEffectAction. On success it computes damage with Calculate,
 * runs the reflection or absorption check and passes the result to AddResult. On failure it shows
 * a slice-in and ends the skill after one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    public class SkillEffectPowerfulAttack : AbstractSkillEffect
    {
        private readonly BattleManager _battleManager;

        /// <summary>
        /// Weights for the success draw, keyed by outcome: true carries SkillMaster.Percentage and
        /// false the rest, so a Percentage of 30 gives weights 30 and 70.
        /// </summary>
        private readonly Dictionary<bool, int> _drawLots;
        public SkillEffectPowerfulAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
            _battleManager = SingletonMonoBehaviour<BattleManager>.Instance;

            _drawLots = new Dictionary<bool, int>
            {
                { true, SkillMaster.Percentage },
                { false, 100 - SkillMaster.Percentage }
            };
        }

        public SkillEffectPowerfulAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target, bool canExecute) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;
            // Ally-type skills get no spawn action here, so SpawnEffectAction keeps its default
            // for them.
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally) return;
            SpawnEffectAction = () =>
            {
                if (canExecute)
                {
                    // On success the execution effect spawns before damage is computed, and the
                    // result then goes through the reflection or absorption check before AddResult
                    // takes it.
                    SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
                    var result = Calculate();

                    if (Target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキル反射))
                        Target.Character.ExecuteReflection(BattleConstBase.CharacterAbnormalState.攻撃スキル反射, result);
                    else if (Target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキル吸収))
                        Target.Character.ExecuteAbsorption(BattleConstBase.CharacterAbnormalState.攻撃スキル吸収, result);

                    AddResult(result);
                }
                else
                {
                    // A failed roll has no hit to finish the skill, so this branch shows the
                    // slice-in and then waits one second in a coroutine on the trigger. After the
                    // wait it calls OnSkillEnd with the target's deck position.
                    SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(TriggerPlayerType, "失敗・・・", null, trigger.Character.CharacterId, trigger.Character.DeckPosition, false, true);
                    IEnumerator coroutine = trigger.WaitCoroutine(BattleYielders.WaitForSeconds(1f), () =>
                    {
                        trigger.Skill.OnSkillEnd(Target.Character.DeckPosition);
                    });
                    trigger.StartCoroutine(coroutine);
                }
            };
        }

        public sealed override UnityAction SpawnEffectAction { get; set; }

        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }

        public sealed override UnityAction TurnChangeAction { get; set; }

        /// <summary>
        /// This effect has no death routine: IsDeadRoutine is false and DeadRoutine finishes at
        /// once.
        /// </summary>
        public override bool IsDeadRoutine => false;

        public override bool DrawExecution()
        {
            // Samples one entry of _drawLots weighted by its value and returns its key, where true
            // means the skill executes. _drawLots is only filled by the two-argument constructor.
            return _drawLots.WeightedSample(x => x.Value).First().Key;
        }

        public override IEnumerator DeadRoutine()
        {
            yield break;
        }

        public override bool CanTarget(AbstractCharacterController target)
        {
            // Ally-type skills and the trigger's own side are ruled out first. A target is then
            // valid if its deck position is among the candidates TargetSelector returns from
            // GetTargetCharacterController. The selector flag equals IsAllTarget.
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally) return false;
            if (TriggerPlayerType == target.PlayerType) return false;
            return SkillMaster.IsAllTarget ? _battleManager.TargetSelector(_battleManager.GetTargetCharacterController(), true).Any(x => x.Character.DeckPosition == target.Character.DeckPosition) : _battleManager.TargetSelector(_battleManager.GetTargetCharacterController(), false).Any(x => x.Character.DeckPosition == target.Character.DeckPosition);
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            // Returns null for all-target skills, where no single target is picked, and when
            // TargetSelector leaves no opponent of the trigger.
            if (SkillMaster.IsAllTarget) return null;

            var targets = Trigger.Character.PlayerType == BattleConstBase.PlayerType.Player ? _battleManager.Enemies : _battleManager.Players;

            targets = _battleManager.TargetSelector(targets, true).ToArray();
            if (!targets.Any()) return null;

            // Each filter below narrows the pool only if it keeps at least one candidate, so the
            // order sets the priority. For example, if no opponent has the element advantage, the
            // shield-break filter runs on the full list.
            var prioritizeTargets = targets;

            // 属性相性有利
            var material = prioritizeTargets.Where(x => BattleArithmetic.JudgeElementAffinityDamage(Trigger.Character.ElementType, x.Character.ElementType) == BattleConstBase.ElementAffinityType.有利).ToArray();
            if (material.Any()) prioritizeTargets = material;

            // シールド破壊済み
            material = prioritizeTargets.Where(x => x.Character.IsShieldBreak.Value).ToArray();
            if (material.Any()) prioritizeTargets = material;

            // ガード
            material = prioritizeTargets.Where(x => x.IsGuard).ToArray();
            if (material.Any()) prioritizeTargets = material;

            // Each remaining candidate gets weight 1, so the final pick is a sample with equal
            // weights among them.
            var target = prioritizeTargets.ToDictionary(x => x, y => 1).WeightedSample(x => x.Value).First().Key;
            return target;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            var results = new List<AbstractSkillEffect>();
            // With canExecute, one new effect is built per target. On failure, a single failing
            // effect is built for the first target only, so targets must not be empty then.
            if (canExecute)
            {
                results.AddRange(targets.Select(target => new SkillEffectPowerfulAttack(SkillMaster, Trigger, target, true)));
            }
            else
            {
                results.Add(new SkillEffectPowerfulAttack(SkillMaster, Trigger, targets.First(), false));
            }

            return results.ToArray();
        }

        protected virtual AttackResultDto Calculate()
        {
            // Takes the damage percentage of the trigger's first attack motion and scales it by
            // EffectValue, e.g. 120 with an EffectValue of 150 gives 180. That value is used as
            // one ranged hit, with no burst and no critical.
            var percentage = Trigger.Attack.AttackMotions.First().DamagePercentage;

            var attackMotion = new AttackMotionBase
            {
                AttackCount = 1,
                HitCount = 1,
                IsRanged = true,
                DamagePercentage = percentage * SkillMaster.EffectValue / 100
            };
            var targetKind = Target.Character.DefenseBuff;
            var dto = new BattleArithmeticParameter
            {
                AttackerType = Trigger.Character.PlayerType,
                DeckPosition = Trigger.Character.DeckPosition,
                ElementType = Trigger.Character.ElementType,
                AttackMotion = attackMotion,
                AttackPower = Trigger.Character.AttackPower.Get(),
                CurrentHitCount = 1,
                IsBurstAttack = false,
                DamagePercentage = attackMotion.DamagePercentage,
                IsCritical = false,
                AttackPowerBuff = Trigger.Character.SkillAttackBuff,
                AttackFrameCount = Time.frameCount,

                TargetDeckPosition = Target.Character.DeckPosition,
                TargetElementType = Target.Character.ElementType,
                TargetCurrentTotalDamage = Target.CurrentTotalDamage,
                TargetDefense = Target.Character.Defense.Get(),
                TargetMaxHitPoint = Target.Character.MaxHitPoint.Get(),
                IsTargetDied = Target.IsDied,
                IsTargetShieldBreak = Target.Character.IsShieldBreak.Value,
                DefenseBuff = targetKind,
                IsGuard = Target.IsGuard,
                ShieldBreakRate = Target.Character.ShieldBreakRate,
                ComboCount = SingletonMonoBehaviour<BattleManager>.Instance.Combo.Count.Value,
                IsPlayerTurn = SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsPlayer.Value
            };

            // The stage gimmick may rewrite the parameters before BattleArithmetic turns them into
            // a result.
            dto = SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.ExecuteSkillAttackCalculateAction(dto);
            var result = BattleArithmetic.GetAttackResultModel(dto);
            // A skill hit drops no hearts.
            result.DropHeartCount = 0;

            // 完全防御状態
            if (Target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.絶対防御))
            {
                result = Target.Character.ExecutePerfectDefense(result, Target);
            }

            // After any perfect-defense handling, the guard-shield, overkill, critical and
            // shield-break flags are cleared on the result.
            result.IsGuardShield = false;
            result.IsOverKill = false;
            result.IsCritical = false;
            result.IsShieldBreak = false;

            // Runs when the damage lands: a killing hit plays the death motion credited to the
            // trigger as an attack skill, and any other hit plays the backward damage motion.
            result.AddDamageAction(isDied =>
            {
                if (isDied)
                    Target.CharacterMotion.Died(Trigger, BattleConstBase.CharacterAttackType.攻撃スキル, true);
                else
                    Target.CharacterMotion.DamageBackward();
            });

            return result;
        }

        protected virtual void AddResult(AttackResultDto result)
        {
            // The stage gimmick gets the final say on the result. Then come the reflection or
            // absorption check and the damage motion that applies it.
            result = SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.ExecuteSkillAttackResultAction(result, true, true);

            if (Target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキル反射))
                Target.Character.ExecuteReflection(BattleConstBase.CharacterAbnormalState.攻撃スキル反射, result);
            else if (Target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキル吸収))
                Target.Character.ExecuteAbsorption(BattleConstBase.CharacterAbnormalState.攻撃スキル吸収, result);

            Target.CharacterMotion.Damage(result, BattleConstBase.CharacterAttackType.攻撃スキル);
        }
    }
}
