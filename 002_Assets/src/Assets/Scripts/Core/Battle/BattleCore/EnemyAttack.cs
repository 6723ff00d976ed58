/*
 * Runs the enemies' normal attacks during an enemy turn and is polled from LateUpdate. CanExecute
 * checks the turn state and whether any enemy still has an attack pending. TryExecute then runs at
 * most once per turn count, sets IsExecuting, and records every eligible enemy in AttackResults by
 * deck position. It calls OnExecuteEnemyAttack for each of them, and each call ends by passing its
 * position to BattleManager.EnemyAttack.Exit. When every position in AttackResults is marked done,
 * Exit clears IsExecuting and empties the map.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class EnemyAttack
    {
        #region field
        protected readonly BattleManager BattleManager;
        /// <summary>
        /// Maps each turn count to true once TryExecute has started attacks in that turn. Entries
        /// are only ever added, so a later poll in the same turn is refused.
        /// </summary>
        private readonly Dictionary<int, bool> _turnResults = new Dictionary<int, bool>();
        /// <summary>
        /// Maps each attacking enemy's deck position to true once its attack is done. It is rebuilt
        /// by each TryExecute run that finds attackers.
        /// </summary>
        protected Dictionary<DeckPosition, bool> AttackResults;
      
        #endregion

        public EnemyAttack()
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        }

        public virtual bool CanExecute
        {
            get
            {
                // The "has not finished attacking" check and the "RestCount > 0" check are
                // separate Any clauses, so two different enemies can satisfy them. TryExecute
                // requires all of these on the same enemy, so it can still find nobody to attack.
                return !BattleManager.Turn.IsChanging.Value
                    && !BattleManager.Turn.IsPlayer.Value
                    && BattleManager.Enemies.Where(x => x.Character.IsAlive.Value && !x.Character.HasAbnormalState(BattleConst.CharacterAbnormalState.麻痺)).Any(x => !x.IsAttackEnd)
                    && !BattleManager.EnemySkill.CanExecute
                    && !IsExecuting
                    && !BattleManager.Battle.IsJudgeEnd
                    && BattleManager.Enemies.Where(x => x.Character.IsAlive.Value).Any(x => x.Attack.RestCount.Value > 0);
            }
        }

        public bool IsExecuting { get; protected set; }
        #region Execute
        public virtual bool TryExecute()
        {
            var turnCount = BattleManager.Turn.Count.Value;

            // Guards against starting a second volley in the same turn while CanExecute keeps
            // returning true.
            if (_turnResults.ContainsKey(turnCount) && _turnResults[turnCount])
            {
                return false;
            }

            IsExecuting = true;
            _turnResults[turnCount] = true;

            var enemies = BattleManager.Enemies.Where(x => x.Character.IsAlive.Value && x.Attack.RestCount.Value > 0 && !x.Character.HasAbnormalState(BattleConst.CharacterAbnormalState.麻痺) && !x.IsAttackEnd).ToArray();

            // IsExecuting is cleared here, because no Exit will come to clear it.
            if (!enemies.Any())
            {
                // Cleared here because no enemy will reach Exit when nobody attacks. The turn
                // still counts as handled.
                IsExecuting = false;
                return true;
            }

            // Every attacker starts as false. Exit flips them one by one, and ToDictionary
            // requires each deck position to be unique.
            AttackResults = enemies.ToDictionary(x => x.Character.DeckPosition, y => false);

            for (int i = 0; i < enemies.Length; i++)
            {
                OnExecuteEnemyAttack(enemies[i]);
            }

            return true;
        }
       
        public virtual void OnExecuteEnemyAttack(AbstractCharacterController enemy)
        {
            // With no living player, or when no target position can be set, the enemy is counted
            // as finished at once, so it cannot hold IsExecuting open.
            if (!BattleManager.Players.Any(x => x.Character.IsAlive.Value) ||
                !BattleManager.TrySetTargetDeckPosition())
            {
                BattleManager.EnemyAttack.Exit(enemy.Character.DeckPosition);
                return;
            }

            AbstractCharacterController player;

            if (!TryGetTargetPlayer(out player))
            {
                return;
            }


            // The count is read once before the loop. With RestCount 2 the loop runs twice, even
            // if Execute changes RestCount meanwhile.
            int restCount = enemy.Attack.RestCount.Value;

            for (int i = 0; i < restCount; i++)
            {
                // The chosen player's position is set again before each hit, so every hit of this
                // enemy goes to the same player.
                BattleManager.TrySetTargetDeckPosition(player.Character.DeckPosition);

                if (enemy.Attack.MotionQueue.Count > 0)
                {
                    enemy.Attack.Execute();
                }
            }

            BattleManager.EnemyAttack.Exit(enemy.Character.DeckPosition);
        }

        #endregion

        #region Method
        /// <summary>
        /// Narrows the players through TargetSelector, then takes a weighted sample from
        /// EnemyTargetingRate. Only rate entries whose deck position belongs to a candidate are
        /// sampled. At least one candidate position must appear in EnemyTargetingRate, or First
        /// throws.
        /// </summary>
        protected bool TryGetTargetPlayer(out AbstractCharacterController targetCharacterController)
        {
            var players = BattleManager.TargetSelector(BattleManager.Players, false).ToArray();

            if (!players.Any())
            {
                targetCharacterController = null;
                return false;
            }

            var targetDeckPositions = players.Select(x => x.Character.DeckPosition).ToArray();
            var target = BattleConst.EnemyTargetingRate.Where(x => targetDeckPositions.Contains(x.Key)).WeightedSample(x => x.Value).First();

            // The sampled key was drawn from the candidates' positions, so this First always finds
            // a player.
            targetCharacterController = players.First(x => x.Character.DeckPosition == target.Key);

            return true;
        }

        public void Exit(DeckPosition deckPosition)
        {
            // The indexer adds the position if TryExecute did not list it.
            AttackResults[deckPosition] = true;

            // IsExecuting stays set until every attacker in the volley has reported.
            if (!AttackResults.All(x => x.Value))
            {
                return;
            }

            IsExecuting = false;
            AttackResults.Clear();
        }


        public void LateUpdate()
        {
            if (CanExecute)
            {
                TryExecute();
            }
        }
        #endregion
    }
}
