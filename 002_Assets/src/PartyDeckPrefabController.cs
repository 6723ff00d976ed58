/*
 * Builds and drives the slot views of one party deck. Set creates one
 * PartyDeckDetailPrefabController per entry of DeckPositionTransforms, caches it by DeckPosition
 * and reuses it on later Set or InitPosition calls. Slot taps come back as ChangePosition, a
 * two-tap swap, or LeaderChange. Both edit UIPartyDeckManager's shared CurrentUserDeckDetails or
 * ParamLeader, and redraw slots through SetDeckDetailPrefab. Start subscribes to the manager's
 * mode to prepare that shared state when a mode is entered, and enables slot buttons only on the
 * deck whose id the manager reports as current.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.UI;

using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using Assets.Scripts.Extensions;
using UnityEngine.SceneManagement;
using UniRx;
using System;

public class PartyDeckPrefabController : MonoBehaviour
{
	public GameObject PartyDeckDetailPrefab;
	public Transform[] DeckPositionTransforms;
	/// <summary>
	/// In position change mode this is the first tapped slot. In leader change mode it is the
	/// current leader's slot. It is null when nothing is selected.
	/// </summary>
	public PartyDeckDetailPrefabController SelectedController { get; set; }

	public int DeckId { get; private set; }

	/// <summary>
	/// The array given to Set, kept so InitPosition can redraw the slots as first given, undoing
	/// swaps shown on screen.
	/// </summary>
	private UserDeckDetailDto[] _defaultUserDeckDetails;
	/// <summary>
	/// One controller per position, created the first time a position is drawn and reused
	/// afterwards.
	/// </summary>
	private readonly Dictionary<Burst.Shared.Common.AppCode.DeckPosition, PartyDeckDetailPrefabController> _prefabControllers = new Dictionary<Burst.Shared.Common.AppCode.DeckPosition, PartyDeckDetailPrefabController>();

	public void Set(int deckId, UserDeckDetailDto[] data)
	{
		_defaultUserDeckDetails = data;
		DeckId = deckId;
		SelectedController = null;

		for (var index = 0; index < DeckPositionTransforms.Length; index++)
		{
			var slotTransform = DeckPositionTransforms[index];
			// Positions start at 1, so index 0 maps to the DeckPosition with value 1; the number
			// of transforms sets the number of slots.
			var deckPosition = (Burst.Shared.Common.AppCode.DeckPosition)index + 1;
			// A position with no entry gets null and is drawn as empty.
			var userDeckDetail = data.FirstOrDefault(x => x.DeckPositionId == deckPosition);

			if (!this._prefabControllers.ContainsKey(deckPosition))
			{
				var prefab = Instantiate(PartyDeckDetailPrefab);
				// Passing false keeps the prefab's local layout relative to the slot transform.
				prefab.transform.SetParent(slotTransform, false);

				var prefabController = prefab.GetComponent<PartyDeckDetailPrefabController>();
				this._prefabControllers[deckPosition] = prefabController;
			}

			this.SetDeckDetailPrefab(this._prefabControllers[deckPosition], userDeckDetail, deckPosition);
		}
	}

	/// <summary>
	/// Same drawing as Set but from the stored array; DeckId and SelectedController are left as
	/// they are, and Set must have run first.
	/// </summary>
	public void InitPosition()
	{
		for (var index = 0; index < DeckPositionTransforms.Length; index++)
		{
			var slotTransform = DeckPositionTransforms[index];
			var deckPosition = (Burst.Shared.Common.AppCode.DeckPosition)index + 1;
			var userDeckDetail = this._defaultUserDeckDetails.FirstOrDefault(x => x.DeckPositionId == deckPosition);

			if (!this._prefabControllers.ContainsKey(deckPosition))
			{
				var prefab = Instantiate(PartyDeckDetailPrefab);
				prefab.transform.SetParent(slotTransform, false);

				var prefabController = prefab.GetComponent<PartyDeckDetailPrefabController>();
				this._prefabControllers[deckPosition] = prefabController;
			}

			this.SetDeckDetailPrefab(this._prefabControllers[deckPosition], userDeckDetail, deckPosition);
		}
	}

	public void InitSelectIcon()
	{
		this._prefabControllers.Values.ForEach(x => x.SetSelectIcon(false));
		this.SelectedController = null;
	}

	/// <summary>
	/// The first tap selects a slot, a second tap on the same slot cancels, and a tap on another
	/// slot swaps the two.
	/// </summary>
	public void ChangePosition(PartyDeckDetailPrefabController controller)
	{
		if (this.SelectedController == null)
		{
			this.SelectedController = controller;
			this.SelectedController.SetSelectIcon(true);
			return;
		}

		if (this.SelectedController == controller)
		{
			this.SelectedController.SetSelectIcon(false);
			this.SelectedController = null;
			return;
		}

		var fromPosition = this.SelectedController.DeckPosition;
		var toPosition = controller.DeckPosition;

		// Copies of both slots; an empty slot becomes character id 0 with no character.
		var fromUserDeckDetail = new UserDeckDetailDto
		{
			DeckId = this.DeckId,
			DeckPositionId = this.SelectedController.DeckPosition,
			EquipCharacterId = this.SelectedController.UserDeckDetail == null ? 0 : this.SelectedController.UserDeckDetail.EquipCharacterId,
			Uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid,
			UserEquipCharacter = this.SelectedController.UserDeckDetail == null ? null : this.SelectedController.UserDeckDetail.UserEquipCharacter,
		};

		var toUserDeckDetail = new UserDeckDetailDto()
		{
			DeckId = this.DeckId,
			DeckPositionId = controller.DeckPosition,
			EquipCharacterId = controller.UserDeckDetail == null ? 0 : controller.UserDeckDetail.EquipCharacterId,
			Uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid,
			UserEquipCharacter = controller.UserDeckDetail == null ? null : controller.UserDeckDetail.UserEquipCharacter,
		};

		var _fromPosition = SelectedController.DeckPosition;
		var _toPosition = controller.DeckPosition;

		// The first entry found for each of the two positions is removed from the shared list
		// before the swapped copies are added.
		var oldDetail = SingletonMonoBehaviour<UIPartyDeckManager>.Instance
			.CurrentUserDeckDetails
			.FirstOrDefault(x => x.DeckPositionId == fromUserDeckDetail.DeckPositionId);
		if (null != oldDetail) SingletonMonoBehaviour<UIPartyDeckManager>.Instance.CurrentUserDeckDetails.Remove(oldDetail);

		oldDetail = SingletonMonoBehaviour<UIPartyDeckManager>.Instance
			.CurrentUserDeckDetails
			.FirstOrDefault(x => x.DeckPositionId == toUserDeckDetail.DeckPositionId);
		if (null != oldDetail) SingletonMonoBehaviour<UIPartyDeckManager>.Instance.CurrentUserDeckDetails.Remove(oldDetail);

		// Swaps positions: with slot 1 selected holding A and slot 3 tapped holding B, A's copy
		// gets position 3 and B's gets position 1.
		fromUserDeckDetail.DeckPositionId = _toPosition;
		toUserDeckDetail.DeckPositionId = _fromPosition;

		// Copies with id 0 are not added, so moving a character into an empty slot leaves one
		// entry in the list.
		if (fromUserDeckDetail.EquipCharacterId != 0)
			SingletonMonoBehaviour<UIPartyDeckManager>.Instance.CurrentUserDeckDetails.Add(fromUserDeckDetail);
		if (toUserDeckDetail.EquipCharacterId != 0)
			SingletonMonoBehaviour<UIPartyDeckManager>.Instance.CurrentUserDeckDetails.Add(toUserDeckDetail);

		// Each slot is redrawn with the other's data, which also clears both select icons.
		SetDeckDetailPrefab(this.SelectedController, toUserDeckDetail, fromPosition);
		SetDeckDetailPrefab(controller, fromUserDeckDetail, toPosition);

		this.SelectedController = null;
	}

	public void LeaderChange(PartyDeckDetailPrefabController controller)
	{
		// Tapping the selected slot or an empty slot does nothing. Otherwise the select and leader
		// icons move from the previous selection to this slot, and the new position is recorded as
		// ParamLeader.NextPositionId.
		if (this.SelectedController == controller) return;
		if (null == controller.UserDeckDetail) return;
		if (0 == controller.UserDeckDetail.EquipCharacterId) return;

		this.SelectedController.SetSelectIcon(false);
		this.SelectedController.SetLeaderIcon(false);

		if(DeckId == DefaultMainDeckId)
		{
			this.SelectedController.SetCanSelectText(false);
		}

		controller.SetSelectIcon(true);
		controller.SetLeaderIcon(true);

		if (DeckId == DefaultMainDeckId)
		{
			controller.SetCanSelectText(true);
		}

		SingletonMonoBehaviour<UIPartyDeckManager>.Instance.ParamLeader.NextPositionId = (int)controller.UserDeckDetail.DeckPositionId;
		this.SelectedController = controller;
	}

	void SetDeckDetailPrefab(PartyDeckDetailPrefabController controller, UserDeckDetailDto data, Burst.Shared.Common.AppCode.DeckPosition deckPosition)
	{
		// Character id 0 counts as empty and is passed on as null.
		controller.Set((data == null || data.EquipCharacterId == 0) ? null : data, this, deckPosition);
		controller.SetSelectIcon(false);
	}

	PartyDeckDetailPrefabController GetTargetController(Burst.Shared.Common.AppCode.DeckPosition deckPosition)
	{
		// Returns null for a position without a controller.
		if (!this._prefabControllers.ContainsKey(deckPosition)) return null;
		return this._prefabControllers[deckPosition];
	}

	void Start()
	{
		SingletonMonoBehaviour<UIPartyDeckManager>.Instance
			.CurrentMode
			.Subscribe(currentMode =>
			{
				// Only the instance showing the current deck reacts to mode changes.
				if (DeckId != SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId) return;

				switch (currentMode)
				{
					case UIPartyDeckManager.PartyDeckMode.Idle:
						break;

					case UIPartyDeckManager.PartyDeckMode.PositionChange:
						// Rebuilds the shared list from what the slots show, skipping empty slots,
						// so later swaps start from the displayed deck.
						SingletonMonoBehaviour<UIPartyDeckManager>.Instance.CurrentUserDeckDetails.Clear();
						this._prefabControllers.ForEach(x =>
						{
							if (x.Value.UserDeckDetail == null) return;
							var other = new UserDeckDetailDto
							{
								DeckId = this.DeckId,
								DeckPositionId = x.Value.DeckPosition,
								EquipCharacterId = x.Value.UserDeckDetail.EquipCharacterId,
								UserEquipCharacter = x.Value.UserDeckDetail.UserEquipCharacter,
							};

							SingletonMonoBehaviour<UIPartyDeckManager>.Instance.CurrentUserDeckDetails.Add(other);
						});
						break;

					case UIPartyDeckManager.PartyDeckMode.LeaderChange:
						// A fresh parameter is made on each entry. The leader's slot is found
						// through the current deck's details and LeaderEquipId, preselected, and
						// recorded as CurrentPositionId for LeaderChange to compare against.
						SingletonMonoBehaviour<UIPartyDeckManager>.Instance.ParamLeader = new PartyChangeLeaderParamter();
						var currentDeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId;
						var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.FirstOrDefault(x => x.DeckId == currentDeckId);
						if (userDeck == null) return;

						var leaderEquipId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.LeaderEquipId;
						var deckPositionId = userDeck.UserDeckDetails.First(x => x.EquipCharacterId == leaderEquipId).DeckPositionId;
						var deckPosition = GetTargetController(deckPositionId);
						deckPosition.SetSelectIcon(true);
						this.SelectedController = deckPosition;

						SingletonMonoBehaviour<UIPartyDeckManager>.Instance.ParamLeader.DeckId = DeckId;
						SingletonMonoBehaviour<UIPartyDeckManager>.Instance.ParamLeader.CurrentPositionId = (int)this.SelectedController.DeckPosition;
						break;
				}
			},
			ex => { });

		SingletonMonoBehaviour<UIPartyDeckManager>.Instance
			.CurrentDeckId
			.Subscribe(deckId =>
			{
				this._prefabControllers.ForEach(x =>
				{
					// Buttons work only on the deck matching the manager's current deck id.
					x.Value.Button.enabled = deckId == DeckId;
				});
			},
			ex => { });
	}
}
