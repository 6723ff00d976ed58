/*
 * Routes incoming PUN custom events of the trade flow to handlers that drive UITradeManager. On
 * casts the raw event byte to TradePhotonEventCode and switches on it, and unknown codes throw.
 * The codes come in pairs. A Receive* code, raised by a TradePhotonEvents method on the requesting
 * device, is handled here by updating UITradeManager and then raising the matching *Success code
 * to every other player as an acknowledgement. The requester's On then routes that code to its
 * *Success handler. Where the requester's identity is needed, it is rebuilt from senderId through
 * that player's "RoomUserDto" custom property, and the complete-trade and cancel exchanges end
 * with leaving the Photon room.
 */
using System.Linq;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Trade;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using PhotonWrapper;

namespace Assets.Scripts.Components.TradeSceneName.PhotonVersion
{
    class TradePhotonEventHandler
    {
        /// <summary>
        /// 受信したPUNのイベントを処理する
        /// </summary>
        /// <param name="eventCode"></param>
        /// <param name="content"></param>
        /// <param name="senderId"></param>
        public static void On(byte eventCode, object content, int senderId)
        {
            // Any byte that matches none of the cases below reaches default and throws, so every
            // code added to TradePhotonEventCode that can arrive here needs its own case.
            TradePhotonEventCode code = (TradePhotonEventCode)eventCode;
            switch (code)
            {
                case TradePhotonEventCode.SetTradeItemSuccess: // マスタークライアントトレードアイテム変更が完了した時のイベント
                    OnSetTradeItemSuccess(content);
                    break;

                case TradePhotonEventCode.ReceiveSetTradeItem: //他端末からのトレードアイテム変更通知処理がマスタークライアントへ届いた時のイベント
                    OnReceiveSetTradeItem(content);
                    break;

                // This arrives as the acknowledgement raised by OnReceiveApplyTrade on the other
                // device, so senderId here is the player who accepted the request, not the one who
                // applied.
                case TradePhotonEventCode.ApplyTradeSuccess: // マスタークライアントトレード申請が通った時のイベント
                    // 送信者ユーザー情報を取得
                    var senderApplyTradeSuccess = CreateRoomUser(senderId);
                    OnApplyTradeSuccess(senderApplyTradeSuccess);
                    break;

                case TradePhotonEventCode.ReceiveApplyTrade: // マスタークライアントへのトレード申請の通知処理がマスタークライアントへ届いた時のイベント
                    // 送信者ユーザー情報を取得
                    var senderReceiveApplyTrade = CreateRoomUser(senderId);
                    OnReceiveApplyTrade(senderReceiveApplyTrade);
                    break;

                case TradePhotonEventCode.ChangeTradeItemSuccess: // マスタークライアントトレードアイテムの変更が成功した時のイベント
                    OnChangeTradeItemSuccess();
                    break;

                case TradePhotonEventCode.ReceiveChangeTradeItem: // マスタークライアントに対するトレードアイテム変更通知の受信処理が終わった時のイベント
                    OnReceiveChangeTradeItem();
                    break;

                case TradePhotonEventCode.CompleteTradeSuccess: // マスタークライアントトレードが完了した時のイベント
                    OnCompleteTradeSuccess(content);
                    break;

                case TradePhotonEventCode.ReceiveCompleteTrade: // マスタークライアントへのトレード完了通知の受信処理が終わった時のイベント
                    OnReceiveCompleteTrade(content);
                    break;

                case TradePhotonEventCode.EjectUserSuccess: // マスタークライアントトレードユーザー追放が完了した時のイベント
                    // マスタークライアントではmasterClientが取れない為、ここで直接セットする
                    // 退出ユーザー情報を取得
                    var senderEjectUserSuccess = PhotonNetwork.playerList.FirstOrDefault(x => x.ID == senderId);
                    OnEjectUserSuccess(senderEjectUserSuccess);
                    break;

                case TradePhotonEventCode.ReceiveEjectUser: // マスタークライアントトレードユーザー追放通知の受信処理が終わった時のイベント
                    OnReceiveEjectUser();
                    break;

                case TradePhotonEventCode.CancelSuccess: // マスタークライアントトレードキャンセルが完了したときのイベント
                    OnCancelSuccess();
                    break;

                case TradePhotonEventCode.ReceiveCancel: // マスタークライアントへのトレードキャンセルの通知処理がマスタークライアントへ届いた時のイベント
                    // 送信者ユーザー情報を取得
                    var senderReceiveCancel = CreateRoomUser(senderId);
                    OnReceiveCancel(senderReceiveCancel);
                    break;

                default:
                    throw new System.InvalidOperationException("eventCode: " + code);
            }
        }

        /// <summary>
        /// トレードアイテム変更通知を受信した時の処理
        /// </summary>
        /// <param name="content"></param>
        private static void OnReceiveSetTradeItem(object content)
        {
            // There are two guards: a null payload, then a payload HandleEvent cannot turn into a
            // TradeSelectItemDto. Either way the event is dropped and no SetTradeItemSuccess
            // acknowledgement is sent back.
            if (content == null) return;
            var receiveContent = content.HandleEvent<TradeSelectItemDto>();
            if (receiveContent == null) return;

            // トレードアイテムの変更処理
            SingletonMonoBehaviour<UITradeManager>.Instance.OnReceiveSetTradeItem(receiveContent);

            // 送信者に対し、トレードアイテムの変更受信完了イベントを送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // The acknowledgement goes to every other player in the room; on the requester, On
            // routes it to OnSetTradeItemSuccess.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.SetTradeItemSuccess, true, raiseEventOptions);
        }

        /// <summary>
        /// トレードアイテム変更申請に成功した時の処理
        /// </summary>
        private static void OnSetTradeItemSuccess(object content)
        {
            // Returns quietly when the payload is null or does not parse as a TradeSelectItemDto;
            // otherwise the local UI is told the change went through.
            if (content == null) return;
            var receiveContent = content.HandleEvent<TradeSelectItemDto>();
            if (receiveContent == null) return;

            SingletonMonoBehaviour<UITradeManager>.Instance.OnSetTradeItem();
        }

        /// <summary>
        /// トレード申請を受信した時
        /// </summary>
        private static void OnReceiveApplyTrade(TradePhotonPlayerProperties sender)
        {
            // sender is what CreateRoomUser built from the applicant's "RoomUserDto" property;
            // when it is null the request is dropped and no ApplyTradeSuccess acknowledgement goes
            // out.
            if (sender == null) return;
            
            // マスタークライアントに処理を移す
            SingletonMonoBehaviour<UITradeManager>.Instance.OnReceiveApplyTrade(sender);

            // 送信者に対し、トレード申請の受信完了イベントを送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // The acknowledgement carries no sender data; the requester's On rebuilds this
            // player's properties from senderId before calling OnApplyTradeSuccess.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.ApplyTradeSuccess, true, raiseEventOptions);
        }

        /// <summary>
        /// トレード申し込みに成功した時の処理
        /// </summary>
        private static void OnApplyTradeSuccess(TradePhotonPlayerProperties sender)
        {
            if (sender == null) return;
            
            // Here sender describes the player who accepted, so UITradeManager receives the
            // partner's uid, nickname, leader, element and location.
            SingletonMonoBehaviour<UITradeManager>.Instance.OnApplyTrade(sender);
        }

        /// <summary>
        /// トレードアイテム変更通知を受信した時の処理
        /// </summary>
        private static void OnReceiveChangeTradeItem()
        {
            // トレードアイテムの変更処理
            SingletonMonoBehaviour<UITradeManager>.Instance.OnReceiveChangeSelectItem();

            // 対象ユーザーに対し、トレードアイテムの変更受信完了イベントを送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // Replies with ChangeTradeItemSuccess, which the requester's On passes to
            // OnChangeTradeItemSuccess; neither message in this exchange carries a payload.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.ChangeTradeItemSuccess, true, raiseEventOptions);
        }

        /// <summary>
        /// トレードアイテム変更申請に成功した時の処理
        /// </summary>
        private static void OnChangeTradeItemSuccess()
        {
            SingletonMonoBehaviour<UITradeManager>.Instance.OnChangeSelectItem();
        }

        /// <summary>
        /// トレード完了通知を受信した時の処理
        /// </summary>
        private static void OnReceiveCompleteTrade(object content)
        {
            // Both the payload and its TradeResultDto form must be present; otherwise nothing is
            // completed, acknowledged or left.
            if (content == null) return;
            var receiveContent = content.HandleEvent<TradeResultDto>();
            if (receiveContent == null) return;

            SingletonMonoBehaviour<UITradeManager>.Instance.OnCompleteTrade(receiveContent.TradeId);

            // 対象ユーザーに対し、トレード完了の受信完了イベントを送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // The same TradeResultDto is echoed back so the requester's OnCompleteTradeSuccess
            // gets the same TradeId. The event is raised before LeaveRoom because after leaving
            // there is no room to send it through.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.CompleteTradeSuccess, receiveContent, true, raiseEventOptions);
            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// トレード完了申請に成功した時の処理
        /// </summary>
        private static void OnCompleteTradeSuccess(object content)
        {
            // A missing payload is treated as a failed exchange: an error notice whose button
            // loads TopScene, then the room is left. This is the only handler here that reports a
            // null payload to the user.
            if (content == null)
            {
                NoticeManager.Instance.Error(
                    $"エラーが発生しました。{System.Environment.NewLine}TOPへ戻って再度お試しください。",
                    () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene"), "TOPへ");

                PhotonNetwork.LeaveRoom();
                return;
            }

            var receiveContent = content.HandleEvent<TradeResultDto>();
            // A payload that does not parse as TradeResultDto returns without leaving the room,
            // unlike the null case above.
            if (receiveContent == null) return;

            SingletonMonoBehaviour<UITradeManager>.Instance.OnCompleteTrade(receiveContent.TradeId);
            PhotonNetwork.LeaveRoom(); // Photonのネットワーク上のルームから退出する
        }
        
        /// <summary>
        /// ユーザー追放通知を受信した時の処理
        /// </summary>
        private static void OnReceiveEjectUser()
        {
            // ユーザー追放処理
            SingletonMonoBehaviour<UITradeManager>.Instance.OnReceiveEjectUser();

            // 対象ユーザーに対し、追放の受信完了イベントを送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            // Acknowledges to the requester, whose On looks up this player by senderId and passes
            // it to OnEjectUserSuccess.
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.EjectUserSuccess, true, raiseEventOptions);
        }

        /// <summary>
        /// ユーザー追放申請に成功した時の処理
        /// </summary>
        private static void OnEjectUserSuccess(PhotonPlayer sender)
        {
            // This runs on the device that called EjectUser, and sender is the acknowledging
            // player, whose connection is closed. PUN carries out CloseConnection only when it is
            // called by the master client.
            PhotonNetwork.CloseConnection(sender);
            SingletonMonoBehaviour<UITradeManager>.Instance.OnEjectUser();
        }

        /// <summary>
        /// キャンセル通知を受信した時の処理
        /// </summary>
        /// <param name="sender"></param>
        private static void OnReceiveCancel(TradePhotonPlayerProperties sender)
        {
            // Tells UITradeManager who cancelled, then acknowledges and leaves. The
            // acknowledgement is raised before LeaveRoom so it still has a room to go through.
            SingletonMonoBehaviour<UITradeManager>.Instance.OnCancelTrade(sender);

            // 対象ユーザーに対し、キャンセルの受信完了イベントを送信する
            var raiseEventOptions = new RaiseEventOptions
            {
                Receivers = ExitGames.Client.Photon.ReceiverGroup.Others
            };
            PhotonUtil.RaiseEvent((byte)TradePhotonEventCode.CancelSuccess, true, raiseEventOptions);
            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// キャンセル申請に成功した時の処理
        /// </summary>
        private static void OnCancelSuccess()
        {
            // The requester leaves as soon as the cancel is acknowledged and then reloads
            // TradeScene.
            PhotonNetwork.LeaveRoom();
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TradeScene");
        }

        /// <summary>
        /// トレードユーザー情報作成
        /// </summary>
        /// <param name="senderId"></param>
        /// <returns></returns>
        private static TradePhotonPlayerProperties CreateRoomUser(int senderId)
        {
            // Finds the player whose ID equals the event's senderId and deserializes that player's
            // "RoomUserDto" custom property into TradePhotonPlayerProperties.
            var photonPlayer = PhotonNetwork.playerList.FirstOrDefault(x => x.ID == senderId);
            var sender = photonPlayer.GetDeserializedProperty<TradePhotonPlayerProperties>("RoomUserDto");
            return sender;
        }
    }
}
