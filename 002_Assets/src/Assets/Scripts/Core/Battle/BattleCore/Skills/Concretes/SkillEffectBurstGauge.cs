/*
 * Adds burst points to the shared burst gauge held by BattleManager's BurstAttackState when an
 * ally-type skill fires from a non-enemy side. The bare instance answers targeting queries. Fire
 * always returns exactly one configured instance aimed at the trigger itself, whatever targets are
 * passed in.
 */
using System.Collections;
using System.Collections.Generic;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    public class SkillEffectBurstGauge : AbstractSkillEffect
    {
        public SkillEffectBurstGauge(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
        }

        public SkillEffectBurstGauge(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;
            // For any target type other than Ally, the constructor returns early and leaves
            // SpawnEffectAction and SkillExecuteActions unset.
            if (SkillMaster.TargetType != BattleConstBase.TargetType.Ally) return;
            // The execution effect uses Trigger as both source and target, since the gauge lives
            // on BattleManager rather than on a character.
            SpawnEffectAction = () => SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Trigger, this);
            SkillExecuteActions = new List<UnityAction>() { () => SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.BurstGauge.AddBurstPoint(SkillMaster.EffectValue) };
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
            // Enemy-side triggers never qualify. Otherwise the result depends only on the target
            // type, never on the candidate passed in.
            if (TriggerPlayerType == BattleConstBase.PlayerType.Enemy) return false;
            return SkillMaster.TargetType == BattleConstBase.TargetType.Ally;
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            // No single target is chosen, and Fire ignores its targets argument anyway.
            return null;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            return new AbstractSkillEffect[] { new SkillEffectBurstGauge(SkillMaster, Trigger, Trigger) };
        }
    }
}
