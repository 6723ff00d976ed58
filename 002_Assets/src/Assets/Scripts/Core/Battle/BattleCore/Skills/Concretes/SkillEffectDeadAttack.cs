/*
 * Runs a one-shot battle effect when the triggering character dies, chosen by the skill master's
 * DetailCategory. The effect deals damage, buffs allies, heals and revives allies, or inflicts a
 * status on opponents. Fire builds one targeted instance per target with the three-argument
 * constructor and registers each instance on its target's EffectedSkills. IsDeadRoutine being true
 * exposes DeadRoutine, a coroutine that applies the chosen effect, shows a slice-in banner for
 * Target, and then waits. CanTarget and GetOptimumTarget pick among living allies of the trigger,
 * preferring the lowest current HitPoint.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    public class SkillEffectDeadAttack : AbstractSkillEffect
    {

        /// <summary>
        /// DeadRoutine casts SkillMaster.DetailCategory to this enum. A value outside 1 to 6
        /// matches no case, so only the banner runs and the wait is zero seconds.
        /// </summary>
        private enum DetailCategory
        {
            大ダメージ = 1,
            攻撃Up = 2,
            防御Up = 3,
            回復 = 4,
            麻痺 = 5,
            毒 = 6,
        }

        public SkillEffectDeadAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {

        }

        /// <summary>
        /// Only this constructor enables turn decrementing and sets SpawnEffectAction; the
        /// two-argument one leaves both untouched.
        /// </summary>
        public SkillEffectDeadAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;

            // The execution effect is placed at the Position5 slot on the trigger's own side, not
            // at the target's position.
            var executeEffectPosition = TriggerPlayerType == PlayerType.Player ? BattleConst.PlayerSidePositions[DeckPosition.Position5] : BattleConst.EnemySidePositions[DeckPosition.Position5];

            SpawnEffectAction = () =>
            {
                SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect
                (
                    effectId: skillMaster.ExecutionEffectId,
                    trigger: Trigger,
                    target: Target,
                    position: executeEffectPosition,
                    skillEffect: this
                );
            };
        }

        public override sealed UnityEngine.Events.UnityAction SpawnEffectAction { get; set; }

        public override sealed List<UnityEngine.Events.UnityAction> SkillExecuteActions { get; protected set; }

        public override sealed UnityEngine.Events.UnityAction TurnChangeAction { get; set; }

        public override bool IsDeadRoutine => true;

        public override bool DrawExecution()
        {
            return true;
        }

        /// <summary>
        /// Applies one effect branch, records how long its animation needs in waitTime, then shows
        /// the banner and yields that wait. Each branch reads the side lists once, when the branch
        /// runs.
        /// </summary>
        public override IEnumerator DeadRoutine()
        {
            var waitTime = 0f;

            switch ((DetailCategory)SkillMaster.DetailCategory)
            {
                case DetailCategory.大ダメージ:
                    // Takes a snapshot of the living characters on the side opposite the trigger,
                    // so characters that die while the effect plays are still in the array.
                    var enemies = (Trigger.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Enemies : SingletonMonoBehaviour<BattleManager>.Instance.Players).Where(x => x.Character.IsAlive.Value).ToArray();
                    var enemy = enemies.FirstOrDefault();
                    // With no living opponents the coroutine ends here, skipping the banner and
                    // the wait as well as the damage.
                    if (enemy == null) yield break;

                    // The damage is not applied in this method; it is handed to the spawner as a
                    // callback and runs only when the spawner invokes it.
                    System.Action fireAction = () =>
                    {
                        for (var i = 0; i < enemies.Length; i++)
                        {
                            // The loop variable is copied because the damage callback below
                            // captures it; without the copy every callback would see the final
                            // value of i.
                            var index = i;

                            // The damage scales with each opponent's own maximum HP and is
                            // negated. For example, a maximum of 2000 with an EffectValue of 30
                            // gives an EffectPoint of -600.
                            var damageValue = enemies[index].Character.MaxHitPoint.Get() * (-SkillMaster.EffectValue) / 100;
                            AttackResultDto attackResult = new AttackResultDto(enemies[index].Character.DeckPosition, enemies[index].Character.PlayerType, attackCount: 1, hitCount: 1)
                            {
                                IsGuardShield = false,
                                IsOverKill = false,
                                IsCritical = false,
                                IsShieldBreak = false,
                                ElementAffinityType = BattleConstBase.ElementAffinityType.普通,
                                EffectPoint = damageValue,
                                EffectedStatus = BattleConstBase.StatusType.HitPoint,
                            };

                            // The motion system reports whether the hit was lethal; lethal hits
                            // play a death credited to Target, and others play a knock-back.
                            attackResult.AddDamageAction(
                                isDied =>
                                {
                                    if (isDied) enemies[index].CharacterMotion.Died(Target, BattleConstBase.CharacterAttackType.通常攻撃);
                                    else enemies[index].CharacterMotion.DamageBackward();
                                });

                            enemies[index].CharacterMotion.Damage(attackResult, BattleConstBase.CharacterAttackType.通常攻撃);
                        }
                    };

                    // The trigger effect is placed at Position5 on the opponents' side, found from
                    // the first opponent's PlayerType.
                    var position = enemies[0].PlayerType == PlayerType.Player ? BattleConst.PlayerSidePositions[DeckPosition.Position5] : BattleConst.EnemySidePositions[DeckPosition.Position5];
                    SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(SkillMaster.TriggerEffectId, position, fireAction);
                    waitTime = 3.5f;
                    break;
                case DetailCategory.攻撃Up:
                    {
                        var allies = (Trigger.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies).Where(x => x.Character.IsAlive.Value).ToArray();
                        for (var i = 0; i < allies.Length; i++)
                        {
                            // Unlike the status cases, the third argument is a fixed 2 rather than
                            // a value read from SkillMaster.
                            allies[i].Character.AddAttackPowerBuff(TriggerPlayerType, SkillMaster.EffectValue, 2, SkillMaster.ExecutionEffectId, SkillMaster.TriggerEffectId);
                            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(SkillMaster.TriggerEffectId, allies[i]);
                        }
                    }
                    waitTime = 3.5f;
                    break;
                case DetailCategory.防御Up:
                    {
                        var allies = (Trigger.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies).Where(x => x.Character.IsAlive.Value).ToArray();
                        for (var i = 0; i < allies.Length; i++)
                        {
                            allies[i].Character.AddDefenseBuff(TriggerPlayerType, SkillMaster.EffectValue, 2, SkillMaster.ExecutionEffectId, SkillMaster.TriggerEffectId);
                            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(SkillMaster.TriggerEffectId, allies[i]);
                        }
                    }
                    waitTime = 3.5f;
                    break;
                case DetailCategory.回復:
                    {
                        // This list is not filtered by IsAlive, so dead allies are healed and then
                        // revived below.
                        var allies = Trigger.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies;
                        for (var i = 0; i < allies.Length; i++)
                        {
                            // The heal is a percentage of maximum HP, with any fraction dropped.
                            // For example, 1234 × 10 / 100d = 123.4, which becomes 123.
                            var heal = (int)(allies[i].Character.MaxHitPoint.Get() * SkillMaster.EffectValue / 100d);

                            bool isDied;
                            allies[i].Character.AddHitPoint(heal, out isDied);

                            // The HP is added first, then any ally still marked dead is revived
                            // as a plain revive, not a continue.
                            if (allies[i].Character.IsAlive.Value == false)
                                allies[i].OnRevive(isContinued: false);

                            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(SkillMaster.TriggerEffectId, allies[i]);
                        }
                    }
                    waitTime = 1f;
                    break;
                case DetailCategory.麻痺:
                    {
                        var opponents = (Trigger.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Enemies : SingletonMonoBehaviour<BattleManager>.Instance.Players).Where(x => x.Character.IsAlive.Value).ToArray();
                        for (var i = 0; i < opponents.Length; i++)
                        {
                            // Paralysis is given one more turn than SkillMaster.EffectTurn, while
                            // poison below gets EffectTurn unchanged.
                            opponents[i].Character.AddAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺, TriggerPlayerType, SkillMaster.EffectTurn + 1, SkillMaster.EffectValue, SkillMaster.ExecutionEffectId, SkillMaster.TriggerEffectId);
                            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(SkillMaster.TriggerEffectId, opponents[i]);
                        }
                    }
                    waitTime = 3.5f;
                    break;
                case DetailCategory.毒:
                    {
                        var opponents = (Trigger.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Enemies : SingletonMonoBehaviour<BattleManager>.Instance.Players).Where(x => x.Character.IsAlive.Value).ToArray();
                        for (var i = 0; i < opponents.Length; i++)
                        {
                            opponents[i].Character.AddAbnormalState(BattleConstBase.CharacterAbnormalState.毒, TriggerPlayerType, SkillMaster.EffectTurn, SkillMaster.EffectValue, SkillMaster.ExecutionEffectId, SkillMaster.TriggerEffectId);
                            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(SkillMaster.TriggerEffectId, opponents[i]);
                        }
                    }
                    waitTime = 3.5f;
                    break;
            }

            // The banner always shows Target's character and the skill name, whichever branch ran.
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(Target.PlayerType, SkillMaster.Name, secondLineText: null, characterId: Target.Character.CharacterId, deckPosition: Target.Character.DeckPosition, positive: true, isMine: true);

            yield return BattleYielders.WaitForSeconds(waitTime);
        }


        /// <summary>
        /// Only skills with the Ally target type can target anything, and then only living
        /// characters on the trigger's side.
        /// </summary>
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
            // For all-target skills no single target is chosen, so this returns null.
            if (SkillMaster.IsAllTarget) return null;

            var targets = Trigger.Character.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies;
            targets = targets.Where(CanTarget).ToArray();
            // Among the characters with the lowest current HitPoint, every candidate gets a weight
            // of 1, so the sample favours none of them by weight.
            return !targets.Any() ? null : targets.MinByAll(x => x.Character.HitPoint).ToDictionary(x => x, y => 1).WeightedSample(x => x.Value).First().Key;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            // Each target gets its own instance, built from this instance's SkillMaster and
            // Trigger.
            var skillEffects = targets.Select(target => new SkillEffectDeadAttack(SkillMaster, Trigger, target)).Cast<AbstractSkillEffect>().ToArray();

            for (var i = 0; i < targets.Length; i++)
            {
                var index = i;
                // Each target is matched back to its instance by deck position.
                var skillEffect = skillEffects.First(x => x.Target.Character.DeckPosition == targets[index].Character.DeckPosition);
                skillEffect.DecrementEffectTurn();
                // Every instance is registered on its target after the decrement, whatever its
                // remaining turns.
                targets[index].Character.EffectedSkills.Add(skillEffect);
            }

            return skillEffects;
        }
    }
}
