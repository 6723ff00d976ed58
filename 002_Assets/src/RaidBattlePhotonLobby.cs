/*
 * A Photon lobby component that connects on Start with GameVersion unless a connection already
 * exists. It then joins the "RaidBattle" lobby once the master server reports in, and disconnects
 * when destroyed. autoJoinLobby is switched off so that the lobby is joined only through
 * JoinLobby. A lost connection ends the loading cover and shows a notice whose button goes back to
 * RaidModeScene. The other callbacks are empty.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Raid;

/// <summary>
/// フォトンロビー
/// </summary>
public class RaidBattlePhotonLobby : Photon.PunBehaviour
{
    /// <summary>
    /// ゲームバージョン
    /// </summary>
    private const string GameVersion = "1.0";

    /// <summary>
    /// レイドバトルルームパラメータ（ルームデータ）のキー
    /// </summary>
    internal const string RaidBattleRoomParameterKey = "RaidBattleRoomParameter";

    /// <summary>
    /// レイドバトル系のロビー
    /// </summary>
    private static readonly TypedLobby RaidBattleLobby = new TypedLobby("RaidBattle", LobbyType.Default);

    /// <summary>
    /// ルームリスト
    /// </summary>
    public Dictionary<string, RaidBattleRoomParameter> Rooms { get; private set; }

    /// <summary>
    /// 起動の時
    /// </summary>
    private void Start()
    {
        // An existing connection is reused as it is; autoJoinLobby and the version are set only
        // when this component makes the connection.
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.autoJoinLobby = false;
            PhotonNetwork.ConnectUsingSettings(GameVersion);
        }
    }

    /// <summary>
    /// フォトンに接続したら
    /// </summary>
    public override void OnConnectedToPhoton()
    {

    }

    /// <summary>
    /// フォトンで失敗したら
    /// </summary>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {

    }

    /// <summary>
    /// 失敗したら
    /// </summary>
    /// <param name="cause">原因</param>
    public override void OnConnectionFail(DisconnectCause cause)
    {
        // The integer value of cause appears as the error code on a second line after the message.
        var text = string.Format("サーバーから切断されました。{1}[エラーコード:{0}]", (int)cause, Environment.NewLine);

        // NGUIの読み込みカバー判定を消す
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

        // OnErrorRedirect runs from the notice's button, so the scene change waits for the player.
        NoticeManager.Instance.CreateNotice("接続エラー", text, string.Format("レイド{0}TOPへ", Environment.NewLine), OnErrorRedirect, string.Empty);
    }

    /// <summary>
    /// ロビーに参加
    /// </summary>
    public void JoinLobby()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }
        // Calls made while disconnected are ignored; once the connection is back,
        // OnConnectedToMaster joins the lobby anyway.
        PhotonNetwork.JoinLobby(RaidBattleLobby);
    }

    /// <summary>
    /// マスターに接続したら
    /// </summary>
    public override void OnConnectedToMaster()
    {
        // Because autoJoinLobby is off, this is where the lobby is joined after connecting.
        JoinLobby();
    }

    /// <summary>
    /// ロビーに参加したら
    /// </summary>
    public override void OnJoinedLobby()
    {

    }

    /// <summary>
    /// ルームに参加したら
    /// </summary>
    public override void OnJoinedRoom()
    {

    }

    /// <summary>
    /// ルームリストに更新などが来たら
    /// </summary>
    public override void OnReceivedRoomListUpdate()
    {

    }

    /// <summary>
    /// 同時接続数の上限に達したとき
    /// </summary>
    public override void OnPhotonMaxCccuReached()
    {

    }

    /// <summary>
    /// エラーしたら飛ばす
    /// </summary>
    private static void OnErrorRedirect()
    {
        // NGUIの読み込みカバー判定を消す
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
        {
            // The loading cover is ended only if it is still showing, because OnConnectionFail may
            // already have ended it.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        }

        BgmController.Play(BGM.ホームテーマ, 0f, 0f, 0f);
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene");
    }

    /// <summary>
    /// デストロイしたら
    /// </summary>
    private void OnDestroy()
    {
        if (PhotonNetwork.connected)
        {
            // Destroying the lobby closes the Photon connection for anything else still using it.
            PhotonNetwork.Disconnect();
        }
    }
}
