using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.RaidSceneName.PhotonVersion;
using UnityEngine;

/// <summary>
/// フォトンマネージャ
/// </summary>
public class RaidBattlePhotonManager : SingletonMonoBehaviour<RaidBattlePhotonManager>
{
    /// <summary>
    /// ロビー
    /// </summary>
    public RaidBattlePhotonLobby Lobby;

    /// <summary>
    /// ルーム
    /// </summary>
    public RaidBattlePhotonRoom Room;

    /// <summary>
    /// イベント送信
    /// </summary>
    public RaidBattlePhotonEvents Events;

}
