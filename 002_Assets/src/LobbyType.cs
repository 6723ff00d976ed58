/// <summary>Wraps up the possible online-lobby types. Be default, a client does not join a lobby on the master server. Instead it just fetches room lists (also being lobby statistic) but keep in mind: If you directly create a room on the master server, all clients not joined to any lobby will see this (and they might be able to join). You (or I) should avoid this in any case, fetching data of rooms from all MMs.</summary>
public enum LobbyType : byte
{
    /// <summary>Show rooms in lobby, send lobby-statistics, match making is using lobby (if it gets created on demand).</summary>
    /// <seealso cref="PhotonNetwork.JoinLobby(TypedLobby)"/>
	Default = 0,
    /// <summary>Don't show rooms in lobby, don't send lobby-statistics, match making not coping with rooms counts or properties of non-joined lobbies.</summary>
    /// <seealso cref="PhotonNetwork.JoinLobby(TypedLobby)"/>
	SqlLobby = 2,

	/// <summary>
	/// This lobby type is used on Master Servers for games that support matchmaking only. It keeps a distinct list of rooms that can be filtered by SqlLobby Filters.
	/// </summary>
	AsyncRandomLobby = 3,
}
