/*
 * Sends the requesting half of each trade exchange. Every method raises a Receive* code to all
 * other players in the room, and TradePhotonEventHandler on the receiving device handles it and
 * answers with the matching *Success code. SetTradeItem and CompleteTrade carry a DTO payload; the
 * others send none, and the receiver identifies the sender by its Photon ID. CompleteTrade,
 * EjectUser and Cancel set UITradeManager.IsManagedCancel to true before sending.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Trade;
using Assets.Scripts.Core.Utility;

namespace Assets.Scripts.Components.TradeSceneName.PhotonVersion
{
    public static class TradePhotonEvents
    {
        /// <summary>
        /// トレードアイテム変更リクエスト送信
        /// </summary>
        public static void SetTradeItem(TradeSelectItemDto tradeSelectItem)
        {
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };

            // トレードアイテム変更通知を送信する
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.ReceiveSetTradeItem, tradeSelectItem, true, raiseEventOptions);
            // The local UI is updated right after sending instead of waiting for the reply; the
            // acknowledgement handler OnSetTradeItemSuccess also calls OnSetTradeItem.
            SingletonMonoBehaviour<UITradeManager>.Instance.OnSetTradeItem();
        }

        /// <summary>
        /// トレード申請を送信する。
        /// </summary>
        public static void ApplyTrade()
        {
            // sendTarget is the first player whose ID differs from the local one. It only confirms
            // that someone else is in the room, and when nobody is, no request is sent.
            var sendTarget = PhotonNetwork.playerList.FirstOrDefault(x => x.ID != PhotonNetwork.player.ID);
            if (sendTarget == null) return;

            // 相手に対し、トレード申請を送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // There is no payload: the receiver rebuilds the applicant from senderId and its
            // "RoomUserDto" player property.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.ReceiveApplyTrade, true, raiseEventOptions);
        }

        /// <summary>
        /// トレードアイテム変更リクエスト送信
        /// </summary>
        public static void ChangeTradeItem()
        {
            // 相手に対し、アイテム変更通知を送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // Like ApplyTrade this sends no payload, but it raises the event without first looking
            // for another player.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.ReceiveChangeTradeItem, true, raiseEventOptions);
        }

        /// <summary>
        /// トレード完了リクエスト送信
        /// </summary>
        public static void CompleteTrade(TradeResultDto tradeResult)
        {
            // The flag is set on this device before the request is raised, so it is already true
            // when the acknowledgement arrives and OnCompleteTradeSuccess leaves the room.
            SingletonMonoBehaviour<UITradeManager>.Instance.IsManagedCancel = true;

            // トレード完了通知を送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // tradeResult is echoed back in CompleteTradeSuccess, so both devices call
            // OnCompleteTrade with the same TradeId.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.ReceiveCompleteTrade, tradeResult, true, raiseEventOptions);
        }

        /// <summary>
        /// ユーザー追放リクエスト送信
        /// </summary>
        public static void EjectUser()
        {
            // Set before the ReceiveEjectUser request goes out, as in CompleteTrade and Cancel.
            SingletonMonoBehaviour<UITradeManager>.Instance.IsManagedCancel = true;

            // 相手に対してユーザー追放を送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.ReceiveEjectUser, true, raiseEventOptions);
        }

        /// <summary>
        /// キャンセルリクエスト送信
        /// </summary>
        public static void Cancel()
        {
            SingletonMonoBehaviour<UITradeManager>.Instance.IsManagedCancel = true;

            // 相手に対し、トレードキャンセルを送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // The receiver leaves the room after acknowledging, and this side leaves and reloads
            // TradeScene in OnCancelSuccess.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.ReceiveCancel, true, raiseEventOptions);
        }
    }
}
