/*
 * Changes burst cast turns of characters: an ally-targeting skill calls DecrementCastTurn on the
 * target with the skill's EffectValue, and any other target type resets the target's cast turn
 * through InitializeCastTurn. The two-argument constructor builds a bare instance used for target
 * selection, and Fire turns the chosen targets into one configured instance each. CanTarget
 * filters candidates by side, life and burst attack, and GetOptimumTarget applies the same filter
 * before drawing a single target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    public class SkillEffectBurstCastTurn : AbstractSkillEffect
    {
        public SkillEffectBurstCastTurn(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
        }

        /// <summary>
        /// Only instances built by this constructor carry actions. Both branches spawn the
        /// execution effect from Trigger onto Target and differ only in their single execute
        /// action.
        /// </summary>
        public SkillEffectBurstCastTurn(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
            {
                SpawnEffectAction = () => SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
                SkillExecuteActions = new List<UnityAction>()
                {
                    () =>
                    {
                        // EffectValue from the skill master is the amount handed to
                        // DecrementCastTurn, and the true flag is passed unchanged.
                        Target.BurstAttack.DecrementCastTurn(true, skillMaster.EffectValue);
                    }
                };
            }
            else
            {
                SpawnEffectAction = () => SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
                SkillExecuteActions = new List<UnityAction>()
                {
                    () =>
                    {
                        Target.BurstAttack.InitializeCastTurn();
                    }
                };
            }
        }

        public sealed override UnityAction SpawnEffectAction { get; set; }
        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }
        public sealed override UnityAction TurnChangeAction { get; set; }
        public override bool IsDeadRoutine { get { return false; } }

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
            // Ally mode needs a living target on the same side whose BurstAttack exists and
            // reports IsCastTurn. The opposing mode drops the IsCastTurn check but still requires
            // a BurstAttack, because the execute action dereferences it.
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                return TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.BurstAttack != null && target.BurstAttack.IsCastTurn;
            else
                return TriggerPlayerType != target.PlayerType && target.BurstAttack != null && target.Character.IsAlive.Value;
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            // All-target skills return null here instead of a single pick.
            if (SkillMaster.IsAllTarget) return null;
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
            {
                // The trigger's own side is scanned, so an enemy-side trigger searches the Enemies
                // list.
                var targets = Trigger.Character.PlayerType == BattleConstBase.PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies;
                targets = targets.Where(CanTarget).ToArray();
                if (!targets.Any()) return null;
                // Every candidate that MaxByAll returns for CastTurn gets the same weight of 1, so
                // WeightedSample treats them evenly, and First takes the first sampled entry.
                var result = targets.MaxByAll(x => x.BurstAttack.CastTurn.Value)
                    .ToDictionary(x => x, y => 1)
                    .WeightedSample(x => x.Value)
                    .First();
                return result.Key;
            }
            else
            {
                // The opposite side is scanned, and MinByAll on CastTurn replaces MaxByAll, with
                // the same equal-weight draw.
                var targets = Trigger.Character.PlayerType == BattleConstBase.PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Enemies : SingletonMonoBehaviour<BattleManager>.Instance.Players;
                targets = targets.Where(CanTarget).ToArray();
                if (!targets.Any()) return null;
                var result = targets.MinByAll(x => x.BurstAttack.CastTurn.Value)
                    .ToDictionary(x => x, y => 1)
                    .WeightedSample(x => x.Value)
                    .First();
                return result.Key;
            }
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            // Returns one configured instance per target, so an empty targets array yields an
            // empty result.
            return targets.Select(target => new SkillEffectBurstCastTurn(SkillMaster, Trigger, target)).Cast<AbstractSkillEffect>().ToArray();
        }
    }
}
