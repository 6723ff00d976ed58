/*
 * Final panel of the trade flow: it has no next controller, and its previous controller is the
 * confirm panel. Each time it is enabled, it shows the item received from the other party and
 * resets the character, evolution item and quest ticket list managers.
 */
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UITradeResultController : UITradeAbstractController
{
	public override UITradeAbstractController CurrentController => this;

	public override UITradeAbstractController PreviousController => SingletonMonoBehaviour<UITradeManager>.Instance.UITradeConfirmController;

	public override UITradeAbstractController NextController => null;

	public override string Title => "トレード完了";

	public override UnityAction TitleBackButtonAction => null;

	public TradeSelectItemPrefabController TradeSelectItemPrefabController;

	public Button Button;

	private void OnEnable()
	{
		Init();
		// Shows TargetTradeItem, the other party's choice, which is what the user receives.
		TradeSelectItemPrefabController.Set(SingletonMonoBehaviour<UITradeManager>.Instance.TargetTradeItem);
		// Each manager is reset only when its instance exists.
		if (SingletonMonoBehaviour<CharacterIconManager>.Instance != null)
		{
			SingletonMonoBehaviour<CharacterIconManager>.Instance.Reset();
		}
		if (SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance != null)
		{
			SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.Reset();
		}
		if (SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance != null)
		{
			SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.Reset();
		}
	}
}
