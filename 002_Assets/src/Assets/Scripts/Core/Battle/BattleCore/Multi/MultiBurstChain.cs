/*
 * Synchronizes a burst chain across a Photon room in two host-coordinated rounds. First, Execute
 * sends a ready event. The host records each sender and, once every room player is listed,
 * broadcasts which deck positions attack. ReceiveExecute then starts the base chain on each
 * client. Second, the result animation sends each client's roll count. The host sums these once
 * all players have reported and broadcasts the total. ReceiveCalculate then applies that total and
 * the attack results everywhere. Host dictionaries are cleared on receipt so the next round starts
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.MultiQuest;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiBurstChain : BurstChain
    {
        public MultiBurstChain(GameObject parentObject) : base(parentObject)
        {
        }
        
        private bool IsHost
        {
            get { return MultiQuestPhotonManager.Instance.Room.IsHost; }
        }
        
        /// <summary>
        /// Keyed by user id. Only key presence is checked, so a repeated report from the same user
        /// just overwrites its entry.
        /// </summary>
        private readonly Dictionary<int, bool> _readyBurstChainDictionary = new Dictionary<int, bool>();
        /// <summary>
        /// Per-user roll counts; a later report from the same user replaces the earlier one.
        /// </summary>
        private readonly Dictionary<int, int?> _rollCountDictionary = new Dictionary<int, int?>();

        private bool IsSendingReadyBurstChain { get; set; }

        public override bool IsPreparingReady { get; protected set; }
        public override bool IsPreparingIncrementRollCount { get; protected set; }

        public override bool Execute()
        {
            // Blocks a second ready event until ReceiveExecute clears the flag.
            if (IsSendingReadyBurstChain)
            {
                return false;
            }

            SendReadyExecute();
            return true;
        }
        
        public override void OnBurstChainAttackResultAnimationEvent()
        {
            SendIncrementRollCount();
        }

        public override void SendReadyExecute()
        {
            IsSendingReadyBurstChain = true;
            
            MultiQuestPhotonManager.Instance.Events.SendReadyBurstChain();
        }

        public override void ReceiveReadyExecute(int readyUid)
        {
            // Only the host aggregates readiness; other clients drop these events.
            if (!IsHost)
            {
                return;
            }
            
            IsPreparingReady = true;
            
            if (_readyBurstChainDictionary.ContainsKey(readyUid))
            {
                _readyBurstChainDictionary[readyUid] = true;
            }
            else
            {
                _readyBurstChainDictionary.Add(readyUid, true);
            }
            
            ReceiveReadyExecute();
        }

        public override void ReceiveReadyExecute()
        {
            var userdIds = MultiQuestPhotonManager.Instance.Room.GetPlayerList().Select(x => x.Uid).ToArray();
            // Waits until every current room player has reported. With an empty player list, All
            // is true and the host sends at once.
            if (!userdIds.All(uid => _readyBurstChainDictionary.ContainsKey(uid)))
            {
                return;
            }
            
            IsPreparingReady = false;
            
            SendExecute();
        }
        
        public override bool SendExecute(bool isForced = false)
        {
            // The host decides the attacking characters, so every client runs the chain with the
            // same deck positions.
            var deckPositions = BattleManager.GetAttackCharacterController(x => BurstAttackState.IsBurstAttackExecuteCharacter(x.Character.DeckPosition)).Select(x => x.Character.DeckPosition).ToArray();
            MultiQuestPhotonManager.Instance.Events.SendExecuteBurstChain(deckPositions);
            return true;
        }
        
        public override void ReceiveExecute(AbstractCharacterController[] targetCharacter)
        {
            if (IsHost)
            {
                _readyBurstChainDictionary.Clear();
            }

            IsSendingReadyBurstChain = false;
            
            // The local execute list is rebuilt from the received characters, replacing any
            // earlier history.
            BattleManager.BurstAttackState.ResetHistory();
            for (var i = 0; i < targetCharacter.Length; i++)
            {
                BattleManager.BurstAttackState.AddBurstAttackExecuteList(targetCharacter[i].Character.DeckPosition);
            }
            
            base.Execute();
        }

        public override void SendIncrementRollCount()
        {
            MultiQuestPhotonManager.Instance.Events.SendIncrementBurstChainRollCount(BurstChainState.RollCount);
        }
        
         public override void ReceiveIncrementRollCount(int readyUid, int rollCount)
        {
            if (!IsHost)
            {
                return;
            }
            
            IsPreparingIncrementRollCount = true;
            
            if (_rollCountDictionary.ContainsKey(readyUid))
            {
                _rollCountDictionary[readyUid] = rollCount;
            }
            else
            {
                _rollCountDictionary.Add(readyUid, rollCount);
            }
            
            ReceiveIncrementRollCount();
        }

        public override void ReceiveIncrementRollCount()
        {
            var userId = MultiQuestPhotonManager.Instance.Room.GetPlayerList().Select(x => x.Uid).ToArray();
            // Calculation is delayed until every room player has reported a roll count.
            if (!userId.All(uid => _rollCountDictionary.ContainsKey(uid)))
            {
                return;
            }
            
            IsPreparingIncrementRollCount = false;
            
            SendCalculate();
        }
        
        public override void SendCalculate()
        {
            // Missing counts count as zero. For example, reports of 3, 5 and null give 8.
            var summedRollCount = _rollCountDictionary.Values.Select(x => x == null ? 0 : x.Value).Sum();
            // Only living targets' deck positions are sent for the calculation.
            var deckPositions = BattleManager.GetTargetCharacterController(x => x.Character.IsAlive.Value).Select(x => x.Character.DeckPosition).ToArray();
            MultiQuestPhotonManager.Instance.Events.SendCalculateBurstChain(summedRollCount, deckPositions);
        }

        public override void ReceiveCalculate(int rollCount, AttackResultDto[] attackResults)
        {
            if (IsHost)
            {
                _rollCountDictionary.Clear();
            }
            
            // Characters are looked up from the execute list that ReceiveExecute filled.
            var attackedCharacters = BattleManager.GetAttackCharacterController(x => BurstAttackState.BurstAttackExecuteList.Contains(x.Character.DeckPosition)).ToArray();
            foreach (var attackedCharacter in attackedCharacters)
            {
                attackedCharacter.OnBurstChainEnd(BurstChainState);
            }
            
            BurstChainResults = attackResults;
            // Replaces the local count with the room-wide sum, so every client shows the same
            // value.
            BurstChainState.SetRollCount(rollCount);
            
            // The damage total is negated. For example, effect points 100 and 250 pass -350.
            BattleManager.BurstChainCountDown.OnCountDownAnimationEnd(rollCount, -attackResults.Sum(x => x.EffectPoint));
        }
    }
}
