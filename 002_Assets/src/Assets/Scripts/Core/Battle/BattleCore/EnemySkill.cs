/*
 * Decides which enemies use a skill when the turn changes, then runs those skills one after
 * another. TryDrawExecuteSkill rolls for each eligible enemy and marks the winners true in
 * Executors by deck position. If any enemy wins, ExecuteTurnChangeRoutine waits 0.7 seconds and
 * runs ExecuteSkill. ExecuteSkill waits each frame while any enemy skill is running, and otherwise
 * launches the next winner through Execute. It ends once no winner is left. A position stays
 * pending until Exit is called for it, and Execute calls Exit itself only when no target can be
 * found.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class EnemySkill
    {
        #region field
        protected readonly BattleManager BattleManager;
        /// <summary>
        /// True means the enemy at that position won the draw and its skill has not yet exited.
        /// </summary>
        protected readonly Dictionary<DeckPosition, bool> Executors = new Dictionary<DeckPosition, bool>();
        #endregion

        //Setup
        public EnemySkill()
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        }

        public bool IsExecuting
        {
            get
            {
                return BattleManager.Enemies.Any(x => x.Skill != null && x.Skill.IsExecuting.Value);
            }
        }

        /// <summary>
        /// Chance in percent, compared against a roll from 1 to 100.
        /// </summary>
        private const int WonRate = 50;

        public virtual bool CanExecute
        {
            get
            {
                // Also gates EnemyAttack.CanExecute, so normal attacks wait while any skill winner
                // is pending.
                return !BattleManager.Turn.IsPlayer.Value 
                    && Executors.Any(x => x.Value);
            }
        }

        public void Initialize()
        {
            Executors.Clear();
        }

        public virtual IEnumerator ExecuteTurnChangeRoutine()
        {
            if (TryDrawExecuteSkill())
            {
                yield return BattleYielders.WaitForSeconds(0.7f);
                yield return BattleManager.StartCoroutine(ExecuteSkill());
            }
        }

        private void Execute()
        {
            var deckPositions = Executors.Where(x => x.Value).Select(x => x.Key).ToArray();
            if (!deckPositions.Any()) { return; } //Fail Safe

            // Uses the first pending position the dictionary yields. Only one skill is launched
            // per call.
            var trigger = BattleManager.Enemies.First(x => x.Character.DeckPosition == deckPositions.First());
            // Skills whose target type is not Enemy pick from the players, and Enemy-type skills
            // pick from the enemies.
            var opponents = trigger.Character.Skill.TargetType != BattleConst.TargetType.Enemy ? BattleManager.Players : BattleManager.Enemies;
            var targets = opponents.Where(x => trigger.Skill.CanTarget(trigger, x)).ToArray();

            if (!targets.Any())
            {
                Exit(trigger.Character.DeckPosition);
                return;
            }

            // For a single-target skill, the list shrinks to the one target from GetOptimumTarget.
            // A null result drops this enemy's skill.
            if (!trigger.Character.Skill.IsAllTarget)
            {
                var target = trigger.Skill.GetOptimumTarget();

                if (target == null)
                {
                    Exit(trigger.Character.DeckPosition);
                    return;
                }

                targets = new[] { target };
            }

            var isExecution = trigger.Skill.DrawExecution();
            trigger.Skill.ExecuteMotion(targets, isExecution);
        }

        public void Exit(DeckPosition deckPosition)
        {
            // The indexer adds the position if it is missing.
            Executors[deckPosition] = false;

            if (Executors.Any(x => x.Value))
            {
                return;
            }

            // Once no winner is pending the map is emptied, and CanExecute turns false.
            Executors.Clear();
        }

        protected virtual bool DrawExecuteSkill()
        {
            // Random.Range with int bounds excludes the maximum, so the roll is 1 to 100. Rolls of
            // 50 or less win, which is 50 of the 100 values.
            return Random.Range(1, 101) <= WonRate;
        }

        public virtual bool TryDrawExecuteSkill()
        {
            if (BattleManager.Turn.IsPlayer.Value)
            {
                return false;
            }

            // Every call starts from an empty map, so winners from an earlier draw never carry
            // over.
            Executors.Clear();

            // An enemy is eligible if its skill targets Ally, or if its skill can target at least
            // one member of Enemies.
            BattleManager.Enemies
                .Where(x => x.Skill != null && x.Character.IsAlive.Value && !x.Character.HasAbnormalState(BattleConst.CharacterAbnormalState.麻痺) && x.Skill.CanExecute && BattleManager.Enemies.Any(y => x.Skill != null && (x.Skill.SkillMaster.TargetType == BattleConst.TargetType.Ally || x.Skill.CanTarget(x, y))))
                .ForEach(x =>
                         {
                             if (DrawExecuteSkill())
                             {
                                 if (Executors.ContainsKey(x.Character.DeckPosition))
                                 {
                                     Executors[x.Character.DeckPosition] = true;
                                 }
                                 else
                                 {
                                     Executors.Add(x.Character.DeckPosition, true);
                                 }
                             }
                             else if (Executors.ContainsKey(x.Character.DeckPosition))
                             {
                                 Executors.Remove(x.Character.DeckPosition);
                             }
                         });

            // True only on an enemy turn with at least one winner.
            return CanExecute;
        }

        public IEnumerator ExecuteSkill()
        {
            while (true)
            {
                if (IsExecuting)
                {
                    // Waits while any enemy's skill is still running, so skills never overlap.
                    yield return null;
                }
                else if (CanExecute)
                {
                    // After one launch the loop yields a frame before checking again, which gives
                    // the skill time to mark itself as executing.
                    Execute();

                    yield return null;
                }
                else
                {
                    yield break;
                }
            }
        }
    }
}
