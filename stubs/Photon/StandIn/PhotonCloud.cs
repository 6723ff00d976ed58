// Host API of the Photon stand-in (no part of PUN): resets the in-process cloud, and lets a test
// put stand-in remote players (entries without a client behind them) into rooms so that a room can
// be found in a lobby, joined, left by others and send events to the local player.
using System.Linq;
using ExitGames.Client.Photon;

namespace Photon.StandIn
{
    public static class PhotonCloud
    {
        /// <summary>Disconnects, forgets every room and pending callback, and makes a new local player.</summary>
        public static void Reset()
        {
            PhotonNetwork.Reset();
        }

        /// <summary>A remote player creates a room (it is its master client) and stays in it.</summary>
        public static PhotonPlayer CreateRoom(string roomName, RoomOptions options, TypedLobby lobby, Hashtable playerProperties)
        {
            var room = new Room(roomName, options, lobby);
            PhotonNetwork.Rooms[roomName] = room;
            var host = new PhotonPlayer(false, -1, playerProperties);
            room.Add(host);
            PhotonNetwork.RoomListChanged();
            return host;
        }

        /// <summary>A remote player joins an existing room; the local player in it hears OnPhotonPlayerConnected.</summary>
        public static PhotonPlayer JoinRoom(string roomName, Hashtable playerProperties)
        {
            var room = PhotonNetwork.Rooms[roomName];
            var joined = new PhotonPlayer(false, -1, playerProperties);
            room.Add(joined);
            PhotonNetwork.RoomListChanged();
            if (PhotonNetwork.room == room)
            {
                PhotonNetwork.Enqueue(null, "OnPhotonPlayerConnected", new object[] { joined });
            }

            return joined;
        }

        /// <summary>A remote player leaves its room.</summary>
        public static void LeaveRoom(PhotonPlayer remote)
        {
            if (remote.room != null)
            {
                LeaveRoom(remote.room, remote);
            }
        }

        /// <summary>A remote player sends an event; the local player gets it if it is in that room.</summary>
        public static void RaiseEvent(PhotonPlayer sender, byte eventCode, object content)
        {
            if (sender.room != null)
            {
                PhotonNetwork.DeliverEvent(sender.room, eventCode, content, sender.ID);
            }
        }

        internal static void LeaveRoom(Room room, PhotonPlayer remote)
        {
            if (!room.players.Contains(remote))
            {
                return;
            }

            var hears = PhotonNetwork.room == room;
            var newMaster = Remove(room, remote);
            if (hears)
            {
                if (newMaster != null)
                {
                    PhotonNetwork.Enqueue(null, "OnMasterClientSwitched", new object[] { newMaster });
                }

                PhotonNetwork.Enqueue(null, "OnPhotonPlayerDisconnected", new object[] { remote });
            }
        }

        /// <summary>Takes a player out of the room; an empty room is closed and forgotten.</summary>
        internal static PhotonPlayer Remove(Room room, PhotonPlayer player)
        {
            var newMaster = room.Remove(player);
            if (!room.players.Any())
            {
                PhotonNetwork.Rooms.Remove(room.name);
            }

            PhotonNetwork.RoomListChanged();
            return newMaster;
        }
    }
}
