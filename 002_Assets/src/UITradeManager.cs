/*
 * Drives the trade screen. Start checks the device location, asks the server whether the user
 * already traded today, creates the Photon objects and shows the first panels. The public On...
 * handlers update two shared TradeSelectItemDto records, one for the user's own choice and one for
 * the other party's, and they move between panels with GoToNext and BackToPrevious. Both of those
 * read CurrentController and its Next or Previous controller, so it must be set first. Completing
 * a trade posts the trade id and applies the returned gold and character changes to GlobalObject,
 * and a character detail view can be swapped in over ContentPanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Trade;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public partial class UITradeManager : SingletonMonoBehaviour<UITradeManager>
{
	public TradePhotonLobby TradePhotonLobby { get; private set; }
	public TradePhotonRoom TradePhotonRoom { get; private set; }
	//フィールド
	public GameObject FindUserPanel;
	public UITradeSelectTypeController UITradeSelectTypeController;
	public UITradeRecruitController UITradeRecruitController;
	public UITradeSearchController UITradeSearchController;
	public UITradeSelectItemTypeController UITradeSelectItemTypeController;
	public PelvitroBalloonController PelvitroController;
	public GameObject SelectItemPanel;
	public UITradeCharacterController UITradeCharacterController;
	public UITradeGoldController UITradeGoldController;
	public UITradeEvolutionItemController UITradeEvolutionItemController;
	public UITradeQuestTicketController UITradeQuestTicketController;
	public UITradeConfirmController UITradeConfirmController;
	public UITradeResultController UITradeResultController;
	public LocationServiceManager LocationServiceManager;
	public GameObject TradeWebSocketManager;
	public GameObject ContentPanel;

	public Transform CharacterDetailParent;
	public GameObject CharacterDetailPrefab;

	/// <summary>
	/// Set by CreateCharacterDetailObject; _createdCharacterDetail stays false until then, and
	/// SwitchCharacterDetail does nothing while it is false.
	/// </summary>
	private CharacterDetailPrefabController _characterDetailPrefabController;
	private bool _createdCharacterDetail;

	/// <summary>
	/// ログインユーザーが選択したトレードアイテム
	/// </summary>
	public TradeSelectItemDto TradeItem = new TradeSelectItemDto();

	/// <summary>
	/// 相手が選択したトレードアイテム
	/// </summary>
	public TradeSelectItemDto TargetTradeItem = new TradeSelectItemDto();

	/// <summary>
	/// Panel that GoToNext and BackToPrevious treat as shown; its Next or Previous controller
	/// supplies the panel to show, the title and the back-button action.
	/// </summary>
	public UITradeAbstractController CurrentController { get; set; }

	/// <summary>
	/// ログインユーザーがトレードアイテムを選択したか
	/// </summary>
	private bool IsSelectTradeItem
	{
		get
		{
			// True only when a type is chosen and that type's own payload is non-null: type Gold
			// with TradeGold null gives false, and so does any type without a case below.
			if (TradeItem.TradeItemType == TradeItemType.None)
			{
				return false;
			}
			switch (TradeItem.TradeItemType)
			{
				case TradeItemType.Character:
					if (TradeItem.TradeCharacters != null)
					{
						return true;
					}
					break;
				case TradeItemType.Gold:
					if (TradeItem.TradeGold != null)
					{
						return true;
					}
					break;
				case TradeItemType.EvolutionItem:
					if (TradeItem.TradeEvolutionItems != null)
					{
						return true;
					}
					break;
				case TradeItemType.QuestTicket:
					if (TradeItem.TradeQuestTickets != null)
					{
						return true;
					}
					break;
			}
			return false;
		}
	}

	/// <summary>
	/// 相手がトレードアイテムを選択したか
	/// </summary>
	private bool IsTargetSelectTradeItem
	{
		get
		{
			// Same rule as IsSelectTradeItem, applied to the other party's choice.
			if (TargetTradeItem.TradeItemType == TradeItemType.None)
			{
				return false;
			}

			switch (TargetTradeItem.TradeItemType)
			{
				case TradeItemType.Character:
					if (TargetTradeItem.TradeCharacters != null)
					{
						return true;
					}
					break;
				case TradeItemType.Gold:
					if (TargetTradeItem.TradeGold != null)
					{
						return true;
					}
					break;
				case TradeItemType.EvolutionItem:
					if (TargetTradeItem.TradeEvolutionItems != null)
					{
						return true;
					}
					break;
				case TradeItemType.QuestTicket:
					if (TargetTradeItem.TradeQuestTickets != null)
					{
						return true;
					}
					break;
			}
			return false;
		}
	}

	/// <summary>
	/// 相手がトレードを了承しているか
	/// </summary>
	public bool IsApplyTrade { get; set; }

	public TradeType TradeType { get; set; }

	public int TargetUid { get; set; }

	public string TargetNickname { get; set; }

	public bool IsManagedCancel { get; set; }

	/// <summary>
	/// Set from the server's GetTradedTheDay result before the first panels appear.
	/// </summary>
	public bool IsTradedToday { get; private set; }

	private void Awake()
	{
		// Reset before the base Awake runs.
		IsManagedCancel = false;
		base.Awake();
	}

	private void Start()
	{
		// When the location check fails, the scene is still shown, but the trade panels are left
		// inactive and the server is not asked.
		ValidateLocation(GetTradedTheDay, delegate
		{
			StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
		});
	}

	private void GetTradedTheDay()
	{
		// On failure, ApiUtil.OnFail receives this method as the retry action, so a retry repeats
		// the whole request.
		ObservableAPI.GetApiAsync<GetTradedTheDayDto>("api/TradeApi/GetTradedTheDay").Subscribe(delegate(GetTradedTheDayDto result)
		{
			// The Photon objects are created only after the server answers, and before the panels
			// are turned on.
			CreatePhotonObject();
			StartCoroutine(OnSuccessGetTradedTheDay(result));
		}, delegate(Exception ex)
		{
			ApiUtil.OnFail(ex, GetTradedTheDay);
		});
	}

	private IEnumerator OnSuccessGetTradedTheDay(GetTradedTheDayDto result)
	{
		IsTradedToday = result.IsTraded;
		FindUserPanel.gameObject.SetActive(value: true);
		UITradeSelectTypeController.gameObject.SetActive(value: true);
		yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
		yield break;
	}

	/// <summary>
	/// トレードタイプを選択したとき。
	/// </summary>
	public void OnSelectTradeType(TradeType tradeType)
	{
		// Both trade types continue to the same user-finding panel.
		TradeType = tradeType;
		GoToNext(PanelType.FindUserPanel);
	}

	/// <summary>
	/// ユーザーを見つける
	/// </summary>
	public void OnSelectUser()
	{
		GoToNext(PanelType.FindUserPanel);
	}

	/// <summary>
	/// ユーザーが参加してきたとき
	/// </summary>
	public void OnReceiveJoinUser(TradePhotonPlayerProperties target)
	{
		// The joined player's name and uid are kept for later steps and shown in the recruit
		// panel.
		TargetNickname = target.Nickname;
		TargetUid = target.Uid;
		UITradeRecruitController.SetTradeUserPrefab(target);
	}

	/// <summary>
	/// 射出したとき
	/// </summary>
	public void OnEjectUser()
	{
		// Uid 0 and a null name stand for "no partner"; the recruit panel gets null to clear its
		// user entry.
		TargetNickname = null;
		TargetUid = 0;
		UITradeRecruitController.SetTradeUserPrefab(null);
	}

	/// <summary>
	/// ユーザーから射出されたとき
	/// </summary>
	public void OnReceiveEjectUser()
	{
		// Shows the cancel notice, and pressing OK reloads TradeScene, so the whole flow restarts
		// from Start.
		NoticeManager.Instance.CreateNoticeShort("トレードキャンセル", string.Join(Environment.NewLine, "相手がトレードをキャンセルしました。", "最初からやりなおしてください。"), "OK", delegate
		{
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TradeScene");
		}, string.Empty, null);
	}

	/// <summary>
	/// ユーザーが退出したとき
	/// </summary>
	public void OnReceiveLeaveTrade()
	{
		// Unlike OnReceiveEjectUser, ClearCache runs first and the notice is shown from its
		// callback.
		ClearCache(delegate
		{
			NoticeManager.Instance.CreateNoticeShort("トレードキャンセル", string.Join(Environment.NewLine, "相手がトレードをキャンセルしました。", "最初からやりなおしてください。"), "OK", delegate
			{
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TradeScene");
			}, string.Empty, null);
		});
	}

	/// <summary>
	/// トレードアイテムを選択したとき。
	/// </summary>
	public void OnSelectItemType(TradeItemType tradeItemType)
	{
		// Only the type is stored here; the payload is filled later from the item panel.
		TradeItem.TradeItemType = tradeItemType;
		GoToNext(PanelType.SelectItemPanel);
	}

	public void OnSetTradeItem()
	{
		GoToNext(PanelType.Other);
	}

	public void OnReceiveSetTradeItem(TradeSelectItemDto targetSelectItem)
	{
		// Copies only the payload that matches the incoming type. Payloads of other types already
		// in TargetTradeItem stay as they were, and None or any unlisted type leaves
		// TargetTradeItem unchanged.
		switch (targetSelectItem.TradeItemType)
		{
			case TradeItemType.Character:
				TargetTradeItem.TradeItemType = targetSelectItem.TradeItemType;
				TargetTradeItem.TradeCharacters = targetSelectItem.TradeCharacters;
				break;
			case TradeItemType.Gold:
				TargetTradeItem.TradeItemType = targetSelectItem.TradeItemType;
				TargetTradeItem.TradeGold = targetSelectItem.TradeGold;
				break;
			case TradeItemType.EvolutionItem:
				TargetTradeItem.TradeItemType = targetSelectItem.TradeItemType;
				TargetTradeItem.TradeEvolutionItems = targetSelectItem.TradeEvolutionItems;
				break;
			case TradeItemType.QuestTicket:
				TargetTradeItem.TradeItemType = targetSelectItem.TradeItemType;
				TargetTradeItem.TradeQuestTickets = targetSelectItem.TradeQuestTickets;
				break;
		}
		// The confirm panel is refreshed only after the user has chosen their own item; the status
		// text depends on whether the other party has already applied.
		if (IsSelectTradeItem)
		{
			UITradeConfirmController.SetTargetTradeItem();
			UITradeConfirmController.SetStatusText(IsApplyTrade ? "相手の了承を待っています" : "トレード開始をタップしてください");
		}
	}

	/// <summary>
	/// 選択キャンセル
	/// </summary>
	public void OnCancelSelectItem()
	{
		// Only the type is reset, and any payload stays in place; IsSelectTradeItem still turns
		// false because it checks the type first.
		TradeItem.TradeItemType = TradeItemType.None;
		HideSelectItemPanels();
		BackToPrevious(PanelType.FindUserPanel);
	}

	private void HideSelectItemPanels()
	{
		UITradeCharacterController.gameObject.SetActive(value: false);
		UITradeGoldController.gameObject.SetActive(value: false);
		UITradeEvolutionItemController.gameObject.SetActive(value: false);
		UITradeQuestTicketController.gameObject.SetActive(value: false);
	}

	private void OnSuccessExecuteTrade(TradeResultDto data)
	{
		// An incomplete result means the other side has not finished; the status shows whether
		// they still pick an item or have yet to apply. A complete result is sent on through
		// TradePhotonEvents.
		if (!data.IsComplete)
		{
			UITradeConfirmController.SetStatusText(IsTargetSelectTradeItem ? "相手の了承を待っています" : "相手がトレード品を選んでいます。");
		}
		else
		{
			TradePhotonEvents.CompleteTrade(data);
		}
	}

	public void OnReceiveApplyTrade(TradePhotonPlayerProperties tradeUser)
	{
		UITradeConfirmController.SetApplyImage(isSelf: false, isActive: true);
	}

	public void OnChangeSelectItem()
	{
		// Withdraws the user's own apply mark, then clears only the payload of the current type.
		// The type is kept, so IsSelectTradeItem turns false until a new payload is set.
		UITradeConfirmController.SetApplyImage(isSelf: true, isActive: false);
		BackToPrevious(PanelType.SelectItemPanel);
		switch (TradeItem.TradeItemType)
		{
			case TradeItemType.Character:
				TradeItem.TradeCharacters = null;
				break;
			case TradeItemType.Gold:
				TradeItem.TradeGold = null;
				break;
			case TradeItemType.EvolutionItem:
				TradeItem.TradeEvolutionItems = null;
				break;
			case TradeItemType.QuestTicket:
				TradeItem.TradeQuestTickets = null;
				break;
		}
	}

	public void OnReceiveChangeSelectItem()
	{
		// Clears the other party's payload and type. The confirm panel is reset only when the user
		// already has an item, and this also withdraws the other party's apply mark.
		switch (TargetTradeItem.TradeItemType)
		{
			case TradeItemType.Character:
				TargetTradeItem.TradeCharacters = null;
				break;
			case TradeItemType.Gold:
				TargetTradeItem.TradeGold = null;
				break;
			case TradeItemType.EvolutionItem:
				TargetTradeItem.TradeEvolutionItems = null;
				break;
			case TradeItemType.QuestTicket:
				TargetTradeItem.TradeQuestTickets = null;
				break;
		}
		TargetTradeItem.TradeItemType = TradeItemType.None;
		if (IsSelectTradeItem)
		{
			UITradeConfirmController.SetApplyImage(isSelf: false, isActive: false);
			UITradeConfirmController.SetTargetTradeItem();
			UITradeConfirmController.SetStatusText("相手がトレード品を選んでいます。");
		}
	}

	public void OnCompleteTrade(long tradeId)
	{
		ObservableAPI.PostApiAsync<TradeGetChangedStatusParameter, TradeChangedItemDto>("api/TradeApi/CompleteTrade", new TradeGetChangedStatusParameter { TradeId = tradeId })
			.Subscribe(delegate(TradeChangedItemDto data)
			{
				// The result is applied only while gameObject does not compare equal to null.
				if (base.gameObject != null)
				{
					OnSuccessCompleteTrade(data);
				}
			}, delegate(Exception ex)
			{
				ApiUtil.OnFail(ex, delegate
				{
					// A retry re-posts the same tradeId.
					OnCompleteTrade(tradeId);
				});
			});
	}

	private void OnSuccessCompleteTrade(TradeChangedItemDto data)
	{
		// Gold is overwritten only when the server sends a value. The character lists are read
		// with Any(), so the server must send them non-null, even when they are empty.
		if (data.Gold.HasValue)
		{
			GlobalObject.Instance.UserInfo.Gold = data.Gold.Value;
		}
		if (data.AddedUserEquipCharacters.Any())
		{
			GlobalObject.Instance.AddUserEquipCharacters(data.AddedUserEquipCharacters);
		}
		if (data.RemovedUserEquipCharacterIds.Any())
		{
			GlobalObject.Instance.RemoveUserEquipCharacters(data.RemovedUserEquipCharacterIds.ToList());
		}
		// Moves to the controller that follows the current one, hiding both the find-user panel
		// and the select-item panel.
		GoToNext(PanelType.Other);
	}

	/// <summary>
	/// Hides the current controller and shows its NextController, together with the extra panels
	/// for panelType. With FindUserPanel it hides SelectItemPanel and shows FindUserPanel; with
	/// Other it hides both and shows only the next controller. NextController must be non-null.
	/// </summary>
	public void GoToNext(PanelType panelType)
	{
		//表示対象を決める（前の画面を隠す）
		var hideObjects = new List<GameObject> { CurrentController.gameObject };
		hideObjects.AddRange(GetHidePanel(panelType));
		//表示対象を決める（次の画面を表示する）
		var showObjects = new List<GameObject> { CurrentController.NextController.gameObject };
		showObjects.AddRange(GetShowPanel(panelType));
		//表示
		StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(hideObjects.ToArray(), showObjects.ToArray(), CurrentController.NextController.Title, string.Empty, CurrentController.NextController.TitleBackButtonAction));
	}

	/// <summary>
	/// Mirrors GoToNext but shows PreviousController and uses its title and back-button action.
	/// </summary>
	public void BackToPrevious(PanelType panelType)
	{
		//表示対象を決める（前の画面を隠す）
		var hideObjects = new List<GameObject> { CurrentController.gameObject };
		hideObjects.AddRange(GetHidePanel(panelType));
		//表示対象を決める（次の画面を表示する）
		var showObjects = new List<GameObject> { CurrentController.PreviousController.gameObject };
		showObjects.AddRange(GetShowPanel(panelType));
		//表示
		StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(hideObjects.ToArray(), showObjects.ToArray(), CurrentController.PreviousController.Title, string.Empty, CurrentController.PreviousController.TitleBackButtonAction));
	}

	private IEnumerable<GameObject> GetShowPanel(PanelType panelType)
	{
		var panels = new List<GameObject>();
		// Other adds nothing, so only the controller's own panel is shown.
		switch (panelType)
		{
			case PanelType.FindUserPanel:
				panels.Add(FindUserPanel);
				break;
			case PanelType.SelectItemPanel:
				panels.Add(SelectItemPanel);
				break;
		}

		return panels;
	}

	private IEnumerable<GameObject> GetHidePanel(PanelType panelType)
	{
		var panels = new List<GameObject>();
		// Each case hides the panel that GetShowPanel does not show: FindUserPanel hides
		// SelectItemPanel, and the reverse.
		switch (panelType)
		{
			case PanelType.FindUserPanel:
				panels.Add(SelectItemPanel);
				break;
			case PanelType.SelectItemPanel:
				panels.Add(FindUserPanel);
				break;
			case PanelType.Other:
				panels.Add(FindUserPanel);
				panels.Add(SelectItemPanel);
				break;
		}

		return panels;
	}

	public void CreateCharacterDetailObject()
	{
		// The instance starts inactive and is parented without keeping its world position, so it
		// takes its layout from CharacterDetailParent. A second call makes another instance and
		// replaces the reference.
		var obj = Instantiate(CharacterDetailPrefab);
		obj.SetActive(false);
		obj.transform.SetParent(CharacterDetailParent, false);
		_characterDetailPrefabController = obj.GetComponent<CharacterDetailPrefabController>();
		_createdCharacterDetail = true;
	}

	public void SwitchCharacterDetail(bool showDetail, UserEquipCharacterDto userEquipCharacter = null)
	{
		// Calls made before CreateCharacterDetailObject are ignored.
		if (!_createdCharacterDetail)
		{
			return;
		}
		if (showDetail)
		{
			// Swaps ContentPanel for the detail view. One callback turns off the global footer;
			// the other fills the view with the character and gives it a close action that calls
			// this method with false.
			StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { ContentPanel }, new[] { _characterDetailPrefabController.gameObject }, "キャラクター詳細", string.Empty, null, delegate
			{
				SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
			}, delegate
			{
				_characterDetailPrefabController.Set(userEquipCharacter, delegate
				{
					SwitchCharacterDetail(showDetail: false);
				});
			}));
		}
		else
		{
			// Switching back restores CurrentController's title, uses OnCancelSelectItem as the
			// back action and turns the footer on again.
			StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { _characterDetailPrefabController.gameObject }, new[] { ContentPanel }, CurrentController.Title, string.Empty, OnCancelSelectItem, delegate
			{
				SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
			}));
		}
	}

	public void ValidateLocation(UnityAction succeedAction, UnityAction failedAction)
	{
		// Turns off the dummy location before every check.
		GlobalObject.Instance.UseDummyLocation = false;
		LocationServiceManager.ValidateAsObservable().Subscribe(delegate
		{
			succeedAction();
		}, delegate(Exception exception)
		{
			var locationServiceResultType = exception.GetLocationServiceResultType();
			switch (locationServiceResultType)
			{
				case LocationServiceManager.ResultType.NotEnabledByUser:
				case LocationServiceManager.ResultType.Timeout:
					// Only NotEnabledByUser and Timeout show a notice, and its wording depends on
					// whether the Android API level is 18 or lower. failedAction runs for every
					// error and may be null, but succeedAction is called without a null check.
					if (GlobalObject.AndroidApiLevel <= 18)
					{
						NoticeManager.Instance.CreateNotice("位置情報取得失敗", "位置情報をONにして電波状況の良い場所でお試しください。", "閉じる", null, string.Empty);
					}
					else
					{
						NoticeManager.Instance.CreateNotice("位置情報取得失敗", "位置情報をONに、位置情報モードを「高精度」または「バッテリー節約」にして電波状況の良い場所でお試しください。", "閉じる", null, string.Empty);
					}
					break;
			}
			failedAction?.Invoke();
		});
	}

	/// <summary>
	/// Selects the extra panels that GetHidePanel and GetShowPanel add when switching.
	/// </summary>
	public enum PanelType
	{
		FindUserPanel,
		SelectItemPanel,
		Other
	}
}
