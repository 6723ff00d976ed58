using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UniRx;

public partial class PartyMemberPrefabController
{
	/// <summary>
	/// Shows the member of one slot; data is null for an empty slot.
	/// </summary>
	public void Set(DeckPosition deckPosition, UserDeckDetailDto data)
	{
		DeckPosition = deckPosition;
		_userDeckDetail = data;

		var manager = SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance;
		SetLeaderIcon(data != null && manager.DeckId == DefaultMainDeckId && data.EquipCharacterId == manager.LeaderEquipId);

		if (data == null || data.UserEquipCharacter == null)
		{
			Image.enabled = false;
			return;
		}

		Image.enabled = false;
		CharacterAssetBundle.GetFullObservable(data.UserEquipCharacter.CharacterMasterDto.Id, out _assetBundleStruct)
			.Subscribe(x =>
			{
				Image.SetCharacterFullImage(x);
				Image.enabled = true;
			}, ex => { })
			.AddTo(this);
	}

	/// <summary>
	/// The first tap picks this slot for a character from the list, a second tap on it lets it go,
	/// and a tap on another slot while one is picked swaps the two.
	/// </summary>
	private void OnClick()
	{
		var listManager = SingletonMonoBehaviour<PartyMemberSelectListManager>.Instance;
		var selected = listManager.SelectedUserDeckDetail.Value;
		var current = _userDeckDetail ?? new UserDeckDetailDto
		{
			DeckId = SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.DeckId,
			DeckPositionId = DeckPosition,
		};

		if (selected == null)
		{
			listManager.SelectedUserDeckDetail.Value = current;
			SetSelectIcon(true);
			listManager.SwitchCoverPanel(false);
			return;
		}

		if (selected.DeckPositionId != DeckPosition)
		{
			listManager.ChangePosition(current);
		}
		else
		{
			SetSelectIcon(false);
		}

		listManager.SelectedUserDeckDetail.Value = null;
		listManager.SwitchCoverPanel(true);
	}
}
