/*
 * Turns a target's defence into attack: its attack rises by its current defence and its defence is
 * set to zero. This happens when the effect spawns and again on each turn change. Fire creates one
 * instance per target. It keeps an instance on the target's EffectedSkills only if the instance
 * can still execute after its first turn decrement. Targeting is limited to living allies of the
 * trigger, preferring the one with the highest base attack plus base defence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    public class SkillEffectDoubleEdgedSwordBuff : AbstractSkillEffect
    {


        public SkillEffectDoubleEdgedSwordBuff(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {

        }

        public SkillEffectDoubleEdgedSwordBuff(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;

            // Uses current values, not base ones. For example, an attack of 300 and a defence of
            // 120 become an attack of 420 and a defence of 0.
            SpawnEffectAction = () =>
            {
                var value = target.Character.AttackPower.Get() + target.Character.Defense.Get();
                target.Character.AttackPower.Set(value);
                target.Character.Defense.Set(0);
                SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
            };

            // This runs every turn change. It adds the target's defence to the target's attack and
            // then zeroes the target's defence.
            TurnChangeAction = () =>
            {
                var value = target.Character.AttackPower.Get() + target.Character.Defense.Get();
                target.Character.AttackPower.Set(value);
                target.Character.Defense.Set(0);
            };
        }

        public override sealed UnityEngine.Events.UnityAction SpawnEffectAction { get; set; }

        public override sealed List<UnityEngine.Events.UnityAction> SkillExecuteActions { get; protected set; }

        public override sealed UnityEngine.Events.UnityAction TurnChangeAction { get; set; }

        /// <summary>
        /// No death-time work is done, so DeadRoutine ends immediately.
        /// </summary>
        public override bool IsDeadRoutine => false;

        public override bool DrawExecution()
        {
            return true;
        }

        public override IEnumerator DeadRoutine()
        {
            yield break;
        }


        public override bool CanTarget(AbstractCharacterController target)
        {
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
            {
                return TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value;
            }
            else
            {
                return false;
            }
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            if (SkillMaster.IsAllTarget) return null;

            var targets = Trigger.Character.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies;
            targets = targets.Where(CanTarget).ToArray();
            // This ranks candidates by base attack plus base defence, while the effect itself
            // moves current defence. Candidates that share the highest sum each have a weight of
            // 1.
            return !targets.Any() ? null : targets.MaxByAll(x => x.Character.BaseAttackPower.Get() + x.Character.BaseDefense.Get()).ToDictionary(x => x, y => 1).WeightedSample(x => x.Value).First().Key;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            var skillEffects = targets.Select(target => new SkillEffectDoubleEdgedSwordBuff(SkillMaster, Trigger, target)).Cast<AbstractSkillEffect>().ToArray();

            for (var i = 0; i < targets.Length; i++)
            {
                var index = i;
                // Each target is matched back to its instance by deck position.
                var skillEffect = skillEffects.First(x => x.Target.Character.DeckPosition == targets[index].Character.DeckPosition);
                skillEffect.DecrementEffectTurn();
                // An instance that cannot execute after this decrement is still returned, but it
                // is not registered on its target.
                if (skillEffect.CanExecuteEffect)
                {
                    targets[index].Character.EffectedSkills.Add(skillEffect);
                }
            }

            return skillEffects;
        }

    }
}
