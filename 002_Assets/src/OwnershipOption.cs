/// <summary>Options for ownership handling of PhotonViews.</summary>
/// <remarks>Ownership handling is part of <see cref="PhotonNetwork.InstantiateSceneObject"/>, the <see cref="PhotonView.ownershipTransfer"/> setting and <see cref="PhotonNetwork.AllocateViewID()"/>.</remarks>
public enum OwnershipOption
{
    /// <summary>Ownership is fixed. Instantiated objects are owned by the creator. Ownership can't be taken.</summary>
    Fixed = 0,

    /// <summary>Ownership can be taken when the current owner leaves.</summary>
    Takeover = 1,

    /// <summary>Ownership can be taken as long as the InstantiationId is not a player's ActorNumber (= "Auto-Ownership").</summary>
    Request = 2,
}
