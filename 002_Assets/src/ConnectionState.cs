/// <summary>State values for a client's connection to a Master or Game Server.</summary>
public enum ConnectionState
{
	/// <summary>This client is disconnected from the server (Master- or Game-Server).</summary>
	Disconnected,

	/// <summary>Temporary state between being connected and getting into a room, picking a lobby, etc.</summary>
	Connecting,

	/// <summary>This client has an active connection to a Master or Game Server and can send commands. Doesn't mean "ready".</summary>
	Connected,

	/// <summary>Used to prevent redundant calls to disconnect.</summary>
	Disconnecting,

	/// <summary>A state Unity can have between scenes (when reloading the game, which you should avoid).</summary>
	InitializingApplication
}
