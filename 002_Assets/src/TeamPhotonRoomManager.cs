using Burst.Shared.Dto.Team;
using UniRx;
using UnityEngine;

/// <summary>
/// Creates the Photon object of the team recruit screen and opens the team's room in its lobby.
/// </summary>
public static class TeamPhotonRoomManager
{
    public static TeamPhotonRoom CreateRoom(TeamDto data)
    {
        var photon = new GameObject("TeamPhoton");
        photon.AddComponent<TeamPhotonLobby>();
        var room = photon.AddComponent<TeamPhotonRoom>();
        // A room can only be created inside the lobby, which is joined a few frames after connecting.
        Observable.EveryUpdate()
            .Where(_ => PhotonNetwork.insideLobby)
            .First()
            .Subscribe(_ => room.CreateRoom(data.TeamName))
            .AddTo(room);
        return room;
    }
}
