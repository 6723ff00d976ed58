/*
 * Reinitializes on enable and fills the trade user slots, up to MaxShowCount and the controller
 * count, with found users and null for slots past them.
 */
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;

public partial class UITradeSearchController
{
	private void OnEnable()
	{
		Init();
	}

	/// <summary>
	/// 見つかった相手を表示する（いない枠は探し中の表示）
	/// </summary>
	private void SetTradeUserPrefab()
	{
		for (var i = 0; i < TradeUserPrefabControllers.Length && i < MaxShowCount; i++)
		{
			StartCoroutine(TradeUserPrefabControllers[i].Set(i < _tradeUsers.Length ? _tradeUsers[i] : null));
		}
	}
}
