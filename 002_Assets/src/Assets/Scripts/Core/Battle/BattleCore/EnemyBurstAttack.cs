/*
 * Starts an enemy burst attack once every living enemy has finished its normal attack and a living
 * player remains. LateUpdate polls CanExecute and calls Execute, which hands the first eligible
 * enemy's BurstAttack to PrepareExecute(false). CanExecute stays false while BurstAttackState
 * reports an execution. BurstAttackExecuteList records the deck positions that have burst
 * attacked, without duplicates, until ResetHistory empties it.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class EnemyBurstAttack
    {
        #region Field
        public int BurstAttackExecuteCount
        {
            get
            {
                // Equals the number of distinct deck positions recorded since the last
                // ResetHistory.
                return BurstAttackExecuteList.Count();
            }
        }

        protected readonly BattleManager BattleManager;
        public readonly List<DeckPosition> BurstAttackExecuteList = new List<DeckPosition>();
        #endregion

        public EnemyBurstAttack()
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        }

        public virtual bool CanExecute
        {
            get
            {
                return   !BattleManager.Turn.IsPlayer.Value
                      && !BattleManager.Turn.IsContinued
                      && BattleManager.Enemies.Where(x => x.Character.IsAlive.Value).All(x => x.IsAttackEnd)
                      && BattleManager.Enemies.Any(x => x.Character.IsAlive.Value && x.BurstAttack != null && x.BurstAttack.CanExecute)
                      && !BattleManager.BurstAttackState.IsExecuting.Value
                      && !BattleManager.Battle.IsJudgeEnd
                      && !BattleManager.Turn.IsChanging.Value
                      && BattleManager.Players.Any(x => x.Character.IsAlive.Value);
            }
        }

        public virtual bool CanTurnChange
        {
            // Reads CanExecute through BattleManager.EnemyBurstAttack. The turn may change only
            // while no enemy burst attack is waiting to start.
            get { return !BattleManager.EnemyBurstAttack.CanExecute; }
        }

        public virtual void Execute()
        {
            // Takes the first match in Enemies order. CanExecute has already made sure that one
            // exists.
            var burstAttacker = BattleManager.Enemies.First(x => x.Character.IsAlive.Value && x.BurstAttack != null && x.BurstAttack.CanExecute);
            burstAttacker.BurstAttack.PrepareExecute(false);
        }

        public void LateUpdate()
        {
            if (CanExecute)
            {
                Execute();
            }
        }

        public void AddBurstAttackExecuteList(DeckPosition deckPosition)
        {
            // A position already recorded is ignored, so the count never counts one enemy twice.
            if (BurstAttackExecuteList.Contains(deckPosition)) { return; }//Fail Safe

            BurstAttackExecuteList.Add(deckPosition);
        }

        public void ResetHistory()
        {
            if (BurstAttackExecuteList.Any())
            {
                BurstAttackExecuteList.Clear();
            }
        }

        /// <summary>
        /// Does nothing here. Subclasses may override it.
        /// </summary>
        public virtual void SetSendingState(bool isSending)
        {
        }
    }
}
