/*
 * Assigns the given roll count directly, so the room-wide sum from ReceiveCalculate overwrites
 * whatever the local chain had counted.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiBurstChainState : BurstChainState
    {
        public MultiBurstChainState(GameObject burstChainCountDown, int maxRollCount, int totalCount, int totalFullChainCount) : base(burstChainCountDown, maxRollCount, totalCount, totalFullChainCount)
        {
        }
        
        public override void SetRollCount(int rollCount)
        {
            RollCount = rollCount;
        }
    }
}
