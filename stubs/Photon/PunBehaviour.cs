// Stand-in for PUN classic's Photon.MonoBehaviour and Photon.PunBehaviour: the base classes whose
// callback methods PhotonNetwork calls by name (only the callbacks the project overrides).
using ExitGames.Client.Photon;

namespace Photon
{
    /// <summary>
    /// Empty in this stub, unlike PUN classic's Photon.MonoBehaviour, which gives subclasses a
    /// photonView property for the PhotonView on their game object.
    /// </summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }

        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }

        public virtual void OnConnectionFail(DisconnectCause cause) { }

        public virtual void OnConnectedToMaster() { }

        public virtual void OnJoinedLobby() { }

        public virtual void OnReceivedRoomListUpdate() { }

        public virtual void OnCreatedRoom() { }

        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }

        public virtual void OnJoinedRoom() { }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }

        public virtual void OnLeftRoom() { }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }

        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }

        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }

        public virtual void OnPhotonMaxCccuReached() { }
    }
}
