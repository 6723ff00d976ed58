/// <summary>Defines "phase" of communication we are in. Each "phase" uses a specific server.</summary>
/// <remarks>A playful mind <i>might</i> also define these phases as "levels of depression" a user goes though while losing common ground.</remarks>
public enum ServerConnection
{
    /// <summary>Network communication is handled by Master Server, which redirects client to lobby or game servers.</summary>
    MasterServer,
    /// <summary>Network communication is handled by Game Server which operates a room for actual gameplay.</summary>
    GameServer,
    /// <summary>Network communication is handled by Name Server which serves targets or regions to connect to (for players outside of Asia, for example).</summary>
    NameServer
}
