// Stand-in for PUN classic's PhotonNetwork: the Photon cloud in process. Connect, lobby and room
// calls succeed (or fail as the cloud would) against an in-memory registry of rooms, and their
// callbacks reach every active MonoBehaviour that has a method of that name, on the frame loop a
// frame after the call. RaiseEvent delivers to OnEventCall for the receivers that its
// ReceiverGroup names among the room's players; only the local player is real.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>Receives the events raised to the local player.</summary>
    public static EventCallback OnEventCall;

    /// <summary>When true, ConnectUsingSettings and leaving a room join the last lobby by itself.</summary>
    public static bool autoJoinLobby = true;

    /// <summary>While false, callbacks and events wait (as they do during a scene load).</summary>
    public static bool isMessageQueueRunning = true;

    internal static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
    private static readonly Queue<Message> Messages = new Queue<Message>();
    private static NetworkingPeer peer = new NetworkingPeer();
    private static bool connecting;
    private static bool leaving;
    private static int session;
    private static System.Runtime.ExceptionServices.ExceptionDispatchInfo failure;

    public static bool connected { get; private set; }

    public static bool insideLobby { get; private set; }

    public static TypedLobby lobby { get; private set; } = TypedLobby.Default;

    public static PhotonPlayer player { get; private set; } = NewLocalPlayer();

    public static Room room { get; private set; }

    public static bool inRoom
    {
        get { return room != null && !leaving; }
    }

    /// <summary>The room's players (ordered by actor ID); outside a room, the local player alone.</summary>
    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new[] { player } : room.players.OrderBy(x => x.ID).ToArray(); }
    }

    public static NetworkingPeer networkingPeer
    {
        get { return peer; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected || connecting)
        {
            return false;
        }

        connecting = true;
        Enqueue(() =>
        {
            connecting = false;
            connected = true;
        }, "OnConnectedToPhoton");
        OnMasterServer();
        return true;
    }

    public static void Disconnect()
    {
        if (!connected && !connecting)
        {
            return;
        }

        // What was still on its way belongs to the closed connection.
        session++;
        var wasConnected = connected;
        connected = connecting = insideLobby = false;
        if (room != null)
        {
            LeaveLocal();
            Enqueue(null, "OnLeftRoom");
        }

        if (wasConnected)
        {
            Enqueue(null, "OnDisconnectedFromPhoton");
        }
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!connected || inRoom)
        {
            return false;
        }

        Enqueue(() =>
        {
            lobby = typedLobby ?? TypedLobby.Default;
            insideLobby = true;
        }, "OnJoinedLobby");
        Enqueue(null, "OnReceivedRoomListUpdate");
        return true;
    }

    /// <summary>The open and closed, visible rooms of the current lobby, with the properties listed for it.</summary>
    public static RoomInfo[] GetRoomList()
    {
        if (!insideLobby)
        {
            return new RoomInfo[0];
        }

        return Rooms.Values
            .Where(x => x.visible && x.lobby.Key == lobby.Key)
            .Select(RoomInfo.Listed)
            .ToArray();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || inRoom)
        {
            return false;
        }

        Enqueue(() =>
        {
            if (room != null)
            {
                return;
            }

            if (Rooms.ContainsKey(roomName))
            {
                Fail("OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist.");
                return;
            }

            EnterRoom(NewRoom(roomName, roomOptions, typedLobby));
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!connected || inRoom)
        {
            return false;
        }

        Enqueue(() =>
        {
            Room found;
            if (room != null)
            {
                // An earlier call of this frame entered a room already.
            }
            else if (!Rooms.TryGetValue(roomName, out found))
            {
                Fail("OnPhotonJoinRoomFailed", (short)32758, "Game does not exist");
            }
            else if (!found.open)
            {
                Fail("OnPhotonJoinRoomFailed", (short)32764, "Game closed");
            }
            else if (found.IsFull)
            {
                Fail("OnPhotonJoinRoomFailed", (short)32765, "Game full");
            }
            else
            {
                EnterRoom(found);
                Send("OnJoinedRoom");
            }
        });
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || inRoom)
        {
            return false;
        }

        Enqueue(() =>
        {
            Room found;
            if (room != null)
            {
                // An earlier call of this frame entered a room already.
            }
            else if (!Rooms.TryGetValue(roomName, out found))
            {
                EnterRoom(NewRoom(roomName, roomOptions, typedLobby));
                Send("OnCreatedRoom");
                Send("OnJoinedRoom");
            }
            else if (!found.open || found.IsFull)
            {
                Fail("OnPhotonJoinRoomFailed", (short)(found.open ? 32765 : 32764), found.open ? "Game full" : "Game closed");
            }
            else
            {
                EnterRoom(found);
                Send("OnJoinedRoom");
            }
        });
        return true;
    }

    /// <summary>Leaves the room; OnLeftRoom follows, then the master server's callbacks.</summary>
    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            return false;
        }

        leaving = true;
        Enqueue(() =>
        {
            LeaveLocal();
            Send("OnLeftRoom");
            OnMasterServer();
        });
        return true;
    }

    /// <summary>The master client removes another player from the room.</summary>
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!inRoom || !player.isMasterClient || kickPlayer == null || kickPlayer.isLocal)
        {
            return false;
        }

        var kickedFrom = room;
        Enqueue(() => Photon.StandIn.PhotonCloud.LeaveRoom(kickedFrom, kickPlayer));
        return true;
    }

    /// <summary>Sends an event to the room; the local player receives it through OnEventCall when
    /// its ReceiverGroup names it (All, or MasterClient while it is the master).</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (!inRoom)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room.");
            return false;
        }

        var receivers = options == null ? ReceiverGroup.Others : options.Receivers;
        if (receivers == ReceiverGroup.All || (receivers == ReceiverGroup.MasterClient && player.isMasterClient))
        {
            DeliverEvent(room, eventCode, eventContent, player.ID);
        }

        return true;
    }

    /// <summary>Queues an event for the local player, if it is still in that room when it arrives.</summary>
    internal static void DeliverEvent(Room from, byte eventCode, object content, int senderId)
    {
        Enqueue(() =>
        {
            if (room == from && OnEventCall != null)
            {
                OnEventCall(eventCode, content, senderId);
            }
        });
    }

    /// <summary>Queues a state change and then a callback; both run on the frame loop.</summary>
    internal static void Enqueue(System.Action change, string callback = null, object[] args = null)
    {
        Messages.Enqueue(new Message { Session = session, Change = change, Callback = callback, Args = args });
        PhotonHandler.Ensure();
    }

    /// <summary>Runs what is due this frame (not what is queued while running). A callback that
    /// throws stops no other: the first exception is thrown on at the end, to the frame loop.</summary>
    internal static void Dispatch()
    {
        failure = null;
        for (var count = Messages.Count; count > 0 && isMessageQueueRunning && Messages.Count > 0; count--)
        {
            var message = Messages.Dequeue();
            if (message.Session != session)
            {
                continue;
            }

            message.Change?.Invoke();
            if (message.Callback != null)
            {
                Send(message.Callback, message.Args);
            }
        }

        var first = failure;
        failure = null;
        first?.Throw();
    }

    private static void Fail(string callback, short code, string message)
    {
        Send(callback, new object[] { new object[] { code, message } });
    }

    /// <summary>Calls the method of that name on every active MonoBehaviour that has one.</summary>
    internal static void Send(string methodName, params object[] args)
    {
        args = args ?? new object[0];
        foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }

            var method = FindMethod(behaviour.GetType(), methodName);
            if (method == null)
            {
                continue;
            }

            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                if (failure == null)
                {
                    failure = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException);
                }
                else
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }

    private static System.Reflection.MethodInfo FindMethod(System.Type type, string methodName)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.DeclaredOnly;
        for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            var method = type.GetMethods(flags).FirstOrDefault(x => x.Name == methodName);
            if (method != null)
            {
                return method;
            }
        }

        return null;
    }

    /// <summary>Back on the master server: the last lobby is joined by itself, or OnConnectedToMaster.</summary>
    private static void OnMasterServer()
    {
        if (autoJoinLobby)
        {
            Enqueue(() =>
            {
                insideLobby = true;
            }, "OnJoinedLobby");
            Enqueue(null, "OnReceivedRoomListUpdate");
        }
        else
        {
            Enqueue(null, "OnConnectedToMaster");
        }
    }

    private static Room NewRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        var created = new Room(roomName, roomOptions, typedLobby ?? lobby);
        Rooms[roomName] = created;
        RoomListChanged();
        return created;
    }

    private static void EnterRoom(Room entered)
    {
        insideLobby = false;
        entered.Add(player);
        room = entered;
        RoomListChanged();
    }

    private static void LeaveLocal()
    {
        var left = room;
        room = null;
        leaving = false;
        Photon.StandIn.PhotonCloud.Remove(left, player);
        player.ID = -1;
    }

    /// <summary>A lobby member hears of every change of the room list.</summary>
    internal static void RoomListChanged()
    {
        if (insideLobby)
        {
            Enqueue(null, "OnReceivedRoomListUpdate");
        }
    }

    internal static void Reset()
    {
        Messages.Clear();
        session++;
        connecting = leaving = false;
        Rooms.Clear();
        connected = false;
        insideLobby = false;
        room = null;
        lobby = TypedLobby.Default;
        player = NewLocalPlayer();
        peer = new NetworkingPeer();
        autoJoinLobby = true;
        isMessageQueueRunning = true;
        OnEventCall = null;
    }

    private static PhotonPlayer NewLocalPlayer()
    {
        return new PhotonPlayer(true, -1, null);
    }

    private class Message
    {
        public int Session;
        public System.Action Change;
        public string Callback;
        public object[] Args;
    }
}

/// <summary>The peer behind PhotonNetwork; it only keeps the traffic statistics switch.</summary>
public class NetworkingPeer
{
    public bool TrafficStatsEnabled { get; set; }

    public TrafficStatsGameLevel TrafficStatsGameLevel { get; } = new TrafficStatsGameLevel();
}

/// <summary>PUN's hidden MonoBehaviour: it runs the queued callbacks each frame. It is made when a
/// call queues one and made again after the frame loop was reset.</summary>
public class PhotonHandler : MonoBehaviour
{
    private static PhotonHandler instance;

    internal static void Ensure()
    {
        if (instance == null)
        {
            var go = new GameObject("PhotonMono");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PhotonHandler>();
        }
    }

    /// <summary>Keeps the connection alive while the app is paused: nothing to keep in process.</summary>
    public static void StartFallbackSendAckThread()
    {
    }

    public static void StopFallbackSendAckThread()
    {
    }

    private void Update()
    {
        PhotonNetwork.Dispatch();
    }
}
