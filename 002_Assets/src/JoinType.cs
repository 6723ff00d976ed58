/// <summary>NOT YET IMPLEMENTED</summary>
internal enum JoinType
{
    /// <summary>Creates a new room (or fails if it already exists)</summary>
    CreateGame = 0,
    /// <summary>Joins the room of the indicated name (or fails if doesn't exist)</summary>
    JoinGame = 1,
    /// <summary>Joins a room of any kind (or fails if all instances are closed or full)</summary>
    JoinRandomGame = 2,
    /// <summary>Tries to join a matching room, otherwise creates a new room with given parameters</summary>
    JoinOrCreateOnDemand = 3
}
