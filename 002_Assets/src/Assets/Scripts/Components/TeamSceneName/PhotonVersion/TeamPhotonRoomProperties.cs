/*
 * Carries the team-matching handshake between two players in a shared Photon room and defines the
 * player data they exchange. TeamPhotonEvents starts an exchange by raising a Receive* event to
 * the other clients. TeamPhotonEventHandler.On dispatches incoming codes: the receiving side tells
 * its UI manager and answers with the matching *Success code, and the starting side gets that
 * reply and finishes. Finishing can mean leaving the room, closing the sender's connection, or
 * both. The sender's details come from the "RoomUserDto" player property, deserialized into
 * TeamPhotonPlayerProperties.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Newtonsoft.Json;
using PhotonWrapper;

namespace Assets.Scripts.Components.TeamSceneName.PhotonVersion
{
    /// <summary>
    /// Serialized with Newtonsoft.Json under the short keys below, so renaming a key stops data
    /// written under the old key from being read back.
    /// </summary>
    [Serializable]
    public class TeamPhotonRoomProperties
    {
        [JsonProperty("host")]
        public TeamPhotonPlayerProperties Host { get; set; }
    }

    /// <summary>
    /// Per-player details read back through CreateRoomUser; each JsonProperty key is the name
    /// stored in the serialized form.
    /// </summary>
    [Serializable]
    public class TeamPhotonPlayerProperties
    {
        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("nick")]
        public string Nickname { get; set; }

        [JsonProperty("team")]
        public string TeamName { get; set; }

        [JsonProperty("lead")]
        public int LeaderId { get; set; }

        [JsonProperty("el")]
        public ElementType ElementType { get; set; }

        [JsonProperty("loca")]
        public GeoLocation Location { get; set; }
    }

    /// <summary>
    /// Dispatches incoming team events to the handlers below; every handler is static, so all state
    /// lives in the UI singletons and in Photon itself.
    /// </summary>
    internal class TeamPhotonEventHandler
    {
        /// <summary>
        /// The byte is cast to TeamPhotonEventCode without a range check, so an unlisted value
        /// lands in the default branch and throws.
        /// </summary>
        public static void On(byte eventCode, object content, int senderId)
        {
            var eventType = (TeamPhotonEventCode)eventCode;
            switch (eventType)
            {
                case TeamPhotonEventCode.ApplySuccess:
                    {
                        var sender = CreateRoomUser(senderId);
                        OnApplySuccess(sender);
                    }
                    break;
                case TeamPhotonEventCode.ReceiveApply:
                    {
                        var sender = CreateRoomUser(senderId);
                        OnReceiveApply(sender);
                    }
                    break;
                case TeamPhotonEventCode.EjectUserSuccess:
                    {
                        // Eject and leave handlers take the raw PhotonPlayer rather than its
                        // properties, because they pass it to CloseConnection.
                        var sender = PhotonNetwork.playerList.FirstOrDefault(x => x.ID == senderId);
                        OnEjectUserSuccess(sender);
                    }
                    break;
                case TeamPhotonEventCode.ReceiveEjectUser:
                    {
                        OnReceiveEjectUser();
                    }
                    break;
                case TeamPhotonEventCode.CancelSuccess:
                    {
                        OnCancelSuccess();
                    }
                    break;
                case TeamPhotonEventCode.ReceiveCancel:
                    {
                        var sender = CreateRoomUser(senderId);
                        OnReceiveCancel(sender);
                    }
                    break;
                case TeamPhotonEventCode.LeaveRecruiterSuccess:
                    {
                        var sender = PhotonNetwork.playerList.FirstOrDefault(x => x.ID == senderId);
                        OnLeaveRecruiterSuccess(sender);
                    }
                    break;
                case TeamPhotonEventCode.ReceiveLeaveRecruiter:
                    {
                        OnReceiveLeaveRecruiter();
                    }
                    break;
                default:
                    {
                        throw new InvalidOperationException("eventCode: " + eventType);
                    }
            }
        }

        /// <summary>
        /// Acknowledges an Apply by raising ApplySuccess to the others before leaving, because once
        /// this client has left the room the event can no longer reach them.
        /// </summary>
        private static void OnReceiveApply(TeamPhotonPlayerProperties sender)
        {
            SingletonMonoBehaviour<UITeamSearchManager>.Instance.OnReceiveApply(sender);
            byte eventCode = (byte)TeamPhotonEventCode.ApplySuccess;
            var sendReliable = true;
            var raiseEventOptions = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.ReceiverGroup.Others };
            PhotonUtil.RaiseEvent(eventCode, sendReliable, raiseEventOptions);
            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// Both ends leave the room once an apply completes: the receiver in OnReceiveApply and the
        /// applicant here.
        /// </summary>
        private static void OnApplySuccess(TeamPhotonPlayerProperties sender)
        {
            SingletonMonoBehaviour<UITeamRecruitManager>.Instance.OnApplySuccess(sender);
            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// Acknowledges an eject without leaving the room; the ejecting side closes this client's
        /// connection when ApplySuccess's counterpart, EjectUserSuccess, arrives.
        /// </summary>
        private static void OnReceiveEjectUser()
        {
            SingletonMonoBehaviour<UITeamSearchManager>.Instance.OnReceiveEjectUser();
            byte eventCode = (byte)TeamPhotonEventCode.EjectUserSuccess;
            var sendReliable = true;
            var raiseEventOptions = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.ReceiverGroup.Others };
            PhotonUtil.RaiseEvent(eventCode, sendReliable, raiseEventOptions);
        }

        /// <summary>
        /// Closes the acknowledging player's connection and only then updates the recruit UI.
        /// </summary>
        private static void OnEjectUserSuccess(PhotonPlayer sender)
        {
            PhotonNetwork.CloseConnection(sender);
            SingletonMonoBehaviour<UITeamRecruitManager>.Instance.OnEjectUserSuccess();
        }

        /// <summary>
        /// Acknowledges a cancel and stays in the room; the cancelling side leaves in
        /// OnCancelSuccess.
        /// </summary>
        private static void OnReceiveCancel(TeamPhotonPlayerProperties sender)
        {
            SingletonMonoBehaviour<UITeamRecruitManager>.Instance.OnReceiveCancel(sender);
            byte eventCode = (byte)TeamPhotonEventCode.CancelSuccess;
            var sendReliable = true;
            var raiseEventOptions = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.ReceiverGroup.Others };
            PhotonUtil.RaiseEvent(eventCode, sendReliable, raiseEventOptions);
        }

        private static void OnCancelSuccess()
        {
            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// Acknowledges the leave request; the requesting side then closes this client's connection
        /// and leaves the room.
        /// </summary>
        private static void OnReceiveLeaveRecruiter()
        {
            SingletonMonoBehaviour<UITeamSearchManager>.Instance.OnReceiveLeaveRecruiter();
            byte eventCode = (byte)TeamPhotonEventCode.LeaveRecruiterSuccess;
            var sendReliable = true;
            var raiseEventOptions = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.ReceiverGroup.Others };
            PhotonUtil.RaiseEvent(eventCode, sendReliable, raiseEventOptions);
        }

        private static void OnLeaveRecruiterSuccess(PhotonPlayer sender)
        {
            PhotonNetwork.CloseConnection(sender);
            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// Finds the sender by Photon player ID and reads its "RoomUserDto" custom property as
        /// TeamPhotonPlayerProperties.
        /// </summary>
        private static TeamPhotonPlayerProperties CreateRoomUser(int senderId)
        {
            var sender = PhotonNetwork.playerList.FirstOrDefault(x => x.ID == senderId);
            return sender.GetDeserializedProperty<TeamPhotonPlayerProperties>("RoomUserDto");
        }
    }

    /// <summary>
    /// Entry points that start a handshake; each raises its Receive* code reliably to
    /// ReceiverGroup.Others, and TeamPhotonEventHandler on the other client answers it.
    /// </summary>
    public static class TeamPhotonEvents
    {
        public static void Apply()
        {
            byte eventCode = (byte)TeamPhotonEventCode.ReceiveApply;
            var sendReliable = true;
            var raiseEventOptions = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.ReceiverGroup.Others };
            PhotonUtil.RaiseEvent(eventCode, sendReliable, raiseEventOptions);
        }

        public static void EjectUser()
        {
            byte eventCode = (byte)TeamPhotonEventCode.ReceiveEjectUser;
            var sendReliable = true;
            var raiseEventOptions = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.ReceiverGroup.Others };
            PhotonUtil.RaiseEvent(eventCode, sendReliable, raiseEventOptions);
        }

        public static void Cancel()
        {
            byte eventCode = (byte)TeamPhotonEventCode.ReceiveCancel;
            var sendReliable = true;
            var raiseEventOptions = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.ReceiverGroup.Others };
            PhotonUtil.RaiseEvent(eventCode, sendReliable, raiseEventOptions);
        }

        public static void LeaveRecruiter()
        {
            byte eventCode = (byte)TeamPhotonEventCode.ReceiveLeaveRecruiter;
            var sendReliable = true;
            var raiseEventOptions = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.ReceiverGroup.Others };
            PhotonUtil.RaiseEvent(eventCode, sendReliable, raiseEventOptions);
        }
    }
}
