// Stand-in for PUN classic's PhotonPlayer: a player of the room with its actor ID and custom
// properties. The local player is the only real one; others are entries added by the host API
// (Photon.StandIn.PhotonCloud).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    /// <summary>Actor number in the current room; -1 outside a room.</summary>
    public int ID { get; internal set; }

    public readonly bool isLocal;

    public Hashtable customProperties { get; internal set; }

    internal Room room;

    internal PhotonPlayer(bool isLocal, int id, Hashtable properties)
    {
        this.isLocal = isLocal;
        ID = id;
        customProperties = properties ?? new Hashtable();
    }

    public bool isMasterClient
    {
        get { return room != null && room.masterClientId == ID; }
    }

    /// <summary>Merges the given properties (a null value removes its key); in a room, every
    /// player's OnPhotonPlayerPropertiesChanged follows a frame later.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }

        foreach (var pair in propertiesToSet)
        {
            if (pair.Value == null)
            {
                customProperties.Remove(pair.Key);
            }
            else
            {
                customProperties[pair.Key] = pair.Value;
            }
        }

        if (room != null && PhotonNetwork.room == room)
        {
            var changed = new Hashtable(propertiesToSet);
            PhotonNetwork.Enqueue(null, "OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, changed } });
        }
    }

    public override string ToString()
    {
        return "#" + ID.ToString("00") + (isLocal ? " (local)" : string.Empty);
    }
}
