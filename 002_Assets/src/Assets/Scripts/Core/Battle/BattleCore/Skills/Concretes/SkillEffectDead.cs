/*
 * Instant-kill skill effect. DrawExecution rolls against the skill's Percentage, and Fire either
 * builds a kill effect for every target or, on a failed draw, one failure effect for the first
 * target. The kill path zeroes the target's hit points, plays its death motion and spawns the
 * execution effect. The failure path shows a slice-in for the trigger's side and ends the skill
 * after one second. Ally target types are rejected by CanTarget and get no actions from the
 * constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    public class SkillEffectDead : AbstractSkillEffect
    {
        /// <summary>
        /// Success chance in percent, read from SkillMaster.Percentage by the two-argument
        /// constructor only.
        /// </summary>
        private readonly int _wonRate;
        public SkillEffectDead(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
            _wonRate = SkillMaster.Percentage;
        }

        public SkillEffectDead(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target, bool canExecute) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally) return;
            // canExecute is captured here, so the draw decided before Fire is acted on when the
            // effect spawns.
            SpawnEffectAction = delegate
            {
                if (canExecute)
                {
                    // HitPoint is set to 0 before Died is called, so the death motion starts on a
                    // character already at zero.
                    Target.Character.HitPoint = 0;
                    Target.CharacterMotion.Died(trigger, BattleConstBase.CharacterAttackType.通常攻撃, true);
                    SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
                }
                else
                {
                    SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(TriggerPlayerType, "失敗・・・", null, trigger.Character.CharacterId, trigger.Character.DeckPosition, false, true, true);
                    // After a one-second wait, the skill's OnSkillEnd is called with the target's
                    // deck position. The coroutine runs on the trigger's controller.
                    var routine = trigger.WaitCoroutine(BattleYielders.WaitForSeconds(1), () => trigger.Skill.OnSkillEnd(Target.Character.DeckPosition));
                    trigger.StartCoroutine(routine);
                }
            };
        }

        public sealed override UnityAction SpawnEffectAction { get; set; }
        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }
        public sealed override UnityAction TurnChangeAction { get; set; }
        public override bool IsDeadRoutine { get { return false; } }

        public override bool DrawExecution()
        {
            // Random.Range with int bounds excludes the upper bound, so it yields 1 to 100. With
            // _wonRate 30, rolls 1 to 30 succeed, giving a 30% chance; a rate of 0 never succeeds
            // and 100 always does.
            return UnityEngine.Random.Range(1, 101) <= _wonRate;
        }

        public override IEnumerator DeadRoutine()
        {
            yield break;
        }

        public override bool CanTarget(AbstractCharacterController target)
        {
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally) return false;
            return TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value;
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            if (SkillMaster.IsAllTarget) return null;
            var targets = Trigger.Character.PlayerType == BattleConstBase.PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Enemies : SingletonMonoBehaviour<BattleManager>.Instance.Players;
            targets = targets.Where(CanTarget).ToArray();
            if (!targets.Any()) return null;
            // Candidates are ranked by BaseMaxHitPoint plus BaseAttackPower plus BaseDefense: for
            // example, 1000+200+150 = 1350 outranks 900+300+100 = 1300. Each MaxByAll result then
            // gets weight 1 for the draw.
            var result = targets.MaxByAll(x => x.Character.BaseMaxHitPoint.Get() + x.Character.BaseAttackPower.Get() + x.Character.BaseDefense.Get())
                .ToDictionary(x => x, y => 1)
                .WeightedSample(x => x.Value)
                .First();
            return result.Key;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            var skillMasterDtos = new List<AbstractSkillEffect>();
            // On failure only targets.First() gets an effect, so the array must hold at least one
            // target or First throws.
            if (canExecute)
                skillMasterDtos.AddRange(targets.Select(target => new SkillEffectDead(SkillMaster, Trigger, target, true)).Cast<AbstractSkillEffect>());
            else
                skillMasterDtos.Add(new SkillEffectDead(SkillMaster, Trigger, targets.First(), false));
            return skillMasterDtos.ToArray();
        }
    }
}
