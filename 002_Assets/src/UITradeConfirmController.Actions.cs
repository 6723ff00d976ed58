/*
 * Each enable resets the panel, shows both players' items and a status that says the partner is
 * still choosing while their item type is None; changing the item clears the server cache first.
 */
using Burst.Shared.Common;

public partial class UITradeConfirmController
{
	private void OnEnable()
	{
		Init();
		SelfTradeSelectItemPrefabController.Set(UITradeManager.Instance.TradeItem);
		SetTargetTradeItem();
		SetStatusText(UITradeManager.Instance.TargetTradeItem.TradeItemType == AppCode.TradeItemType.None ? "相手がトレード品を選んでいます。" : "トレード開始をタップしてください");
	}

	private void OnClickStartButton()
	{
		StartTrade();
	}

	/// <summary>
	/// トレード品を選び直す：申請を消してから相手に知らせる
	/// </summary>
	private void ChangeItem()
	{
		UITradeManager.Instance.ClearCache(OnSuccessChangeItem);
	}
}
