/*
 * Turns one battle skill whose DetailCategory packs several abnormal states into per-target
 * effects that add or clear those states on characters. The constructors decode the category into
 * _abnormalStates once. The three-argument form then turns each decoded state into a UnityAction
 * bound to a single target: it adds the state or a stat buff for one TargetType and removes the
 * state for the other, and which side adds depends on the state. CanTarget and GetOptimumTarget
 * read the same decoded list to decide which characters qualify and which one ranks first. Fire
 * then builds one three-argument instance per chosen target.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    /// <summary>
    /// An instance made with the two-argument constructor carries only the decoded states and is
    /// enough for CanTarget, GetOptimumTarget and Fire. SkillExecuteActions, SpawnEffectAction and
    /// CanDecrementEffectTurn are set only by the three-argument constructor.
    /// </summary>
    public class SkillEffectAbnormalState : AbstractSkillEffect
    {
        /// <summary>
        /// The states found in SkillMaster.DetailCategory, in Enum.GetValues order (ascending by
        /// value). The constructor's actions, CanTarget and GetOptimumTarget all walk this same
        /// array, so its order is also the order of the actions and of the sort keys.
        /// </summary>
        private readonly BattleConstBase.CharacterAbnormalState[] _abnormalStates;

        /// <summary>
        /// Decodes the states without binding a target. This constructor builds no actions and
        /// assigns no spawn delegate.
        /// </summary>
        public SkillEffectAbnormalState(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger)
            : base(skillMaster, trigger)
        {
            // DetailCategory is treated as a bit set and reaches the enum by way of long. For
            // example, a value holding the bits of 毒 and 麻痺 yields those two members. Any defined
            // member whose bits all lie inside the value would also be kept.
            var abnormalStates = (BattleConstBase.CharacterAbnormalState)(long)SkillMaster.DetailCategory;
            // The filter drops the zero member, because (x & 0) == 0 would otherwise match every
            // category. A category of zero therefore gives an empty array.
            _abnormalStates =
                Enum.GetValues(abnormalStates.GetType())
                    .Cast<BattleConstBase.CharacterAbnormalState>()
                    .Where(state => state != 0 && (abnormalStates & state) == state)
                    .ToArray();
        }

        /// <summary>
        /// Builds the executable effect for one target, with one action per decoded state, each
        /// bound through Target to that character.
        /// </summary>
        public SkillEffectAbnormalState(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target)
            : base(skillMaster, trigger, target)
        {
            // Set only here, so only per-target instances built through Fire carry it. The
            // two-argument constructor leaves it as the base sets it.
            CanDecrementEffectTurn = true;
            // A fresh list per instance. Each state with a case below adds exactly one action, in
            // _abnormalStates order, and a state with no case adds none.
            SkillExecuteActions = new List<UnityEngine.Events.UnityAction>();

            // Repeats the decoding from the other constructor, because this one does not chain to
            // it. Both must stay in step, or targeting and execution would disagree about the
            // state set.
            var abnormalStates = (BattleConstBase.CharacterAbnormalState)(long)SkillMaster.DetailCategory;
            _abnormalStates = Enum.GetValues(abnormalStates.GetType()).Cast<BattleConstBase.CharacterAbnormalState>().Where(state => state != 0 && (abnormalStates & state) == state).ToArray();
            for (var i = 0; i < _abnormalStates.Length; i++)
            {
                // A per-iteration copy of the loop counter. Every delegate below captures it;
                // capturing i itself would leave all delegates reading the final value of i, which
                // equals the array length, when they run later.
                var index = i;
                // A decoded state with no case here adds no action. 属性バリア is an example:
                // GetOptimumTarget ranks by it, but nothing here applies it.
                switch (_abnormalStates[index])
                {
                    // 毒 and 麻痺 share a branch. An Ally skill clears the state and any other
                    // TargetType applies it.
                    case BattleConstBase.CharacterAbnormalState.毒:
                    case BattleConstBase.CharacterAbnormalState.麻痺:
                        // Only TargetType.Ally takes the removal path. Every other TargetType
                        // value falls into the else branch.
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                // Clearing 麻痺 first resets the target's Attack count, result list
                                // and queue, and only then removes the state. Clearing 毒 skips
                                // this reset.
                                if (_abnormalStates[index] == BattleConstBase.CharacterAbnormalState.麻痺)
                                {
                                    Target.Attack.InitializeCount();
                                    Target.Attack.Result.Clear();
                                    Target.Attack.InitializeQueue();
                                }

                                // The two bools passed to RemoveAbnormalState are the same in
                                // every removal in this constructor.
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                // These two states get EffectTurn + 1, one more than every other
                                // AddAbnormalState call here. For example, EffectTurn 3 is passed
                                // as 4. The delegate reads the constructor parameter skillMaster,
                                // captured when it was created.
                                Target.Character.AddAbnormalState(_abnormalStates[index], TriggerPlayerType, skillMaster.EffectTurn + 1, skillMaster.EffectValue, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }

                        break;
                    // The three sealing-type states share one branch: an Ally skill removes the
                    // state, and otherwise it is added for EffectTurn.
                    case BattleConstBase.CharacterAbnormalState.バースト封印:
                    case BattleConstBase.CharacterAbnormalState.スキル封印:
                    case BattleConstBase.CharacterAbnormalState.沈黙:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                // This call passes the plain EffectTurn. With EffectTurn 2 it
                                // passes 2, where 毒 would pass 3.
                                Target.Character.AddAbnormalState(_abnormalStates[index], TriggerPlayerType, skillMaster.EffectTurn, skillMaster.EffectValue, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }

                        break;
                    // For the Down states, the applying side does not call AddAbnormalState. It
                    // calls the stat buff adder for the matching stat with EffectValue and
                    // EffectTurn, and removal still goes through RemoveAbnormalState.
                    case BattleConstBase.CharacterAbnormalState.攻撃Down:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                // The same AddAttackPowerBuff call is used for 攻撃Up. The two cases
                                // differ only in which TargetType branch reaches it.
                                Target.Character.AddAttackPowerBuff(TriggerPlayerType, skillMaster.EffectValue, skillMaster.EffectTurn, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.防御Down:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.AddDefenseBuff(TriggerPlayerType, skillMaster.EffectValue, skillMaster.EffectTurn, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.バーストダメージDown:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                // Pairs with the バーストダメージUp case, which calls AddBurstAttackBuff
                                // with the same arguments from the Ally branch.
                                Target.Character.AddBurstAttackBuff(TriggerPlayerType, skillMaster.EffectValue, skillMaster.EffectTurn, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.攻撃スキルDown:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                // Pairs with 攻撃スキルUp, which makes the same AddSkillAttackBuff call
                                // from the Ally branch.
                                Target.Character.AddSkillAttackBuff(TriggerPlayerType, skillMaster.EffectValue, skillMaster.EffectTurn, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }

                        break;
                    // The Up states mirror the Down ones. An Ally skill calls the buff adder, and
                    // the other TargetType removes the state from the target.
                    case BattleConstBase.CharacterAbnormalState.攻撃Up:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.AddAttackPowerBuff(TriggerPlayerType, skillMaster.EffectValue, skillMaster.EffectTurn, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.防御Up:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.AddDefenseBuff(TriggerPlayerType, skillMaster.EffectValue, skillMaster.EffectTurn, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.バーストダメージUp:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.AddBurstAttackBuff(TriggerPlayerType, skillMaster.EffectValue, skillMaster.EffectTurn, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.攻撃スキルUp:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.AddSkillAttackBuff(TriggerPlayerType, skillMaster.EffectValue, skillMaster.EffectTurn, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }

                        break;
                    // 毎ターン回復 is applied through AddAbnormalState for Ally with the plain
                    // EffectTurn, and is removed otherwise.
                    case BattleConstBase.CharacterAbnormalState.毎ターン回復:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.AddAbnormalState(_abnormalStates[index], TriggerPlayerType, skillMaster.EffectTurn, skillMaster.EffectValue, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }

                        break;
                    // This group of protective states is added on Ally skills and removed
                    // otherwise. It uses the same argument list as 毎ターン回復.
                    case BattleConstBase.CharacterAbnormalState.クリティカルUp:
                    case BattleConstBase.CharacterAbnormalState.絶対防御:
                    case BattleConstBase.CharacterAbnormalState.反射:
                    case BattleConstBase.CharacterAbnormalState.注目:
                    case BattleConstBase.CharacterAbnormalState.ステルス:
                    case BattleConstBase.CharacterAbnormalState.攻撃スキル吸収:
                    case BattleConstBase.CharacterAbnormalState.攻撃スキル反射:
                    case BattleConstBase.CharacterAbnormalState.バーストダメージ吸収:
                    case BattleConstBase.CharacterAbnormalState.バーストダメージ反射:
                    case BattleConstBase.CharacterAbnormalState.復活:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.AddAbnormalState(_abnormalStates[index], TriggerPlayerType, skillMaster.EffectTurn, skillMaster.EffectValue, skillMaster.ExecutionEffectId, skillMaster.TriggerEffectId);
                            });
                        }
                        else
                        {
                            SkillExecuteActions.Add(delegate
                            {
                                Target.Character.RemoveAbnormalState(_abnormalStates[index], true, false);
                            });
                        }

                        break;
                }
            }

            // Spawns the execution visual for ExecutionEffectId through the SkillSpawner
            // singleton. It passes the trigger, the bound target and this effect.
            SpawnEffectAction = delegate
            {
                SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
            };
        }

        /// <summary>
        /// Sealed, so subclasses cannot replace how the spawn delegate is stored.
        /// </summary>
        public sealed override UnityEngine.Events.UnityAction SpawnEffectAction { get; set; }

        /// <summary>
        /// Filled once by the three-argument constructor. Each entry acts on the target bound at
        /// construction.
        /// </summary>
        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }

        public sealed override UnityAction TurnChangeAction { get; set; }

        /// <summary>
        /// This effect has no death sequence, so it always reports false.
        /// </summary>
        public override bool IsDeadRoutine
        {
            get { return false; }
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public override bool DrawExecution()
        {
            return true;
        }

        /// <summary>
        /// Ends at once without yielding a frame, consistent with IsDeadRoutine being false.
        /// </summary>
        public override IEnumerator DeadRoutine()
        {
            yield break;
        }

        /// <summary>
        /// Decides whether target qualifies for any of the decoded states, judged by TargetType,
        /// side, liveness and the target's current states or attacks.
        /// </summary>
        public override bool CanTarget(AbstractCharacterController target)
        {
            // Starts false and is only ever set to true, so the result is an OR over all decoded
            // states. For example, with states {毒, スキル封印} and a non-Ally skill, a living opponent
            // with no Skill still qualifies through 毒.
            var optimumTarget = false;
            for (var index = 0; index < _abnormalStates.Length; index++)
            {
                switch (_abnormalStates[index])
                {
                    case BattleConstBase.CharacterAbnormalState.毒:
                    case BattleConstBase.CharacterAbnormalState.麻痺:
                    case BattleConstBase.CharacterAbnormalState.攻撃Down:
                    case BattleConstBase.CharacterAbnormalState.防御Down:
                        // For a harmful state on an Ally skill, the target must be on the
                        // trigger's side, alive, and already carry the state, because execution
                        // only removes it there. The non-Ally path accepts any living opponent.
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value)
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.バーストダメージDown:
                    case BattleConstBase.CharacterAbnormalState.バースト封印:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            // Burst-related states need the opponent to have a BurstAttack. A
                            // target without one does not qualify through these states.
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.BurstAttack != null)
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.スキル封印:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            // スキル封印 on an opponent needs a non-null Skill to seal.
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Skill != null)
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.攻撃スキルDown:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            // Skill existence alone is not enough here. The next check also
                            // requires the Skill's category to be 属性攻撃 or 強力攻撃.
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Skill != null)
                            {
                                if (target.Skill.SkillMaster.Category == BattleConstBase.SkillCategory.属性攻撃 || target.Skill.SkillMaster.Category == BattleConstBase.SkillCategory.強力攻撃)
                                {
                                    optimumTarget = true;
                                }
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.沈黙:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value)
                            {
                                // 沈黙 covers both attack kinds, so an opponent qualifies if it has
                                // either a Skill or a BurstAttack.
                                if (target.Skill != null || target.BurstAttack != null)
                                {
                                    optimumTarget = true;
                                }
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.攻撃Up:
                    case BattleConstBase.CharacterAbnormalState.防御Up:
                    case BattleConstBase.CharacterAbnormalState.クリティカルUp:
                    case BattleConstBase.CharacterAbnormalState.絶対防御:
                    case BattleConstBase.CharacterAbnormalState.毎ターン回復:
                    case BattleConstBase.CharacterAbnormalState.反射:
                    case BattleConstBase.CharacterAbnormalState.復活:
                        // For these helpful states an Ally skill accepts any living member of the
                        // trigger's side. A non-Ally skill only accepts opponents that already
                        // carry the state, since execution removes it from them.
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value)
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.注目:
                    case BattleConstBase.CharacterAbnormalState.ステルス:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value)
                            {
                                // 注目 and ステルス exclude each other. An ally already under one does
                                // not qualify for the other; the matching non-Ally branch requires
                                // the opponent to already have the state.
                                if (_abnormalStates[index] == BattleConstBase.CharacterAbnormalState.注目 && !target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.ステルス))
                                {
                                    optimumTarget = true;
                                }
                                else if (_abnormalStates[index] == BattleConstBase.CharacterAbnormalState.ステルス && !target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.注目))
                                {
                                    optimumTarget = true;
                                }
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.バーストダメージUp:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            // バーストダメージUp on an ally requires a BurstAttack to strengthen.
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.BurstAttack != null)
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.攻撃スキルUp:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            // 攻撃スキルUp on an ally requires a Skill whose category is 属性攻撃 or 強力攻撃,
                            // matching the 攻撃スキルDown rule on opponents.
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.Skill != null)
                            {
                                if (target.Skill.SkillMaster.Category == BattleConstBase.SkillCategory.属性攻撃 || target.Skill.SkillMaster.Category == BattleConstBase.SkillCategory.強力攻撃)
                                {
                                    optimumTarget = true;
                                }
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.攻撃スキル吸収:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            // The absorb and reflect states for the same attack kind exclude each
                            // other. An ally already holding 攻撃スキル反射 is not offered 攻撃スキル吸収, and
                            // the reverse holds in the next case.
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && !target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキル反射))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.攻撃スキル反射:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && !target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキル吸収))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.バーストダメージ吸収:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            // The same exclusion applies to the burst pair: バーストダメージ吸収 is refused
                            // when the ally already has バーストダメージ反射.
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && !target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.バーストダメージ反射))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                    case BattleConstBase.CharacterAbnormalState.バーストダメージ反射:
                        if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
                        {
                            if (TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && !target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.バーストダメージ吸収))
                            {
                                optimumTarget = true;
                            }
                        }
                        else
                        {
                            if (TriggerPlayerType != target.PlayerType && target.Character.IsAlive.Value && target.Character.HasAbnormalState(_abnormalStates[index]))
                            {
                                optimumTarget = true;
                            }
                        }

                        break;
                }
            }

            // A state with no case above, such as 属性バリア, never sets the flag. A skill made only of
            // such states matches nobody.
            return optimumTarget;
        }

        /// <summary>
        /// Picks one character for a single-target skill. It builds a candidate pool from CanTarget
        /// and then sorts it with one key per decoded state.
        /// </summary>
        public override AbstractCharacterController GetOptimumTarget()
        {
            // An all-target skill has no single best target, so null is returned before any pool
            // is built.
            if (SkillMaster.IsAllTarget)
            {
                return null;
            }

            AbstractCharacterController[] controllers;
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
            {
                // For Ally skills the pool is the trigger's own side: Enemies when the trigger's
                // character is not PlayerType.Player, otherwise Players.
                controllers = Trigger.Character.PlayerType != BattleConstBase.PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Enemies : SingletonMonoBehaviour<BattleManager>.Instance.Players;
                // Filtering through CanTarget means the sort below only sees characters that some
                // decoded state accepts. An empty pool returns null.
                controllers = controllers.Where(CanTarget).ToArray();
                if (!controllers.Any())
                {
                    return null;
                }
            }
            else
            {
                // For any other TargetType the pool is the opposite side of the trigger.
                controllers = Trigger.Character.PlayerType != BattleConstBase.PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies;
                controllers = controllers.Where(CanTarget).ToArray();
                if (!controllers.Any())
                {
                    return null;
                }
            }

            // Stays null until the first state with a case here. That first state gives the
            // primary key, and each later state adds a tiebreaker.
            IOrderedEnumerable<AbstractCharacterController> orderedController = null;

            // Keys are chained in _abnormalStates order, so the lowest-valued decoded state
            // decides first. Later states only split ties left by earlier keys.
            for (var index = 0; index < _abnormalStates.Length; index++)
            {
                switch (_abnormalStates[index])
                {
                    case BattleConstBase.CharacterAbnormalState.攻撃Up:
                    case BattleConstBase.CharacterAbnormalState.攻撃Down:
                    case BattleConstBase.CharacterAbnormalState.クリティカルUp:
                    case BattleConstBase.CharacterAbnormalState.バーストダメージUp:
                    case BattleConstBase.CharacterAbnormalState.バーストダメージDown:
                    case BattleConstBase.CharacterAbnormalState.バースト封印:
                    case BattleConstBase.CharacterAbnormalState.スキル封印:
                    case BattleConstBase.CharacterAbnormalState.攻撃スキルUp:
                    case BattleConstBase.CharacterAbnormalState.攻撃スキルDown:
                        // Attack-related and sealing states rank the highest BaseAttackPower
                        // first.
                        orderedController = orderedController == null
                            ? controllers.OrderByDescending(x => x.Character.BaseAttackPower.Get())
                            : orderedController.ThenByDescending(x => x.Character.BaseAttackPower.Get());
                        break;
                    case BattleConstBase.CharacterAbnormalState.毎ターン回復:
                        // Ranks by missing hit points, largest first. For example, max 1000 with
                        // 400 left (600 missing) beats max 800 with 700 left (100 missing).
                        orderedController = orderedController == null
                            ? controllers.OrderByDescending(x => (x.Character.BaseMaxHitPoint.Get() - x.Character.HitPoint))
                            : orderedController.ThenByDescending(x => (x.Character.BaseMaxHitPoint.Get() - x.Character.HitPoint));
                        break;
                    case BattleConstBase.CharacterAbnormalState.防御Up:
                    case BattleConstBase.CharacterAbnormalState.防御Down:
                        // Defence buffs and debuffs rank the highest BaseDefense first.
                        orderedController = orderedController == null
                            ? controllers.OrderByDescending(x => x.Character.BaseDefense.Get())
                            : orderedController.ThenByDescending(x => x.Character.BaseDefense.Get());
                        break;
                    case BattleConstBase.CharacterAbnormalState.反射:
                    case BattleConstBase.CharacterAbnormalState.攻撃スキル吸収:
                    case BattleConstBase.CharacterAbnormalState.攻撃スキル反射:
                    case BattleConstBase.CharacterAbnormalState.バーストダメージ吸収:
                    case BattleConstBase.CharacterAbnormalState.バーストダメージ反射:
                        // Reflect and absorb states use ascending order, so the lowest BaseDefense
                        // comes first.
                        orderedController = orderedController == null
                            ? controllers.OrderBy(x => x.Character.BaseDefense.Get())
                            : orderedController.ThenBy(x => x.Character.BaseDefense.Get());
                        break;
                    case BattleConstBase.CharacterAbnormalState.注目:
                        // 注目 prefers the candidate with the most current HitPoint.
                        orderedController = orderedController == null
                            ? controllers.OrderByDescending(x => x.Character.HitPoint)
                            : orderedController.ThenByDescending(x => x.Character.HitPoint);
                        break;
                    case BattleConstBase.CharacterAbnormalState.毒:
                    case BattleConstBase.CharacterAbnormalState.ステルス:
                        // 毒 and ステルス prefer the lowest current HitPoint.
                        orderedController = orderedController == null
                            ? controllers.OrderBy(x => x.Character.HitPoint)
                            : orderedController.ThenBy(x => x.Character.HitPoint);
                        break;
                    case BattleConstBase.CharacterAbnormalState.麻痺:
                    case BattleConstBase.CharacterAbnormalState.絶対防御:
                    case BattleConstBase.CharacterAbnormalState.復活:
                    case BattleConstBase.CharacterAbnormalState.沈黙:
                    case BattleConstBase.CharacterAbnormalState.属性バリア:
                        // Ranks by the sum of base max HP, attack and defence, largest first. For
                        // example, 1000 + 200 + 150 = 1350 outranks 900 + 300 + 100 = 1300.
                        orderedController = orderedController == null
                            ? controllers.OrderByDescending(x => x.Character.BaseMaxHitPoint.Get() + x.Character.BaseAttackPower.Get() + x.Character.BaseDefense.Get())
                            : orderedController.ThenByDescending(x => x.Character.BaseMaxHitPoint.Get() + x.Character.BaseAttackPower.Get() + x.Character.BaseDefense.Get());
                        break;
                }
            }

            // LINQ ordering is stable, so candidates still tied after every key keep their order
            // from the BattleManager array, and the earliest one is returned.
            return orderedController.First();
        }

        /// <summary>
        /// Turns the chosen targets into executable effects, one per target, each bound to its
        /// target through the three-argument constructor.
        /// </summary>
        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            // Each element gets its own instance, so its actions and spawn delegate act on that
            // target alone. An empty targets array yields an empty result.
            return targets.Select(target => new SkillEffectAbnormalState(SkillMaster, Trigger, target)).Cast<AbstractSkillEffect>().ToArray();
        }
    }
}
