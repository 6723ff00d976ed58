/*
 * Revives fallen characters by restoring a share of their maximum hit points. The template
 * instance chooses targets, and Fire creates one effect per target. In each effect,
 * SpawnEffectAction only plays the visual, while SkillExecuteActions heal the target and then call
 * OnRevive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    public class SkillEffectRevive : AbstractSkillEffect
    {
        public SkillEffectRevive(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
        }

        public SkillEffectRevive(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;

            SpawnEffectAction = () =>
            {
                SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
            };

            SkillExecuteActions = new List<UnityAction>
            {
                () =>
                {
                    // Heals EffectValue percent of the target's maximum hit points, e.g. 30 of
                    // 1000 gives 300, and only after that marks the target revived.
                    Target.Character.AddHitPoint(Target.Character.MaxHitPoint.Get() * SkillMaster.EffectValue / 100, out _);
                    Target.OnRevive();
                }
            };
        }

        public sealed override UnityAction SpawnEffectAction { get; set; }

        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }

        public sealed override UnityAction TurnChangeAction { get; set; }

        public override bool IsDeadRoutine => false;

        public override bool DrawExecution()
        {
            // The effect always executes; there is no chance roll.
            return true;
        }

        public override IEnumerator DeadRoutine()
        {
            yield break;
        }

        public override bool CanTarget(AbstractCharacterController target)
        {
            // Only dead characters qualify: on the trigger's side for ally-type skills, on the
            // other side otherwise.
            return SkillMaster.TargetType == Burst.Shared.Dto.Battle.Const.BattleConstBase.TargetType.Ally ? TriggerPlayerType == target.PlayerType && !target.Character.IsAlive.Value : TriggerPlayerType != target.PlayerType && !target.Character.IsAlive.Value;
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            if (SkillMaster.IsAllTarget) return null;

            // Candidates come from the trigger's own side and are filtered by CanTarget. MaxByAll
            // then keeps those with the highest sum of base hit points, attack and defense, and
            // one of them is picked with equal weight. Null is returned for all-target skills or
            // when no one qualifies.
            var targets = Trigger.Character.PlayerType == Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies;

            targets = targets.Where(CanTarget).ToArray();
            return !targets.Any() ? null : targets.MaxByAll(x => x.Character.BaseMaxHitPoint.Get() + x.Character.BaseAttackPower.Get() + x.Character.BaseDefense.Get()).ToDictionary(x => x, y => 1).WeightedSample(x => x.Value).First().Key;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            // canExecute is not read; each target gets its own effect.
            return targets.Select(target => new SkillEffectRevive(SkillMaster, Trigger, target)).Cast<AbstractSkillEffect>().ToArray();
        }
    }
}
