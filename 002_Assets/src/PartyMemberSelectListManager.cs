/*
 * Shows one party's deck slots through an array of slot controllers and lets the player swap two
 * of them. Set fills every controller from a list of deck entries, and SelectedUserDeckDetail
 * holds the slot picked first. ChangePosition swaps that slot with a second one, rewrites the
 * matching entries in UIPartyMemberChangeManager's CurrentUserDeckDetails list, then redraws both
 * slots through SetByDeckPosition. SwitchCoverPanel toggles the cover panel and switches the
 * prompt between choosing the source and choosing the target.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PartyMemberSelectListManager : SingletonMonoBehaviour<PartyMemberSelectListManager> {
	//--------------------------------------------------
	//変数
	//--------------------------------------------------
	public PartyMemberPrefabController[] PartyMemberPrefabControllers;
	public GameObject                    CoverPanel;
	public Text                          HeaderText;

	/// <summary>
	/// Last array passed to Set, used only for the slot lookups in that method.
	/// </summary>
	private UserDeckDetailDto[] _userDeckDetails;
	public ReactiveProperty<UserDeckDetailDto> SelectedUserDeckDetail { get; set; }

	//--------------------------------------------------
	//初期化
	//--------------------------------------------------
	private void Awake()
	{
		// Created before base.Awake so the property is non-null from the moment this component
		// wakes; ChangePosition reads its Value and assumes a slot has already been selected.
		SelectedUserDeckDetail = new ReactiveProperty<UserDeckDetailDto>();
		base.Awake();
	}

	public void Set(UserDeckDetailDto[] data)
	{
		_userDeckDetails = data;

		int index = 1;
		// Controllers map to positions in array order starting at 1, so the first controller shows
		// DeckPosition 1 and the fourth shows DeckPosition 4; a position with no entry passes
		// null, which leaves that slot empty.
		PartyMemberPrefabControllers.ForEach(x =>
		                                     {
												 //キャラクターがデッキに編成されていた場合データを表示する
		                                         var deckPositionId = (DeckPosition) index;
		                                         // If several entries share a position, only the
		                                         // first one is shown.
		                                         UserDeckDetailDto userDeckDetail = _userDeckDetails.FirstOrDefault(a => a.DeckPositionId == deckPositionId);
		                                         x.Set(deckPositionId, userDeckDetail);

		                                         index++;
		                                     });
	}

	public void SetByDeckPosition(DeckPosition deckPosition, UserDeckDetailDto data)
	{
		// Positions are 1-based and the array is 0-based, so DeckPosition 3 redraws
		// PartyMemberPrefabControllers[2]. An entry with EquipCharacterId 0 is passed as null so
		// the slot shows as empty, and the select highlight is cleared either way.
		var index = (int) deckPosition - 1;
		PartyMemberPrefabControllers[index].Set(deckPosition, data.EquipCharacterId != 0 ? data : null);
		PartyMemberPrefabControllers[index].SetSelectIcon(false);
	}

	public void ChangePosition(UserDeckDetailDto data)
	{
		var deckId = SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.DeckId;

		// Both sides are copied into new DTOs stamped with the current deck id, so swapping
		// positions below never alters the selected value or the caller's object.
		var fromUserDeckDetail = new UserDeckDetailDto
		                                     {
		                                         DeckId          = deckId,
		                                         DeckPositionId  = SelectedUserDeckDetail.Value.DeckPositionId,
		                                         EquipCharacterId = SelectedUserDeckDetail.Value.EquipCharacterId,
		                                         Uid             = SelectedUserDeckDetail.Value.Uid,
		                                         UserEquipCharacter = SelectedUserDeckDetail.Value.UserEquipCharacter
		                                     };

		var toUserDeckDetail = new UserDeckDetailDto
		                                   {
		                                       DeckId          = deckId,
		                                       DeckPositionId  = data.DeckPositionId,
		                                       EquipCharacterId = data.EquipCharacterId,
		                                       Uid             = data.Uid,
		                                       UserEquipCharacter = data.UserEquipCharacter
		                                   };

		DeckPosition fromDeckPosition = fromUserDeckDetail.DeckPositionId;
		DeckPosition toDeckPosition = toUserDeckDetail.DeckPositionId;

		// Old entries at both positions are removed before the swapped copies are added, so the
		// list never holds two entries for one position.
		UserDeckDetailDto origData = SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.CurrentUserDeckDetails.FirstOrDefault(x => x.DeckPositionId == fromUserDeckDetail.DeckPositionId);
		if(origData != null)
		{
			SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.CurrentUserDeckDetails.Remove(origData);
		}
		origData = SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.CurrentUserDeckDetails.FirstOrDefault(x => x.DeckPositionId == toUserDeckDetail.DeckPositionId);
		if(origData != null)
		{
			SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.CurrentUserDeckDetails.Remove(origData);
		}
		//Dto.デッキ位置IDを更新
		fromUserDeckDetail.DeckPositionId = toDeckPosition;
		toUserDeckDetail.DeckPositionId = fromDeckPosition;
		//キャラクターがいれば追加.セットしない時点で編成削除済みとなる
		if(fromUserDeckDetail.EquipCharacterId != 0)
		{
			SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.CurrentUserDeckDetails.Add(fromUserDeckDetail);
		}
		if(toUserDeckDetail.EquipCharacterId != 0)
		{
			SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.CurrentUserDeckDetails.Add(toUserDeckDetail);
		}

		//位置は逆で更新
		SetByDeckPosition(toDeckPosition, fromUserDeckDetail);
		SetByDeckPosition(fromDeckPosition, toUserDeckDetail);

		// Re-checked after every swap, because the shared list has just changed.
		SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.CheckBlinkSaveButton();
	}

	public void SwitchCoverPanel(bool isActive)
	{
		// True shows the cover and asks for the source character; false hides the cover and asks
		// for the character to swap in.
		HeaderText.text = isActive ? "▲　入れ替え元のキャラクターを選んでください。　▲" : "▼　入れ替えるキャラクターを選んでください。　▼";
		CoverPanel.SetActive(isActive);
	}
}
