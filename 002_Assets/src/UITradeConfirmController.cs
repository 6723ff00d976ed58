/*
 * Runs the confirmation step of a trade, showing both players' chosen items, their accept markers
 * and a status line. Start, change and cancel buttons are bound once in Start. Starting locks the
 * global navigator and the start button, then sends ApplyTrade. Changing an item reverses both
 * locks and sends ChangeTradeItem. The back step goes to the selection screen for the current item
 * type, and the next step is the result screen.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;

public partial class UITradeConfirmController : UITradeAbstractController
{
	public Text StatusText;
	public GameObject AcceptPanel;
	public GameObject TargetAcceptPanel;
	public Button StartButton;
	public Button ChangeButton;
	public Button CancelButton;
	public TradeSelectItemPrefabController SelfTradeSelectItemPrefabController;
	public TradeSelectItemPrefabController TargetTradeSelectItemPrefabController;

	public override UITradeAbstractController CurrentController { get { return this; } }
	/// <summary>
	/// Picks the selection controller that matches the trade item type; any type not listed here
	/// leaves the result null.
	/// </summary>
	public override UITradeAbstractController PreviousController
	{
		get
		{
			UITradeAbstractController controller = null;
			switch (UITradeManager.Instance.TradeItem.TradeItemType)
			{
				case TradeItemType.Character:
					controller = UITradeManager.Instance.UITradeCharacterController;
					break;
				case TradeItemType.Gold:
					controller = UITradeManager.Instance.UITradeGoldController;
					break;
				case TradeItemType.EvolutionItem:
					controller = UITradeManager.Instance.UITradeEvolutionItemController;
					break;
				case TradeItemType.QuestTicket:
					controller = UITradeManager.Instance.UITradeQuestTicketController;
					break;
			}
			return controller;
		}
	}
	public override UITradeAbstractController NextController { get { return UITradeManager.Instance.UITradeResultController; } }
	public override string Title { get { return "トレード品の確認"; } }
	public override UnityAction TitleBackButtonAction { get { return () => ChangeItem(); } }

	private void Start()
	{
		StartButton.OnClickResistOverlapAction(() => OnClickStartButton(), 2f);
		ChangeButton.OnClickResistOverlapAction(() => ChangeItem(), 2f);
		CancelButton.OnClickResistOverlapAction(() => ConfirmCancel(), 2f);
	}

	public void SetTargetTradeItem()
	{
		TargetTradeSelectItemPrefabController.Set(UITradeManager.Instance.TargetTradeItem);
	}

	/// <summary>
	/// Only the player's own state is written to the manager's IsApplyTrade; the partner's state
	/// just shows or hides its panel.
	/// </summary>
	public void SetApplyImage(bool isSelf, bool isActive)
	{
		if (isSelf)
		{
			AcceptPanel.gameObject.SetActive(isActive);
			UITradeManager.Instance.IsApplyTrade = isActive;
		}
		else
		{
			TargetAcceptPanel.gameObject.SetActive(isActive);
		}
	}

	private void StartTrade()
	{
		// The navigator and start button are locked before the event is sent, so the player cannot
		// leave or apply again while it is pending.
		GlobalNavigatorController.Instance.GlobalNavigatorCanvasGroup.interactable = false;
		SwitchTradeStartButton(false);
		TradePhotonEvents.ApplyTrade();
	}

	private void OnSuccessChangeItem()
	{
		GlobalNavigatorController.Instance.GlobalNavigatorCanvasGroup.interactable = true;
		SwitchTradeStartButton(true);
		TradePhotonEvents.ChangeTradeItem();
	}

	private void ConfirmCancel()
	{
		// Only the OK choice has a callback, so the dialog's other button does nothing beyond
		// closing it.
		NoticeManager.Instance.CreateNoticeShort("確認", string.Join(Environment.NewLine, new string[] {
			"トレードをキャンセルします。",
			"よろしいですか？"
		}), "OK", Cancel, "キャンセル", null, null, null);
	}

	private void Cancel()
	{
		// The start button is restored at once, but the Cancel event is sent only after ClearCache
		// invokes its callback.
		SwitchTradeStartButton(true);
		UITradeManager.Instance.ClearCache(delegate
		{
			OnSuccessCancelTrade();
		});
	}

	private static void OnSuccessCancelTrade()
	{
		TradePhotonEvents.Cancel();
	}

	/// <summary>
	/// Enabled and interactable always change together, and the blink animation and alpha follow
	/// them, dimming to 0.5 when off.
	/// </summary>
	private void SwitchTradeStartButton(bool isActive)
	{
		if (isActive)
		{
			StartButton.enabled = StartButton.interactable = true;
			StartButton.GetComponent<BlinkButtonController>().StartAnimation();
			StartButton.GetComponent<CanvasGroup>().alpha = 1f;
		}
		else
		{
			StartButton.enabled = StartButton.interactable = false;
			StartButton.GetComponent<BlinkButtonController>().StopAnimation();
			StartButton.GetComponent<CanvasGroup>().alpha = 0.5f;
		}
	}

	public void SetStatusText(string text)
	{
		// For "X", the result is "<color=yellow>X</color>" followed by two fixed warning lines,
		// each on its own line.
		StatusText.text = string.Join(Environment.NewLine, new string[] {
			string.Format("<color=yellow>{0}</color>", text),
			"※トレード中に電源やアプリを終了してしまいますと",
			"　データ破損の恐れがありますのでご注意ください。"
		});
	}
}
