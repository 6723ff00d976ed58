/*
 * Manages the first-round Photon connection. Start connects with the project settings only when
 * not already connected. Because autoJoinLobby is turned off, OnConnectedToMaster joins the typed
 * lobby itself. A dropped connection shows a notice whose button returns the player to
 * GvGTopScene, and destroying the component disconnects.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;

public class GvGFirstRoundPhotonLobby: Photon.PunBehaviour {
    private const string GameVersion = "1.0";

    private static readonly TypedLobby GvGFirstBattleLobby = new TypedLobby("GvGFirstRound", LobbyType.Default);

    internal const string GvGFirstRoundRoomParameterKey = "GvGFirstRoundRoomParameter";

    void Start()
    {
        if (!PhotonNetwork.connected)
        {
            // Turned off so that joining happens through JoinLobby, with the "GvGFirstRound" typed
            // lobby.
            PhotonNetwork.autoJoinLobby = false;
            PhotonNetwork.ConnectUsingSettings(GameVersion);
        }
    }

    public override void OnConnectedToPhoton()
    {
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
    }

    //ネットワークエラーの場合に呼ばれる
    //NoticeManagerを挟んで、聖戦TOPへ戻る
    public override void OnConnectionFail(DisconnectCause cause)
    {
        // {1} becomes a line break and {0} the cause as an integer, so the error code appears on
        // its own line after the text.
        var message = String.Format("サーバーから切断されました。{1}[エラーコード:{0}]", (int)cause, Environment.NewLine);
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        NoticeManager.Instance.CreateNotice("接続エラー", message, String.Format("聖戦{0}TOPへ", Environment.NewLine), OnErrorRedirect);
    }

    public void JoinLobby()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        // Returns early when not connected, so a call made before the connection exists does
        // nothing.
        PhotonNetwork.JoinLobby(GvGFirstBattleLobby);
    }

    public override void OnConnectedToMaster()
    {
        this.JoinLobby();
    }

    public override void OnJoinedLobby()
    {
    }

    public override void OnJoinedRoom()
    {
    }

    public override void OnReceivedRoomListUpdate()
    {
    }

    public override void OnPhotonMaxCccuReached()
    {
    }

    //フォトンのネットワークエラーで聖戦TOPへリダイレクト
    private static void OnErrorRedirect()
    {
        // Loading is ended here only if a loading state is active when the notice button is
        // pressed.
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        }

        BgmController.Play(BGM.聖戦ホームテーマ);
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");

        return;
    }

    void OnDestroy()
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }
}
