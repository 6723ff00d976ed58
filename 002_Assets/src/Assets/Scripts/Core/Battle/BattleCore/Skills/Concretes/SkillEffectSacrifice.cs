/*
 * Either kills the skill's own user or heals, and if needed revives, an ally. Fire creates one
 * effect per target. The constructor chooses the SpawnEffectAction by whether the target is the
 * trigger itself.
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
    public class SkillEffectSacrifice : AbstractSkillEffect
    {
        public SkillEffectSacrifice(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
        }

        public SkillEffectSacrifice(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;

            // Targeting oneself sets hit points to 0 and plays the death motion before the
            // execution effect spawns.
            if (Trigger == Target)
                SpawnEffectAction = () =>
                {
                    Trigger.Character.HitPoint = 0;
                    Trigger.CharacterMotion.Died();

                    SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
                };
            else
                SpawnEffectAction = () =>
                {
                    // The alive state is read before healing, because after AddHitPoint it could
                    // no longer tell whether this heal should call OnRevive.
                    var isAlive = Target.Character.IsAlive.Value;

                    // The heal is EffectValue percent of maximum hit points, computed as a double
                    // and truncated: 999 at 50 gives 499.5, cast to 499.
                    var point = (int)(Target.Character.MaxHitPoint.Get() * SkillMaster.EffectValue / 100d);
                    Target.Character.AddHitPoint(point, out _);
                    SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.TriggerEffectId, Trigger, Target, this);

                    if (!isAlive)
                        Target.OnRevive();

                    SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.TriggerEffectId, Trigger, Target, this);
                };
        }

        public sealed override UnityAction SpawnEffectAction { get; set; }

        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }

        public sealed override UnityAction TurnChangeAction { get; set; }

        public override bool IsDeadRoutine => false;

        public override bool DrawExecution()
        {
            // The effect always executes without a roll.
            return true;
        }

        public override IEnumerator DeadRoutine()
        {
            yield break;
        }

        public override bool CanTarget(AbstractCharacterController target)
        {
            // Any character on the trigger's side qualifies for ally-type skills, alive or dead,
            // the trigger included; other target types never qualify.
            return SkillMaster.TargetType == BattleConstBase.TargetType.Ally && TriggerPlayerType == target.PlayerType;
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            if (SkillMaster.IsAllTarget) return null;

            // Picks from the trigger's own side those with the highest base hit points plus attack
            // plus defense, then one of them with equal weight. Returns null for all-target skills
            // or when there are no candidates.
            var targets = Trigger.Character.PlayerType == BattleConstBase.PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies;

            targets = targets.Where(CanTarget).ToArray();
            return !targets.Any() ? null : targets.MaxByAll(x => x.Character.BaseMaxHitPoint.Get() + x.Character.BaseAttackPower.Get() + x.Character.BaseDefense.Get()).ToDictionary(x => x, y => 1).WeightedSample(x => x.Value).First().Key;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            return targets.Select(target => new SkillEffectSacrifice(SkillMaster, Trigger, target)).Cast<AbstractSkillEffect>().ToArray();
        }
    }
}
