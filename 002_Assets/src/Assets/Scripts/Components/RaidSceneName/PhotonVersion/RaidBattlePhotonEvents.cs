/*
 * The sending side of the raid battle events, a component that must sit on the same object as a
 * RaidBattlePhotonRoom. While it is alive it subscribes the handler to PhotonNetwork.OnEventCall.
 * Each Send method builds the matching DTO and raises it with the enum code cast to a byte, which
 * the handler casts back. Stamps go to every player including the sender with the third RaiseEvent
 * argument false. Turn results, attack points and skill reports go only to the other players, with
 * true.
 */
using static Assets.Scripts.Core.BattleConst;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Battle.Core;
using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;
using UnityEngine;

namespace Assets.Scripts.Components.RaidSceneName.PhotonVersion
{
    /// <summary>
    /// フォトンイベントの送信処理
    /// </summary>
    [RequireComponent(typeof(RaidBattlePhotonRoom))]
    public class RaidBattlePhotonEvents : MonoBehaviour
    {
        /// <summary>
        /// One handler instance serves both the subscription in Start and the removal in OnDestroy,
        /// so the same delegate is added and removed.
        /// </summary>
        private readonly RaidBattlePhotonEventHandler _handler = new RaidBattlePhotonEventHandler();

        void Start()
        {
            // Events of the room reach the handler from here on.
            PhotonNetwork.OnEventCall += _handler.On;
        }

        /// <summary>
        /// Removing the subscription stops the static OnEventCall from calling into this component
        /// after it is destroyed.
        /// </summary>
        void OnDestroy()
        {
            PhotonNetwork.OnEventCall -= _handler.On;
        }

        /// <summary>
        /// スタンプメッセージ送信
        /// </summary>
        public void SendStampMessage(int userId, string playerName, StampCategoryType category, int stampId)
        {
            // Valid IDs run from 1 to StampCount inclusive; for example 0 or StampCount + 1 is
            // dropped without sending.
            if (stampId <= 0 || stampId > StampCount)
            {
                // スタンプIDの有効ではないので無視する。
                return;
            }
            var message = new RaidBattlePhotonEventDtos.StampMessage
            {
                UserId = userId,
                Name = playerName,
                Category = (int)category,
                Id = stampId
            };

            // Photonでルーム内の全プレイヤーと同期する
            const RaidBattlePhotonEventCode photonRaiseEventCode = RaidBattlePhotonEventCode.Stamp;
            // ReceiverGroup.All includes the sender, so the local player's own stamp comes back
            // through RaidBattlePhotonEventHandler and is shown by the same path as everyone
            // else's.
            var photonRaiseOption = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.All
            };
            PhotonUtil.RaiseEvent((byte)photonRaiseEventCode, message, false, photonRaiseOption);
        }

        /// <summary>
        /// プレイヤーのターン結果送信
        /// </summary>
        public void SendEnemyTurnResult(Dictionary<DeckPosition, int> palyerTurnResult,
            List<string> playerLogList, long raidTimeStamp)
        {
            var message = new RaidBattlePhotonEventDtos.TurnResult()
            {
                PalyerTurnResult = palyerTurnResult,
                PalyerLogList = playerLogList,
                TimeStamp = raidTimeStamp
            };

            // Photonでルーム内の他プレイヤーと同期する
            const RaidBattlePhotonEventCode photonRaiseEventCode = RaidBattlePhotonEventCode.EnemyTurnResult;
            var photonRaiseOption = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            PhotonUtil.RaiseEvent((byte)photonRaiseEventCode, message, true, photonRaiseOption);
        }

        /// <summary>
        /// プレイヤーの貢献度ポイント送信
        /// </summary>
        public void SendPlayerAttackPoint(int userId, int attackPoint)
        {
            // Zero or negative points are never sent, so receivers only see increases.
            if (attackPoint <= 0)
            {
                return;
            }

            var message = new RaidBattlePhotonEventDtos.AttackPoint()
            {
                UserId = userId,
                Point = attackPoint
            };

            // Photonでルーム内の他プレイヤーと同期する
            const RaidBattlePhotonEventCode photonRaiseEventCode = RaidBattlePhotonEventCode.AttackPoint;
            var photonRaiseOption = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            PhotonUtil.RaiseEvent((byte)photonRaiseEventCode, message, true, photonRaiseOption);
        }

        /// <summary>
        /// スキル実行報告
        /// </summary>
        public void SendExecuteSkill(BattleSkillMasterDto skillMaster, bool canExecute)
        {
            // The constructor copies the skill master's fields into the DTO; the receiver rebuilds
            // the master with ConvertToShared.
            var message = new RaidBattlePhotonEventDtos.SkillExecution(skillMaster,canExecute);

            // Photonでルーム内の他プレイヤーと同期する
            const RaidBattlePhotonEventCode photonRaiseEventCode = RaidBattlePhotonEventCode.ExecuteSkill;
            var photonRaiseOption = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            PhotonUtil.RaiseEvent((byte)photonRaiseEventCode, message, true, photonRaiseOption);
        }
    }
}
