// Stand-in for PUN classic's RoomInfo and Room: a room of the in-process registry, as listed in a
// lobby (RoomInfo, with only the custom properties named for the lobby) and as joined (Room).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

/// <summary>A room as the lobby's room list shows it.</summary>
public class RoomInfo
{
    protected bool openField;
    protected bool visibleField;
    protected int maxPlayersField;
    private int listedPlayerCount;

    internal RoomInfo(string name)
    {
        this.name = name;
        customProperties = new Hashtable();
    }

    public string name { get; private set; }

    public Hashtable customProperties { get; internal set; }

    public bool open
    {
        get { return openField; }
    }

    public bool visible
    {
        get { return visibleField; }
    }

    public int maxPlayers
    {
        get { return maxPlayersField; }
    }

    public virtual int playerCount
    {
        get { return listedPlayerCount; }
    }

    /// <summary>A copy of the room as the lobby lists it.</summary>
    internal static RoomInfo Listed(Room room)
    {
        var info = new RoomInfo(room.name)
        {
            openField = room.open,
            visibleField = room.visible,
            maxPlayersField = room.maxPlayers,
            listedPlayerCount = room.playerCount,
        };
        foreach (var key in room.propertiesListedInLobby.Where(room.customProperties.ContainsKey))
        {
            info.customProperties[key] = room.customProperties[key];
        }

        return info;
    }
}

/// <summary>A room of the registry; PhotonNetwork.room is the one the local player is in.</summary>
public class Room : RoomInfo
{
    internal readonly TypedLobby lobby;
    internal readonly string[] propertiesListedInLobby;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientId;
    private int lastActorId;

    internal Room(string name, RoomOptions options, TypedLobby lobby) : base(name)
    {
        options = options ?? new RoomOptions();
        this.lobby = lobby ?? TypedLobby.Default;
        openField = options.isOpen;
        visibleField = options.isVisible;
        maxPlayersField = options.maxPlayers;
        propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
        if (options.customRoomProperties != null)
        {
            customProperties = new Hashtable(options.customRoomProperties);
        }
    }

    public new bool open
    {
        get { return openField; }
        set { openField = value; }
    }

    public override int playerCount
    {
        get { return players.Count; }
    }

    internal bool IsFull
    {
        get { return maxPlayersField > 0 && players.Count >= maxPlayersField; }
    }

    internal void Add(PhotonPlayer player)
    {
        player.ID = ++lastActorId;
        player.room = this;
        players.Add(player);
        if (players.Count == 1)
        {
            masterClientId = player.ID;
        }
    }

    /// <summary>Removes the player; answers the new master client when the master left.</summary>
    internal PhotonPlayer Remove(PhotonPlayer player)
    {
        players.Remove(player);
        player.room = null;
        if (players.Count == 0 || players.Any(x => x.ID == masterClientId))
        {
            return null;
        }

        var master = players.OrderBy(x => x.ID).First();
        masterClientId = master.ID;
        return master;
    }
}
