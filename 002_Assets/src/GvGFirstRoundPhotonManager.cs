/*
 * Singleton holding the scene's first-round Photon lobby, room and events components in public
 * fields.
 */
using Assets.Scripts.Components.Common;

public class GvGFirstRoundPhotonManager : SingletonMonoBehaviour<GvGFirstRoundPhotonManager> {
    public GvGFirstRoundPhotonLobby Lobby;
    public GvGFirstRoundPhotonRoom Room;
    public Assets.Scripts.Components.GvGScene.PhotonVersion.FirstRound.GvGFirstRoundPhotonEvents Events;
}
