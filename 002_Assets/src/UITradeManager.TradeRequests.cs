/*
 * Creates the Photon lobby and room components for trading and calls the trade API. ClearCache
 * calls the given callback once the server cache is cleared, and on failure hands ApiUtil.OnFail a
 * closure that repeats the same call. When this player's application reaches the partner, the self
 * apply image is shown and ExecuteTrade posts TargetUid and TradeItem.
 */
using System;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Trade;
using UniRx;
using UnityEngine;

public partial class UITradeManager
{
	/// <summary>
	/// トレードのPhotonオブジェクト（ロビーと、その上の部屋）を作る
	/// </summary>
	private void CreatePhotonObject()
	{
		// Lobby and room components share this one new GameObject.
		var photon = new GameObject("TradePhoton");
		TradePhotonLobby = photon.AddComponent<TradePhotonLobby>();
		TradePhotonRoom = photon.AddComponent<TradePhotonRoom>();
	}

	/// <summary>
	/// サーバーに残っているトレード申請を消してから callback を呼ぶ
	/// </summary>
	public void ClearCache(Action callback)
	{
		ObservableAPI.GetApiAsync("api/TradeApi/ClearCache")
			.Subscribe(_ => callback(), ex => ApiUtil.OnFail(ex, () => ClearCache(callback)));
	}

	/// <summary>
	/// 自分のトレード申請が相手に届いた時：了承を表示してトレードを実行する
	/// </summary>
	public void OnApplyTrade(TradePhotonPlayerProperties target)
	{
		UITradeConfirmController.SetApplyImage(isSelf: true, isActive: true);
		ExecuteTrade();
	}

	private void ExecuteTrade()
	{
		var parameter = new TradeParameter { TargetUid = TargetUid, TradeItem = TradeItem };
		ObservableAPI.PostApiAsync<TradeParameter, TradeResultDto>("api/TradeApi/ExecuteTrade", parameter)
			.Subscribe(OnSuccessExecuteTrade, ex => ApiUtil.OnFail(ex, ExecuteTrade));
	}

	/// <summary>
	/// 相手がトレードをキャンセルした時
	/// </summary>
	public void OnCancelTrade(TradePhotonPlayerProperties target)
	{
		OnReceiveLeaveTrade();
	}
}
