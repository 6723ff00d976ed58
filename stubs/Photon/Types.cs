// Stand-in for the PUN classic option and value types: RoomOptions, TypedLobby, RaiseEventOptions,
// DisconnectCause, PhotonStream and PhotonMessageInfo (the project's own LobbyType, IPunObservable,
// CloudRegionCode etc. live in 002_Assets/src).
using System;
using ExitGames.Client.Photon;

/// <summary>Options of a room made by CreateRoom or JoinOrCreateRoom.</summary>
public class RoomOptions
{
    public bool isVisible = true;
    public bool isOpen = true;
    public byte maxPlayers;
    public bool cleanupCacheOnLeave = true;
    public Hashtable customRoomProperties;
    /// <summary>The custom room properties that the lobby's room list shows.</summary>
    public string[] customRoomPropertiesForLobby = new string[0];
}

/// <summary>A lobby by name and type; rooms are listed in the lobby they were made in.</summary>
public class TypedLobby
{
    public string name;
    /// <summary>The project's own LobbyType value.</summary>
    public Enum type;

    public static readonly TypedLobby Default = new TypedLobby();

    public TypedLobby()
    {
        name = string.Empty;
    }

    public TypedLobby(string name, Enum type)
    {
        this.name = name;
        this.type = type;
    }

    internal string Key
    {
        get { return (name ?? string.Empty) + "/" + (type == null ? 0 : Convert.ToInt32(type)); }
    }
}

/// <summary>Options of a RaiseEvent.</summary>
public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

/// <summary>The cause passed to OnFailedToConnectToPhoton and OnConnectionFail; in process no
/// connection fails, so no cause arises.</summary>
public enum DisconnectCause
{
}

/// <summary>The stream of an observed view (named by the project's IPunObservable).</summary>
public class PhotonStream
{
}

/// <summary>Details of a received message (named by the project's IPunObservable).</summary>
public class PhotonMessageInfo
{
}
