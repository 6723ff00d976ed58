/*
 * Keeps a GvGFirstRoundPhotonEventHandler subscribed to PhotonNetwork.OnEventCall from Start until
 * OnDestroy. Its Send methods wrap game values in the first-round DTOs and raise them with
 * PhotonUtil.RaiseEvent. Stamps go to every player, including the sender. Turn results, attack
 * points and skill executions go only to the other players.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets.Scripts.Components.GvGScene.PhotonVersion.FirstRound
{
    /// <summary>
    /// Unity adds a GvGFirstRoundPhotonRoom to the same object whenever this component is added.
    /// </summary>
    [RequireComponent(typeof(GvGFirstRoundPhotonRoom))]
    public class GvGFirstRoundPhotonEvents : MonoBehaviour
    {
        /// <summary>
        /// Kept in a readonly field so that OnDestroy removes the same target and method that Start
        /// added. A different handler instance would leave this one subscribed.
        /// </summary>
        private readonly GvGFirstRoundPhotonEventHandler _handler = new GvGFirstRoundPhotonEventHandler();

        void Start()
        {
            // Events of the room reach the handler from here on.
            PhotonNetwork.OnEventCall += _handler.On;
        }

        void OnDestroy()
        {
            // OnEventCall is static, so without this removal the handler would go on receiving
            // room events after the object is destroyed.
            PhotonNetwork.OnEventCall -= _handler.On;
        }

        public void SendStampMessage(int userId, string playerName, BattleConst.StampCategoryType category, int stampId)
        {
            // Accepts ids from 1 to BattleConst.StampCount inclusive. Zero, negative ids and ids
            // above the count return without raising anything.
            if (stampId <= 0 || stampId > BattleConst.StampCount)
            {
                return;
            }

            var data = new GvGFirstRoundPhotonEventDtos.StampMessage
            {
                UserId = userId,
                Name = playerName,
                Category = (int)category,
                Id = stampId
            };

            // All includes the sender, so the local player sees its own stamp through the same
            // OnStamp path as everyone else.
            var options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonUtil.RaiseEvent((byte)GvGFirstRoundPhotonEventCode.Stamp, data, false, options);
        }

        public void SendEnemyTurnResult(System.Collections.Generic.Dictionary<DeckPosition, int> palyerTurnResult, System.Collections.Generic.List<string> playerLogList, long raidTimeStamp)
        {
            var data = new GvGFirstRoundPhotonEventDtos.TurnResult
            {
                PalyerTurnResult = palyerTurnResult,
                PalyerLogList = playerLogList,
                TimeStamp = raidTimeStamp
            };

            var options = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
            PhotonUtil.RaiseEvent((byte)GvGFirstRoundPhotonEventCode.EnemyTurnResult, data, true, options);
        }

        public void SendPlayerAttackPoint(int userId, int attackPoint)
        {
            // Points of zero or below are never raised, so receivers' rankings only change on
            // positive points.
            if (attackPoint <= 0)
            {
                return;
            }

            var data = new GvGFirstRoundPhotonEventDtos.AttackPoint
            {
                UserId = userId,
                Point = attackPoint
            };

            var options = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
            PhotonUtil.RaiseEvent((byte)GvGFirstRoundPhotonEventCode.AttackPoint, data, true, options);
        }

        public void SendExecuteSkill(Burst.Shared.Dto.Battle.Core.BattleSkillMasterDto skillMaster, bool canExecute)
        {
            var data = new GvGFirstRoundPhotonEventDtos.SkillExecution(
                skillMaster,
                canExecute);

            var options = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
            PhotonUtil.RaiseEvent((byte)GvGFirstRoundPhotonEventCode.ExecuteSkill, data, true, options);
        }
    }
}
