using Burst.Shared.Dto.Team;
using UnityEngine;

/// <summary>
/// Creates the Photon object of the team search screen: the lobby, and the room it joins through.
/// </summary>
public static class TeamPhotonLobbyManager
{
    public static TeamPhotonLobby CreateLobby(TeamDto data)
    {
        // The room reads the lobby on Awake, so the lobby is added first.
        var photon = new GameObject("TeamPhoton");
        var lobby = photon.AddComponent<TeamPhotonLobby>();
        photon.AddComponent<TeamPhotonRoom>();
        return lobby;
    }
}
